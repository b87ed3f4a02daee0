/*
 * Shows one garage equipment slot as a button whose sprites reflect its state: empty with a plus
 * marker, equipped with the item icon, or, while highlighted, flashing between the full sprites
 * and the normal ones. SetIcon picks the normal state from whether an item id is present.
 * UpdateSprites pushes the chosen pair into the button's sprite state and its image.
 */
using System.Collections;
using MivaNia.Util;
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.MetaGame {

    [RequireComponent(typeof(Button))]
    public class GarageSlotBehaviour : MonoBehaviour {

        [System.Serializable]
        public class SlotSpriteSet {
            public Sprite up;
            public Sprite down;
            public Sprite equippedUp;
            public Sprite equippedDown;
            public Sprite fullUp;
            public Sprite fullDown;
        }

        /// <summary>
        /// Seconds spent on each half of the highlight flash.
        /// </summary>
        public const float AnimInterval = 1.0f;

        public SlotSpriteSet sprites;

        public Image slotPlus;
        public Animator slotPlusAnim;

        private Button button;
        private Image buttonImage;
        private SpriteState spriteState;
        private ItemIcon itemIcon;

        void Awake() {
            button = transform.GetComponent<Button>();
            // Expects the button's target graphic to be an Image, because UpdateSprites sets its
            // sprite directly.
            buttonImage = (Image)button.targetGraphic;
            // SpriteState is a struct, so this copy is edited and then assigned back to the button
            // in UpdateSprites for the change to take effect.
            spriteState = button.spriteState;

            // Expects a child named Icon that carries an ItemIcon.
            itemIcon = transform.FindChild("Icon").GetComponent<ItemIcon>();
        }

        public void SetHighlighted(bool highlight) {
            // Stopping first keeps repeated calls from running several flash loops at once;
            // turning the highlight off restores the normal sprites for the current item.
            StopAllCoroutines();
            if (highlight) {
                StartCoroutine("HighlightAnim");
            } else {
                SetIcon(itemIcon.itemId);
            }
        }

        public void SetIcon(string itemId) {
            // Null and empty both mean an empty slot.
            if (string.IsNullOrEmpty(itemId)) {
                itemIcon.gameObject.SetActive(false);
                itemIcon.itemId = itemId;
                UpdateSprites(sprites.up, sprites.down);
                slotPlus.enabled = true;
            } else {
                itemIcon.gameObject.SetActive(true);
                itemIcon.itemId = itemId;
                slotPlus.enabled = false;
                UpdateSprites(sprites.equippedUp, sprites.equippedDown);
            }
        }

        public void HideIcon() {
            SetIcon(null);
        }

        IEnumerator HighlightAnim() {
            while (true) {
                UpdateSprites(sprites.fullUp, sprites.fullDown);
                yield return new WaitForSeconds(AnimInterval);
                SetIcon(itemIcon.itemId);
                yield return new WaitForSeconds(AnimInterval);
            }
        }

        void UpdateSprites(Sprite up, Sprite down) {
            spriteState.highlightedSprite = up;
            spriteState.pressedSprite = down;
            button.spriteState = spriteState;
            buttonImage.sprite = up;
        }

    }
}
