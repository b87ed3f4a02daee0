/*
 * Hides this popup automatically once it has stayed enabled for the configured auto-close delay,
 * checked every frame after the game config exists.
 */
using UnityEngine;
using MivaNia;
using MivaNia.Util;

public class ClosePopupAfterDelay : MonoBehaviour
{
    float enableTime;

    void OnEnable()
    {
        enableTime = Time.time;
    }

    void Update()
    {
        if (Main.Instance.GameConfig != null && Time.time >= enableTime + Main.Instance.GameConfig.Ivariables.popup_auto_close_delay)
        {
            gameObject.SetActive(false);
        }
    }
}
