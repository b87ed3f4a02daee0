/*
 * Base class for dialogs that float next to a world object. Attach records a target transform and
 * a world offset, projects that point to the screen with the StageView camera, and SetBounds
 * places the dialog in the Dialogs canvas rect. LateUpdate runs Attach again whenever the target
 * or the camera has moved, and hides the dialog once the target is destroyed or inactive.
 * Subclasses can override SetBounds or use OnBoundsChanged, which runs after every placement.
 */
using UnityEngine;

namespace MivaNia.Dungeon {
    public class DialogBase : MonoBehaviour {
        public RectTransform boundsWithoutArrowUp;
        public RectTransform arrowUp;
        public RectTransform arrowDown;

        private Transform tgtTransform;
        private Vector3 deltaPos;
        private Vector3 prevTgtPosition;
        private Vector3 prevWorldCamPosition;
        private bool isAttached; // tgtTransform != null may stay false while tgtTransform.gameObject.SetActive(false).

        public bool IsOpen {
            get { return gameObject.activeSelf; }
        }

        /// <summary>
        /// Runs after the frame's movement. Positions are compared with the values cached by the
        /// last Attach, so a still scene causes no layout work. Hiding the dialog also stops these
        /// checks, because LateUpdate only runs while the object is active.
        /// </summary>
        private void LateUpdate() {
            if (isAttached) {
                if (tgtTransform == null || !tgtTransform.gameObject.activeSelf) {
                    gameObject.SetActive(false);
                } else if (prevTgtPosition != tgtTransform.position ||
                    prevWorldCamPosition != Util.UnitySingleton<StageView>.Instance.cam.transform.position) {
                    Attach(tgtTransform, deltaPos);
                }
            }
        }

        protected void Attach(Transform transform, Vector3 deltaPos) {
            isAttached = true;
            this.tgtTransform = transform;
            this.deltaPos = deltaPos;

            prevTgtPosition = tgtTransform.position;
            prevWorldCamPosition = Util.UnitySingleton<StageView>.Instance.cam.transform.position;

            SetBounds(CalcScreenPos(prevTgtPosition + deltaPos));
        }

        protected virtual void SetBounds(Vector3 screenPos) {
            var bounds = Util.UnitySingleton<Dialogs>.Instance.rectTransform.rect;
            var dlgTransform = GetComponent<RectTransform>();
            var dlgBounds = dlgTransform.rect;

            // Screen pixels become canvas units: with Screen.width 1920, a canvas width of 1080
            // and a screen x of 96, anchorX is 96 * 1080 / 1920 = 54.
            var anchorX = screenPos.x * bounds.width / Screen.width;
            var anchorY = screenPos.y * bounds.height / Screen.height;
            var arrowOffset = 0f;

            // If actor's screenpos is near left or right edge of the screen, keep the dialog within bounds.
            if (anchorX < 0.5f * dlgBounds.width) {
                arrowOffset = anchorX - 0.5f * dlgBounds.width;
                anchorX = 0.5f * dlgBounds.width;
            } else if (anchorX > bounds.width - 0.5f * dlgBounds.width) {
                arrowOffset = anchorX - (bounds.width - 0.5f * dlgBounds.width);
                anchorX = bounds.width - 0.5f * dlgBounds.width;
            }
            dlgTransform.anchoredPosition = new Vector2(anchorX, anchorY);

            // Turn the dialog upside down if the dialog is too close to screen top.
            if (arrowUp == null || screenPos.y * bounds.height / Screen.height <= bounds.height - boundsWithoutArrowUp.rect.height) {
                // A bottom-centre pivot puts the dialog above the point, with the down arrow under
                // it.
                dlgTransform.pivot = new Vector2(0.5f, 0f);

                if (arrowUp != null) {
                    arrowUp.gameObject.SetActive(false);
                }
                if (arrowDown != null) {
                    arrowDown.gameObject.SetActive(true);
                    arrowDown.anchoredPosition = new Vector2(arrowOffset, 0f);
                }
            } else {
                // A top-centre pivot hangs the dialog below the point, with the up arrow above it.
                dlgTransform.pivot = new Vector2(0.5f, 1f);
                if (arrowDown != null) {
                    arrowDown.gameObject.SetActive(false);
                }
                if (arrowUp != null) {
                    arrowUp.gameObject.SetActive(true);
                    arrowUp.anchoredPosition = new Vector2(arrowOffset, 0f);
                }
            }

            OnBoundsChanged();
        }

        protected Vector3 CalcScreenPos(Vector3 worldPos) {
            return Util.UnitySingleton<StageView>.Instance.cam.WorldToScreenPoint(worldPos);
        }

        protected virtual void OnBoundsChanged() { }
    }
}
