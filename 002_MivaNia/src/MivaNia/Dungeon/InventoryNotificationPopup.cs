/*
 * Shows a text popup that follows a target transform, fading in after Open and fading out after
 * Close at fadeSpeed per second. A four-state machine drives the alpha in Update, and LateUpdate
 * moves the popup onto the target whenever it moves and recomputes bounds from its anchored
 * position. The object is deactivated once the fade-out reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using MivaNia.Util;

namespace MivaNia.Dungeon {
    public class InventoryNotificationPopup : DialogBase {
        private enum State {
            Opening,
            Open,
            Closing,
            Closed
        };
        private State state;
        public Text content;

        private float alpha = 0.0f;
        public float fadeSpeed = 4.0f;
        private CanvasGroup canvasGroup;

        private Transform targetTransform = null;
        private Vector3 prevTargetPosition;

        public void Open(string text, Transform targetTransform, Vector3 initialTargetPosition) {
            content.text = text;

            this.targetTransform = targetTransform;
            prevTargetPosition = targetTransform.position;

            transform.position = targetTransform.position;
            UpdateBounds();

            gameObject.SetActive(true);

            // Activating the object above runs Awake if it has not run yet, so canvasGroup is set
            // by now; alpha is not reset, so reopening mid-fade continues from its current value.
            canvasGroup.alpha = alpha;
            state = State.Opening;
        }

        void UpdateBounds() {
            var anchoredPos = GetComponent<RectTransform>().anchoredPosition;
            var canvasRect = Dialogs.Instance.rectTransform.rect;
            // Scales the canvas-space anchored position to screen pixels; e.g. x 100 on an
            // 800-wide canvas with a 1600-pixel-wide screen gives 200.
            var relPos = new Vector3(anchoredPos.x * Screen.width / canvasRect.width, anchoredPos.y * Screen.height / canvasRect.height, 0.0f);
            SetBounds(relPos);
        }

        public void Close() {
            // A popup that is already fully closed stays closed instead of restarting the
            // fade-out.
            if (state == State.Closed) {
                return;
            }
            state = State.Closing;
        }

        private void Awake() {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        private void Update() {
            switch (state) {
                case State.Opening:
                    alpha += fadeSpeed * Time.deltaTime;
                    if (alpha >= 1.0f) {
                        alpha = 1.0f;
                        state = State.Open;
                    }
                    canvasGroup.alpha = alpha;
                    break;

                case State.Closing:
                    alpha -= fadeSpeed * Time.deltaTime;
                    if (alpha <= 0.0f) {
                        alpha = 0.0f;
                        state = State.Closed;
                        gameObject.SetActive(false);
                    }
                    canvasGroup.alpha = alpha;
                    break;
            }
        }

        void LateUpdate() {
            // Recomputes bounds only on frames where the target has moved.
            if (targetTransform != null && targetTransform.position != prevTargetPosition) {
                prevTargetPosition = targetTransform.position;
                transform.position = prevTargetPosition;
                UpdateBounds();
            }
        }
    }
}
