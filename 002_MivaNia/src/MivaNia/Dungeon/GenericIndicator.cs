/*
 * Shows a dialog attached at an offset to a transform and hides it after displayDuration seconds.
 */
using UnityEngine;
using MivaNia.Util;

namespace MivaNia.Dungeon {
    public class GenericIndicator : DialogBase {
        private float displayTime;

        public float displayDuration = 4.0f;

        private void Awake() {
            gameObject.SetActive(false);
        }

        public void Open(Transform transform, Vector3 deltaPos) {
            Attach(transform, deltaPos);

            gameObject.SetActive(true);

            displayTime = Time.time;
        }
        public void Close() {
            gameObject.SetActive(false);
        }

        private void Update() {
            // Durations of 0.01 or less never time out; opened at time 10 with 4.0, it closes on
            // the first frame at or after 14.
            if (displayDuration > 0.01f && Time.time >= displayTime + displayDuration) {
                Close();
            }
        }
    }
}
