/*
 * Lists the items found on the floor as rows cloned from a template row. Entries are keyed by item
 * Id in two dictionaries, one holding the Item and one holding the row Transform. Open fills rows
 * from a pool that only grows, Remove hides a row, Replace swaps one entry for several, and Close
 * hides the dialog and empties both dictionaries. After a change, the panel height is recomputed
 * so the list scrolls only once it exceeds scrollAreaMaxHeight. Drag callbacks from rows go to
 * ItemDragController with the ItemsFound source, wrapping the Item looked up by id.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using MivaNia.Util;
using UnityEngine.EventSystems;
using MivaNia.Messages;

namespace MivaNia.Dungeon
{
    public class ItemsFoundDialog : ItemsOrTorchFoundDialogBase
    {
        /// <summary>
        /// This item is the prefab of the buttons
        /// </summary>
        public GameObject itemObj0;
        public ItemDragController dragController;
        /// <summary>
        /// This item is the pool of all buttons in the scene
        /// </summary>
        List<GameObject> itemObjPool;
        /// <summary>
        /// Row Transform for each item Id. After Init and Replace its keys match currentItems.
        /// </summary>
        Dictionary<string, Transform> currentListItems = new Dictionary<string, Transform>();
        Dictionary<string, Item> currentItems = new Dictionary<string, Item>();

        /// <summary>
        /// Panel height above which the scroll area is capped and scrolling is turned on.
        /// </summary>
        public float scrollAreaMaxHeight = 540;

        /// <summary>
        /// This function is called on build the list and open the RectTransform
        /// </summary>
        /// <param name="items">The items are the ItemFound that will list</param>
        public void Open(Item[] items)
        {
            gameObject.SetActive(true);
            Init(items);
        }

        /// <summary>
        /// Remove an item based on a id
        /// </summary>
        /// <param name="id">Id is the ItemFound's id</param>
        public void Remove(string id)
        {
            // A hidden dialog ignores removals. An unknown id only triggers a resize.
            if (!gameObject.activeSelf)
            {
                return;
            }
            if (currentItems.ContainsKey(id))
            {
                // The row is hidden but stays in the pool, and the next Init reuses it.
                currentListItems[id].gameObject.SetActive(false);
                currentListItems.Remove(id);
                currentItems.Remove(id);
            }
            UpdateScrollRectSize();
        }

        /// <summary>
        /// Replace an item based on an id with an array of Items
        /// </summary>
        /// <param name="id">Id is the ItemFound's id</param>
        /// <param name="replacingItems">The new Items to replace the actual</param>
        public void Replace(string id, Item[] replacingItems)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            // Example: replacing "a" with [b, c, d]. b takes a's row, c and d get newly
            // instantiated rows that are added to the pool, and all three rows are then refreshed.
            if (currentItems.ContainsKey(id))
            {
                currentItems.Remove(id);
                foreach (Item item in replacingItems)
                {
                    currentItems.Add(item.Id, item);
                }

                Transform replacedTransform = currentListItems[id];
                currentListItems.Remove(id);
                currentListItems[replacingItems[0].Id] = replacedTransform;

                for (int i = 1; i < replacingItems.Length; i++)
                {
                    Item item = replacingItems[i];
                    GameObject itemObj = Instantiate(itemObj0);
                    itemObj.SetActive(true);
                    itemObj.transform.SetParent(itemObj0.transform.parent, false);
                    itemObjPool.Add(itemObj);
                    currentListItems.Add(item.Id, itemObj.transform);
                }

                // update the list entries to show the replacing items:
                foreach (Item item in replacingItems)
                {
                    Transform listItem = currentListItems[item.Id];
                    ItemsFoundDialogItem itemDialogItem = listItem.FindChild("Button").GetComponent<ItemsFoundDialogItem>();
                    // The final false means replaced rows never show the pick-up tutorial.
                    itemDialogItem.SetItemOnFloor(item.Id, item.Config, item.Ammo, item.Ticks, false);

                    Text itemText = listItem.FindChild("Text").GetComponent<Text>();
                    itemText.text = L10N.GetText(item.ItemId);
                }
            }

            // A one-for-one swap keeps the row count, so the size is recomputed only when the list
            // grows.
            if (replacingItems.Length > 1)
            {
                UpdateScrollRectSize();
            }
        }

        void UpdateScrollRectSize()
        {
            if (currentItems.Count > 0)
            {
                Transform panel = transform.FindChild("Box/ScrollArea/Panel");

                VerticalLayoutGroup vlg = panel.GetComponent<VerticalLayoutGroup>();
                // Example with padding 10 top and bottom and spacing 5: 4 items give
                // 10+10+15+540=575, which exceeds 540, so the height is capped with scrolling,
                // mask and image on. 3 items give 435, so these are turned off and the scroll
                // position is reset. An empty list keeps its previous size.
                float newHeigth = vlg.padding.bottom + vlg.padding.top + vlg.spacing * (currentItems.Count - 1) + 135 * currentItems.Count;
                RectTransform panelRectTransform = panel.GetComponent<RectTransform>();
                panelRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeigth);

                Transform viewPort = transform.FindChild("Box/ScrollArea");
                ScrollRect sr = viewPort.GetComponent<ScrollRect>();
                float maxHeight = scrollAreaMaxHeight;
                viewPort.GetComponent<LayoutElement>().preferredHeight = Math.Min(maxHeight, newHeigth);
                if (newHeigth > maxHeight)
                {
                    sr.enabled = true;
                    viewPort.GetComponent<Mask>().enabled = true;
                    viewPort.GetComponent<Image>().enabled = true;
                }
                else
                {
                    sr.enabled = false;
                    viewPort.GetComponent<Mask>().enabled = false;
                    viewPort.GetComponent<Image>().enabled = false;
                    sr.verticalNormalizedPosition = 0f;
                }
                // Marks the panel so the new size is applied in the next layout pass.
                LayoutRebuilder.MarkLayoutForRebuild(panel.GetComponent<RectTransform>());
            }
        }

        /// <summary>
        /// This function is called to close the dialog
        /// </summary>
        public void Close()
        {
            // Rows and pool are kept for the next Open; only the id lookups are emptied.
            this.gameObject.SetActive(false);
            currentItems.Clear();
            currentListItems.Clear();
        }

        /// <summary>
        /// Initialize the FoundItemsDialog
        /// </summary>
        /// <param name="items">The items are the first items to open the dialog</param>
        void Init(Item[] items)
        {
            // The first call seeds the pool with the template itself, so the template serves as
            // row 0.
            if (itemObjPool == null)
            {
                itemObjPool = new List<GameObject>();
                itemObjPool.Add(itemObj0);
            }
            while (itemObjPool.Count < items.Length)
            {
                GameObject itemObj = Instantiate(itemObj0);
                itemObj.transform.SetParent(itemObj0.transform.parent, false);
                itemObjPool.Add(itemObj);
            }
            currentItems.Clear();
            currentListItems.Clear();
            // Row i shows item i, and only row 0 can show the pick-up tutorial. A repeated Id
            // throws on Dictionary.Add.
            for (int i = 0; i < items.Length; i++)
            {
                itemObjPool[i].SetActive(true);
                Text itemText = itemObjPool[i].transform.FindChild("Text").GetComponent<Text>();
                itemText.text = L10N.GetText(items[i].ItemId);
                currentItems.Add(items[i].Id, items[i]);
                Transform item = itemObjPool[i].transform;
                currentListItems.Add(items[i].Id, item);
                ItemsFoundDialogItem dialogItem = item.FindChild("Button").GetComponent<ItemsFoundDialogItem>();
                dialogItem.SetItemOnFloor(items[i].Id, items[i].Config, items[i].Ammo, items[i].Ticks, dragController.DisplayPickUpTutorial && i == 0);
            }
            // Hides rows left over from a longer earlier list.
            for (int i = items.Length; i < itemObjPool.Count; i++)
            {
                itemObjPool[i].SetActive(false);
            }
            UpdateScrollRectSize();
        }

        public override void OnBeginItemDrag(PointerEventData eventData, string id)
        {
            // Builds a new container from the current Item on each call, so Drag and EndDrag
            // receive fresh wrappers of the same Item.
            dragController.BeginDrag(ItemDragSource.ItemsFound, eventData, new DraggableItemContainer(currentItems[id]));
        }

        public override void OnItemDrag(PointerEventData eventData, string id)
        {
            dragController.Drag(ItemDragSource.ItemsFound, eventData, new DraggableItemContainer(currentItems[id]));
        }


        public override void OnEndItemDrag(PointerEventData eventData, string id)
        {
            dragController.EndDrag(ItemDragSource.ItemsFound, eventData, new DraggableItemContainer(currentItems[id]));
        }
    }
}
