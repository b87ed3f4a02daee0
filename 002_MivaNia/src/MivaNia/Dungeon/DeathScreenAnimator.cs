/*
 * Plays the death-screen sequence. DropGraveStone hides the HUD and bottom UI, resets the
 * gravestone art and drops the stone from a high start position with a random tilt using a
 * coroutine. It also fades out the playlist and starts the death sound, and the HUD and bottom UI
 * come back once the stone lands. LightningStrike, LightningStrikeOver and SplitStone swap the
 * lightning, split and whole-stone objects. Revive plays the Animator's "Revive" state and fades
 * the death sound kept from DropGraveStone, and ReviveAnimEnded forwards to the
 * ReviveAnimationEnded event.
 */
using UnityEngine;
using System;
using System.Collections;

using DarkTonic.MasterAudio;

namespace MivaNia.Dungeon {
    public class DeathScreenAnimator : MonoBehaviour {
        public Animator anim;
        public RectTransform graveStone;
        public GameObject bottomUi;
        public GameObject hud;
        public GameObject splits;
        public GameObject lightning;
        public GameObject wholeGraveImage;
        public GameObject graveTexts;

        /// <summary>
        /// Drop speed in anchored units per second, scaled by Time.deltaTime in the coroutine; with
        /// the defaults, a stone falling from 3000 to a rest Y of 0 lands after about 6 seconds.
        /// </summary>
        public float graveStoneDropRate = 500f;
        public float maxGraveStoneAngle = 10f;
        public float graveStoneStartY = 3000f;

        public event Action ReviveAnimationEnded;

        private float graveStoneRestY;
        /// <summary>
        /// Handle to the death sound started by DropGraveStone, kept so Revive can fade it out;
        /// null when no sound was started or after the component was disabled.
        /// </summary>
        private PlaySoundResult playSoundResult;

        void OnDisable() {
            playSoundResult = null;
        }

        public void DropGraveStone() {
            hud.SetActive(false);
            bottomUi.SetActive(false);
            lightning.SetActive(false);
            splits.SetActive(false);
            wholeGraveImage.SetActive(true);
            graveTexts.SetActive(true);


            // The stone's current Y is taken as its landing spot, so the stone must be at its
            // resting place when this is called.
            graveStoneRestY = graveStone.anchoredPosition.y;
            graveStone.anchoredPosition = new Vector2(graveStone.anchoredPosition.x,
                                                      graveStoneStartY);
            // Tilt is uniform in [-max, +max): with Random.value 0.75 and max 10 it is 0.75 * 20 -
            // 10 = 5 degrees.
            graveStone.localEulerAngles = new Vector3(0f, 0f,
                                                      UnityEngine.Random.value * 2f * maxGraveStoneAngle - maxGraveStoneAngle);
            StartCoroutine(AnimateGraveStoneDrop());

            PlaylistController.InstanceByName("PlaylistController1").FadeToVolume(0f, 0.2f);
            playSoundResult = MasterAudio.PlaySound("UIDeathScreen");
        }

        private IEnumerator AnimateGraveStoneDrop() {
            while (true) {
                graveStone.anchoredPosition -= Vector2.up * graveStoneDropRate * Time.deltaTime;

                // Crossing below the rest Y snaps the stone back to it, so a frame that overshoots
                // never leaves the stone too low.
                if (graveStone.anchoredPosition.y < graveStoneRestY) {
                    graveStone.anchoredPosition = new Vector2(graveStone.anchoredPosition.x, graveStoneRestY);
                    break;
                }

                yield return null;
            }

            hud.SetActive(true);
            bottomUi.SetActive(true);
        }

        public void Revive() {
            bottomUi.SetActive(false);
            hud.SetActive(false);
            anim.Play("Revive");
            // Either level can be null: no sound was started, OnDisable cleared it, or no
            // variation is acting.
            if (playSoundResult != null && playSoundResult.ActingVariation != null) {
                playSoundResult.ActingVariation.FadeOutNow();
            }
            MasterAudio.PlaySoundAndForget("HeroRevive");
        }

        public void LightningStrike() {
            lightning.SetActive(true);
        }

        public void LightningStrikeOver() {
            lightning.SetActive(false);
        }

        public void SplitStone() {
            splits.SetActive(true);
            wholeGraveImage.SetActive(false);
            graveTexts.SetActive(false);
        }

        public void ReviveAnimEnded() {
            if (ReviveAnimationEnded != null) {
                ReviveAnimationEnded();
            }
        }
    }
}
