/*
 * Plays an intro story as a sequence of parts, each a GameObject whose Animator is watched until
 * its current state finishes. Show activates this object, starts the sequence and switches music
 * to the Intro playlist. At the end, OnFinished is raised and the object is hidden. A skip button
 * raises OnSkip, stops voiceover, switches to the Menu playlist and hides the object, and hiding
 * it also stops the running coroutine.
 */
using DarkTonic.MasterAudio;
using MivaNia.Util;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StoryAnimationController : UnitySingleton<StoryAnimationController>
{
    public GameObject[] parts;
    public Button[] skipButtons;

    /// <summary>
    /// Starting with empty delegates lets the events be invoked without a null check.
    /// </summary>
    public event Action OnSkip = delegate { };
    public event Action OnFinished = delegate { };

    public bool Visible { get { return gameObject.activeSelf; } }

    void Awake()
    {
        EnsureInstance(this);
        gameObject.SetActive(false);
        for (int i = 0; i < skipButtons.Length; i++)
            skipButtons[i].onClick.AddListener(Skip);
    }

    private void Skip()
    {
        OnSkip();
        MasterAudio.StopAllOfSound("Voiceover");

        var playlistController = PlaylistController.InstanceByName("PlaylistController1");
        playlistController.ChangePlaylist("Menu");
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        StartCoroutine(Run());

        MasterAudio.FireCustomEvent("ReverbMenu", transform.position);

        var playlistController = PlaylistController.InstanceByName("PlaylistController1");
        playlistController.FadeToVolume(1, 0);
        playlistController.ChangePlaylist("Intro");
    }

    IEnumerator Run()
    {
        // All parts are hidden first, so that each one shows alone in turn.
        foreach (var part in parts)
            part.SetActive(false);

        foreach (var part in parts)
        {
            part.SetActive(true);

            var animator = part.GetComponent<Animator>();
            while (true)
            {
                var info = animator.GetCurrentAnimatorStateInfo(0);
                // normalizedTime reaches 1 when layer 0's current state completes its first loop.
                if (info.normalizedTime >= 1f)
                    break;
                else
                    yield return null;
            }
            part.SetActive(false);
        }

        OnFinished();
        gameObject.SetActive(false);
    }
}
