/*
 * Shows a full-screen loading overlay in one of two modes and hides it again. Show(true) plays an
 * intro on the decrunch object, and Hide plays its outro; LateUpdate closes the overlay once the
 * animator has left the outro state. Show(false) uses the shuffle object instead. It fades the
 * music playlist out and holds the overlay for at least minShuffleTime, unless the player presses
 * the mouse button. Show is ignored until Close has run.
 */
using UnityEngine;
using MivaNia;
using MivaNia.Util;

using DarkTonic.MasterAudio;

public class LoadingScreen : UnitySingleton<LoadingScreen> 
{
    Animator decrunchAnimator;
    Animator shuffleAnimator;

    public GameObject decrunch;
    public GameObject shuffle;

    /// <summary>
    /// Set by Hide and polled in LateUpdate, so closing happens after the animator has updated
    /// rather than inside Hide.
    /// </summary>
    bool hiding = false;
    bool visible = false;
    /// <summary>
    /// Records which mode Show used, so Hide and LateUpdate know whether to wait on the outro
    /// animation or on the timer.
    /// </summary>
    bool loadingAnim = true;

    public float minShuffleTime = 1.5f;
    /// <summary>
    /// Earliest Time.time at which shuffle mode may close; in loading mode it is set to the current
    /// time.
    /// </summary>
    float closeAfter = 0;

    void Awake()
    {
        decrunch.SetActive(false);
        shuffle.SetActive(false);
        decrunchAnimator = decrunch.GetComponent<Animator>();
        shuffleAnimator = shuffle.GetComponent<Animator>();
        hiding = false;
    }

	public void Show(bool loading = true)
    {
        // Stays true through the outro, so a second Show during hiding is ignored until Close.
        if (visible) return;

        if (loading)
        {
            decrunch.SetActive(true);
            decrunchAnimator.Play("MetaGame_loading_in");
            loadingAnim = true;
            closeAfter = Time.time;
        }
        else
        {
            shuffle.SetActive(true);
            shuffleAnimator.Play("MetaGame_loading_in");
            loadingAnim = false;
            // Example: Show(false) at time 10 with minShuffleTime 1.5 keeps the overlay up until
            // at least time 11.5 after Hide.
            closeAfter = Time.time + minShuffleTime;

            // Fades the MasterAudio playlist named "PlaylistController1" to silence over half a
            // second.
            PlaylistController.InstanceByName("PlaylistController1").FadeToVolume(0.0f, 0.5f);
        }
        hiding = false;
        visible = true;
    }

    public void Hide()
    {
        if (loadingAnim)
        {
            decrunchAnimator.Play("MetaGame_loading_out");
        }
        hiding = true;
    }

    void Update()
    {
        if(visible && Input.GetMouseButton(0))
        {
            // Holding the mouse button moves the deadline to now, so a press lets shuffle mode
            // close on the next check.
            closeAfter = Time.time;
        }
    }

    void LateUpdate()
    {
        if(hiding)
        {
            if (loadingAnim)
            {
                // Closes as soon as the base layer is no longer in the outro state.
                if (!decrunchAnimator.GetCurrentAnimatorStateInfo(0).IsName("MetaGame_loading_out"))
                {
                    Close();
                }
            }
            else if (Time.time >= closeAfter)
            {
                Close();
            }
        }
    }

    /// <summary>
    /// Deactivates both overlay objects and resets the flags so that Show works again.
    /// </summary>
    private void Close()
    {
        decrunch.SetActive(false);
        shuffle.SetActive(false);
        hiding = false;
        visible = false;
    }
}
