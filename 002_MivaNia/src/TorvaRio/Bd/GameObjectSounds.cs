/*
 * Plays an optional sound and fires an optional audio event each time the object becomes enabled,
 * and again when it is disabled, through the audio library's static calls. The enable cues wait
 * for the first Update after enabling.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

namespace TorvaRio.Bd 
{
    public class GameObjectSounds : MonoBehaviour 
    {
        private Transform cachedTransform;

        public string onEnableSound;
        public string onDisableSound;
        public string onEnableEvent;
        public string onDisableEvent;

        public bool playRandomVariation = true;
        public float delay;

        public string variationName;

        private bool firstFrame;

        private void Start () 
        {
            cachedTransform = transform;
        }

        private void OnEnable() 
        {
            firstFrame = true;
        }

        private void OnDisable() 
        {
            // An object disabled before any Update since enabling plays neither its enable nor its
            // disable cues.
            if (!firstFrame) 
            {
                PlaySound(onDisableSound);
                TriggerEvent(onDisableEvent);
            }
        }

        private void Update () 
        {
            if (firstFrame) 
            {
                firstFrame = false;
                PlaySound(onEnableSound);
                TriggerEvent(onEnableEvent);
            }
        }

        private void PlaySound(string sound) 
        {
            if (sound != null && sound != string.Empty) 
            {
                // A named variation is used only when random play is off and variationName is set;
                // otherwise a random variation plays, after delay seconds at full volume.
                if (playRandomVariation || variationName == null || variationName.Length == 0) 
                {
                    MasterAudio.PlaySoundAndForget(sound, 1f, null, delay, null);
                }
                else 
                {
                    MasterAudio.PlaySoundAndForget(sound, 1f, null, delay, variationName);
                }
            }
        }

        private void TriggerEvent(string customEvent) 
        {
            if (!string.IsNullOrEmpty(customEvent)) 
            {
                // The event position comes from the transform cached in Start.
                MasterAudio.FireCustomEvent(customEvent, cachedTransform.position);
            }
        }
    }
}
