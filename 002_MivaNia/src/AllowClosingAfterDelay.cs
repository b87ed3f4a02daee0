/*
 * Hides this dialog when CloseIfDelayPassed is called, but only after it has been shown longer
 * than the configured closing delay plus extraDelay.
 */
using UnityEngine;
using MivaNia;
using MivaNia.Util;

public class AllowClosingAfterDelay : MonoBehaviour
{
    float displayTime;

    void OnEnable()
    {
        displayTime = Time.time;
    }

    public float extraDelay = 0f;

    public void CloseIfDelayPassed()
    {
        if (Time.time - displayTime > Main.Instance.GameConfig.Ivariables.prevent_dialog_closing_delay + extraDelay)
        {
            gameObject.SetActive(false);
        }
    }
}
