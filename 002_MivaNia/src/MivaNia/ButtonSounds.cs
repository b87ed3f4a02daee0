/*
 * Plays named MasterAudio sounds for a button, one on pointer down and another on a completed
 * click, skipping either when its name is empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;
using UnityEngine.UI;

namespace MivaNia
{
    [RequireComponent(typeof(Button))]
    public class ButtonSounds : MonoBehaviour,
        IPointerDownHandler, IPointerClickHandler
    {
        public string pointerDownSound;
        /// <summary>
        /// Played on click, which Unity fires only when the pointer is released over the object it
        /// went down on.
        /// </summary>
        public string pointerUpSound;

        public void OnPointerDown(PointerEventData data)
        {
            PlaySound(pointerDownSound);
        }

        public void OnPointerClick(PointerEventData data)
        {
            PlaySound(pointerUpSound);
        }

        private void PlaySound(string sound)
        {
            if (!string.IsNullOrEmpty(sound))
                MasterAudio.PlaySound(sound, 1f);
        }
    }
}
