/*
 * Shows text in a bubble attached to a transform and hides it on its own once displayDuration
 * seconds have passed since the last Open. CanOpenNew lets callers replace a showing bubble only
 * after minDisplayDuration.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.Dungeon
{
    public class SpeechBubble : DialogBase
    {
        public Text content;
        
        private float displayTime;
        public float displayDuration = 4;
        public float minDisplayDuration = 1f;
        
        public void Open(Transform transform, Vector3 deltaPos, Actor actor, string text)
        {
            Attach(transform, deltaPos);

            content.text = text;
            
            // Open
            gameObject.SetActive(true);
            // Restarts the clock that both Update and CanOpenNew measure from.
            displayTime = Time.time;
        }
        
        /// <summary>
        /// With the defaults, a bubble opened at t=10 can be replaced from t=11 onward.
        /// </summary>
        public bool CanOpenNew()
        {
            // not open rule
            if (!IsOpen)
            {
                return true;
            }
            
            // duration rule
            if ((Time.time - displayTime) >= minDisplayDuration)
            {
                return true;
            }
            
            return false;
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        void Update()
        {
            // Update runs only while the object is active, so the check stops once the bubble is
            // closed.
            if ((Time.time - displayTime) > displayDuration)
            {
                Close();
            }
        }
    }
} // namespace
