/*
 * Points an arrow from the dragged item to the target every frame, in the editor too. The graphic
 * is hidden while there is no target and stretched to fit the distance otherwise.
 */
using UnityEngine;

namespace MivaNia.Dungeon {
    [ExecuteInEditMode]
    public class PickUpTutorialArrow : MonoBehaviour {
        public RectTransform draggedItem;
        public RectTransform graphic;
        public RectTransform target;

        void LateUpdate() {
            if (this.graphic == null) return;

            if (this.target == null) {
                if (this.graphic.gameObject.activeSelf) {
                    this.graphic.gameObject.SetActive(false);
                }
                return;
            }

            if (!this.graphic.gameObject.activeSelf) {
                this.graphic.gameObject.SetActive(true);
            }

            this.transform.position = this.draggedItem.position;
            var a = new Vector2(this.transform.position.x, this.transform.position.y);
            var b = new Vector2(this.target.position.x, this.target.position.y);
            // Atan2 gives the angle in radians, which is converted to degrees; a target straight
            // above gives 90.
            var angle = Mathf.Atan2(b.y - a.y, b.x - a.x) * 180f / Mathf.PI;
            this.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);

            // The width is the distance minus the graphic's own x offset, so its tip reaches the
            // target: a distance of 300 with an offset of 40 gives 260.
            var size = (b - a).magnitude - this.graphic.anchoredPosition.x;
            this.graphic.sizeDelta = new Vector2(size, this.graphic.sizeDelta.y);
        }
    }
}
