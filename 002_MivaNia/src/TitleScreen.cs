/*
 * Holds the title screen overlay; tapping its background logs a tracking step, hides it, clears
 * Visible and raises OnDismiss.
 */
using System;
using DarkTonic.MasterAudio;
using MivaNia.Util;
using MivaNia.Messages;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TitleScreen : MonoBehaviour
{
    public static TitleScreen Instance { get; private set; }
    public Button bgButton;

    /// <summary>
    /// Starts with an empty handler, so raising it needs no null check.
    /// </summary>
    public event Action OnDismiss = () => {};

    public bool Visible { get; private set; }

    void Awake()
    {
        Instance = this;

        Visible = true;
        
        bgButton.onClick.AddListener(() => {
            UnitySingleton<Tracking>.Instance.FTUE("garage_hide_title_screen");
            gameObject.SetActive(false);
            Visible = false;
            OnDismiss();
        });

        // Sets the Hero audio bus to volume 0 with a zero-length fade.
        MasterAudio.FadeBusToVolume("Hero", 0, 0);
    }
}
