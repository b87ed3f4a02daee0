/*
 * Manages one shop shelf: a fixed set of ShopItem slots found under its Items child, plus optional
 * top and bottom shelf images. Awake gathers the slots, forwards each slot's clicks through
 * OnItemClicked with the slot and the clicked id, clears the slots and records the layout heights
 * that SetShelveLook later adjusts. Callers fill the slots with AddItem until it returns false.
 */
using UnityEngine;
using UnityEngine.UI;
using MivaNia.Messages;

namespace MivaNia.MetaGame
{
    public class ShopShelve : MonoBehaviour
    {
        [HideInInspector]
        public System.Action<ShopItem, string> OnItemClicked = delegate { };

        ShopItem[] items;
        float preferredHeight;
        float topImageHeight;
        float bottomImageHeight;
        Image shelveTop;
        Image shelveBottom;

        void Awake()
        {
            items = transform.FindChild("Items").GetComponentsInChildren<ShopItem>();
            foreach (var item in items)
            {
                // Copied into a local so each lambda captures its own slot rather than the loop
                // variable.
                ShopItem itemRef = item;
                item.AddClickListener((id) => OnItemClicked(itemRef, id));
            }

            ResetItems();

            // The heights are read only once here, so SetShelveLook always subtracts from the
            // original values and repeated calls do not shrink the shelf further.
            preferredHeight = GetComponent<LayoutElement>().preferredHeight;
            shelveBottom = transform.FindChild("ShelfDown").GetComponent<Image>();
            bottomImageHeight = shelveBottom.GetComponent<LayoutElement>().preferredHeight;

            shelveTop = transform.FindChild("ShelfUp").GetComponent<Image>();
            topImageHeight = shelveTop.GetComponent<LayoutElement>().preferredHeight;
        }

        public void SetShelveLook(Color backgroundColor, Sprite shelveImage, bool showTop, bool showBottom)
        {
            var background = GetComponent<Image>();
            background.color = backgroundColor;

            shelveBottom.sprite = shelveImage;
            shelveBottom.gameObject.SetActive(showBottom);

            shelveTop.sprite = shelveImage;
            shelveTop.gameObject.SetActive(showTop);

            // Example: preferred height 300, top 40, bottom 30; hiding only the top gives 260, and
            // hiding both gives 230.
            float height = preferredHeight;
            if (!showTop)
                height -= topImageHeight;
            if (!showBottom)
                height -= bottomImageHeight;

            GetComponent<LayoutElement>().preferredHeight = height;
        }

        public void ResetItems()
        {
            foreach (var item in items)
            {
                item.Reset();
            }
        }

        /// <summary>
        /// Fills the first unused slot in child order and returns false when every slot is in use,
        /// leaving the item unplaced.
        /// </summary>
        public bool AddItem(IItemConfig itemConfig, ShopItemStatus itemStatus, int numFree, bool isNew)
        {
            for (int i = 0; i < items.Length; i++)
            {
                var item = items[i];
                if (!item.IsUsed())
                {
                    item.Use(itemConfig, itemStatus, numFree, isNew);
                    return true;
                }
            }
            return false;
        }
    }
}
