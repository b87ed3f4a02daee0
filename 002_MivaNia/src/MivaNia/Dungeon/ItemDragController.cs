/*
 * Moves an item icon around the dock UI during a drag. Callers make three calls in order:
 * BeginDrag, Drag on each pointer move, then EndDrag, each tagged with where the item came from.
 * For items or a torch found on the floor, it opens the matching backpack, spells or equipment
 * popup and points a tutorial arrow at a slot. It then lets the slot under the pointer take the
 * drop, and afterwards restores whichever popup was open before. For items dragged from the
 * player's own bags, it tracks whether the pointer is over the game area or the use-item area and
 * raises events for listeners to preview, use or drop the item. Between calls, state is kept in
 * draggedItemContainer, dragSource, visiblePopupBeforeDragFromItemsFound and two flags.
 */
using MivaNia.Messages;
using MivaNia.Util;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MivaNia.Dungeon
{
    public class ItemDragController : MonoBehaviour
    {
        /// <summary>
        /// Converts pointer positions to UI positions and opens or closes the inventory popups.
        /// </summary>
        public Dock dock;
        /// <summary>
        /// Icon that follows the pointer. BeginDrag shows it, and EndDrag and Reset hide it.
        /// </summary>
        public RectTransform draggedItem;
        /// <summary>
        /// Set by BeginDrag and cleared by EndDrag and Reset, so it is null whenever no drag is in
        /// progress.
        /// </summary>
        public DraggableItemContainer? draggedItemContainer;
        [HideInInspector]
        public ItemDragSource dragSource;
        public InventoryPopup inventory;
        public InventoryPopup spells;
        public WeaponsPopup weapons;
        // Use item area
        public GameObject useItemArea;
        public RectTransform pickUpTutorialArrowTarget;
        public RectTransform potionTutorialArrowTarget;
        public PickUpTutorialArrow pickUpTutorial;

        /// <summary>
        /// The popup that was open when a floor or torch drag began. BeginDrag may open another
        /// popup for the drop, and RestoreInventoryPopup uses this value to undo that.
        /// </summary>
        private ItemDragSource visiblePopupBeforeDragFromItemsFound;
        /// <summary>
        /// Raised by EndDrag when a bag item is released over no UI object, with its bag, slot
        /// index and screen position. Every event starts with an empty handler, so raising one
        /// never needs a null check.
        /// </summary>
        public event Action<ItemBagType, int, Vector3> OnDropItem = (a, b, c) => { };

        /// <summary>
        /// Raised on every Drag move while a bag item is over no UI object.
        /// </summary>
        public event Action<IItemConfig, Vector3> OnDragItem = (a, b) => { };

        /// <summary>
        /// Raised once when a bag item that was over the game area or the use-item area is moved,
        /// or released, over other UI.
        /// </summary>
        public event Action OnEndDraggingItem = () => { };

        /// <summary>
        /// Raised when a bag item is released over the use-item area.
        /// </summary>
        public event Action<ItemBagType, int> OnUseItem = (a, b) => { };

        /// <summary>
        /// Raised when a floor item, not a torch, is released over the use-item area.
        /// </summary>
        public event Action<Item> OnUseItemFromStage = (a) => { };

        /// <summary>
        /// Raised on every Drag move while a bag item is over the use-item area.
        /// </summary>
        public event Action<IItemConfig> OnDragItemOverUseItemArea = (a) => { };

        /// <summary>
        /// Reused by Drag and EndDrag for RaycastAll, and cleared before each raycast.
        /// </summary>
        List<RaycastResult> raycastResults = new List<RaycastResult>();

        /// <summary>
        /// Set once a Drag move finds the bag item over the game area. Together with the next flag,
        /// it decides whether OnEndDraggingItem still has to fire.
        /// </summary>
        bool isDraggingItemToGameArea;
        bool isDraggingItemToUseItemArea;

        // Tutorials
        public bool DisplayPickUpTutorial { get; set; }
        /// <summary>
        /// Shows the arrow only during bag drags of a health potion.
        /// </summary>
        public bool DisplayPotionTutorial { get; set; }

        void Awake()
        {
            // Starts hidden. BeginDrag shows it only for items that can be used this way.
            useItemArea.SetActive(false);
        }

        void Start()
        {

        }

        /// <summary>
        /// Clears the drag and hides the icon, arrow and use-item area. The two area flags and the
        /// remembered popup are left as they are.
        /// </summary>
        public void Reset()
        {
            draggedItemContainer = null;
            draggedItem.gameObject.SetActive(false);
            pickUpTutorial.gameObject.SetActive(false);
            useItemArea.SetActive(false);
        }

        #region from an item found on floor or torch torch
        public void BeginDrag(ItemDragSource source, PointerEventData eventData, DraggableItemContainer item)
        {
            // Improbable case, but when an item is drag after the Stage is closed
            if (StageView.Instance.CurrentStage == null || StageView.Instance.CurrentStage.IsFinished)
            {
                // Leaves every piece of state untouched, so no icon appears for this drag.
                return;
            }
            draggedItem.gameObject.SetActive(true);
            // Places the icon under the pointer before the item info is opened at the icon's world
            // position.
            draggedItem.anchoredPosition = dock.ScreenToUIPos(eventData.position);
            draggedItem.GetComponent<ItemIcon>().itemId = item.ItemId;
            this.draggedItemContainer = item;
            this.dragSource = source;

            Dock.Instance.itemInfo.Open(item.ItemId, Dock.Instance.draggedItem, draggedItem.transform.position);

            if (source == ItemDragSource.ItemsFound)
            {
                // Inventory is checked first, then spells, then weapons, and the first open one is
                // remembered; if none is open, None is stored.
                this.visiblePopupBeforeDragFromItemsFound = (inventory.IsOpen ? ItemDragSource.Inventory : (spells.IsOpen ? ItemDragSource.Spells : (weapons.IsOpen ? ItemDragSource.Weapons : ItemDragSource.None)));

                pickUpTutorial.gameObject.SetActive(DisplayPickUpTutorial);
                // Default arrow target. Item, magic and weapon classes replace it with a slot in
                // their popup; any other class keeps this target.
                pickUpTutorial.target = this.pickUpTutorialArrowTarget;
                switch (item.item.Config.itemclass)
                {
                    case ItemClass.item:

                        // Opens the popup that matches the item class so its drop slots are on
                        // screen.
                        if (!inventory.IsOpen)
                        {
                            dock.OpenBackpack();
                        }
                        pickUpTutorial.target = dock.inventory.items[0].GetComponent<RectTransform>();
                        break;
                    case ItemClass.magic:

                        if (!spells.IsOpen)
                        {
                            dock.OpenSpells();
                        }
                        pickUpTutorial.target = dock.spells.items[0].GetComponent<RectTransform>();
                        break;
                    case ItemClass.weapon:
                        
                        if (!weapons.IsOpen)
                        {
                            dock.OpenEquipment();
                        }
                        // A one-handed weapon points the arrow at weapon slot 0 and a two-handed one at
                        // slot 1, so the weapons bar needs at least two slots.
                        pickUpTutorial.target = dock.weapons.items[GameConfigHelper.IsTwoHandedWeapon(item.item.Config) ? 1 : 0].GetComponent<RectTransform>();
                        break;
                }

                // Each popup is told the drag began. EndDrag makes the matching End calls for both
                // floor and torch sources.
                inventory.BeginDragFromItemsFoundDialog(item.itemCfg);
                spells.BeginDragFromItemsFoundDialog(item.itemCfg);
                weapons.BeginDragFromItemsFoundDialog(item.itemCfg);

                if (GameConfigHelper.CanBeUsedByDraggingToUseItemAreaFromStage(item.item.Config))
                {
                    // Spells qualify only while the hero's spell cooldown is at most 0; other
                    // qualifying items always show the area.
                    if (item.item.Config.itemclass != ItemClass.magic || StageView.Instance.CurrentStage.Hero.SpellCooldown <= 0)
                    {
                        useItemArea.SetActive(true);
                    }
                }

                // Tracking
                bool isPotion = GameConfigHelper.IsHealthPotion(item.itemCfg);
                if (isPotion)
                {
                    StageView.Instance.TrackFTUE("start_dragging_potion");
                }
                else if (item.itemCfg.id == "sword1")
                {
                    StageView.Instance.TrackFTUE("start_dragging_swatter");
                }
            }
            else if (source == ItemDragSource.TorchFound)
            {
                // A torch always targets the equipment popup and weapon slot 0, and never shows
                // the use-item area.
                this.visiblePopupBeforeDragFromItemsFound = (inventory.IsOpen ? ItemDragSource.Inventory : (spells.IsOpen ? ItemDragSource.Spells : (weapons.IsOpen ? ItemDragSource.Weapons : ItemDragSource.None)));

                if (!weapons.IsOpen)
                {
                    dock.OpenEquipment();
                }
                pickUpTutorial.gameObject.SetActive(DisplayPickUpTutorial);
                pickUpTutorial.target = dock.weapons.items[0].GetComponent<RectTransform>();
                inventory.BeginDragFromItemsFoundDialog(item.itemCfg);
                spells.BeginDragFromItemsFoundDialog(item.itemCfg);
                weapons.BeginDragFromItemsFoundDialog(item.itemCfg);

                // Tracking
                StageView.Instance.TrackFTUE("start_dragging_torch");
            }
            else
            {
                // Clears flags left over from an earlier bag drag so that a stale value cannot
                // fire OnEndDraggingItem.
                isDraggingItemToGameArea = false;
                isDraggingItemToUseItemArea = false;

                if (GameConfigHelper.CanBeUsedByDraggingToUseItemAreaFromInventory(item.equippedItem.Config))
                {
                    if (item.equippedItem.Config.itemclass != ItemClass.magic || StageView.Instance.CurrentStage.Hero.SpellCooldown <= 0)
                    {
                        useItemArea.SetActive(true);
                    }
                }

                bool isPotion = GameConfigHelper.IsHealthPotion(item.equippedItem.Config);
                // The arrow appears only for a health potion while DisplayPotionTutorial is on,
                // and points at the fixed potion target.
                pickUpTutorial.gameObject.SetActive(DisplayPotionTutorial && isPotion);
                pickUpTutorial.target = potionTutorialArrowTarget;

                // Tracking
                if (isPotion)
                {
                    StageView.Instance.TrackFTUE("start_dragging_potion_from_backpack");
                }
            }
        }

        public void Drag(ItemDragSource source, PointerEventData eventData, DraggableItemContainer item)
        {
            // The icon follows the pointer for every source; the area tracking below runs only for
            // bag items.
            draggedItem.anchoredPosition = dock.ScreenToUIPos(eventData.position);

            if (source != ItemDragSource.ItemsFound && source != ItemDragSource.TorchFound)
            {
                bool isPointerOverGameObject = EventSystemExt.IsPointerOverGameObject(eventData.pointerId);
                bool isDraggingItemOverUseItemArea = false;

                // Raycasts only while over UI with the use-item area visible. Only the first valid
                // hit is examined.
                if (isPointerOverGameObject && useItemArea.activeSelf)
                {
                    raycastResults.Clear();
                    EventSystem.current.RaycastAll(eventData, raycastResults);
                    for (int i = 0; i < raycastResults.Count; i++)
                    {
                        if (raycastResults[i].isValid)
                        {
                            isDraggingItemOverUseItemArea = raycastResults[i].gameObject.GetComponent<UseItemArea>() != null;
                            break;
                        }
                    }
                }

                // Example: a bag item moves from the game area onto a popup. The first move over
                // the popup clears the flag and fires OnEndDraggingItem once; later moves fire
                // nothing because both flags are false.
                if (isDraggingItemOverUseItemArea)
                {
                    OnDragItemOverUseItemArea(item.equippedItem.Config);
                    isDraggingItemToUseItemArea = true;
                }
                else if (!isPointerOverGameObject)
                {
                    OnDragItem(item.equippedItem.Config, eventData.position);
                    isDraggingItemToGameArea = true;
                }
                else if (isDraggingItemToGameArea || isDraggingItemToUseItemArea)
                {
                    isDraggingItemToGameArea = false;
                    isDraggingItemToUseItemArea = false;
                    OnEndDraggingItem();
                }
            }
        }

        public void EndDrag(ItemDragSource source, PointerEventData eventData, DraggableItemContainer item)
        {
            // Clears the drag before the drop is handled, for every source.
            draggedItem.gameObject.SetActive(false);
            draggedItemContainer = null;
            pickUpTutorial.gameObject.SetActive(false);

            InventorySlot slot = null;
            bool isDraggingItemOverUseItemArea = false;

            raycastResults.Clear();
            // Unlike Drag, this raycasts whether or not the use-item area is visible.
            EventSystem.current.RaycastAll(eventData, raycastResults);

            // The first valid hit decides the outcome: an InventorySlot becomes the drop target,
            // otherwise the hit is tested for the use-item area. Later hits are ignored.
            for (int i = 0; i < raycastResults.Count; i++)
            {
                if (raycastResults[i].isValid)
                {
                    slot = raycastResults[i].gameObject.GetComponent<InventorySlot>();
                    if (slot == null)
                    {
                        isDraggingItemOverUseItemArea = raycastResults[i].gameObject.GetComponent<UseItemArea>() != null;
                    }
                    break;
                }
            }

            // Hides the use-item area, the notification and the potion tutorial message for every
            // source before the drop is handled.
            useItemArea.SetActive(false);
            dock.notification.Close();
            Dialogs.Instance.potionTutorialMessage.SetActive(false);

            // Handling of end drag item
            if (source == ItemDragSource.ItemsFound)
            {
                // The slot handles the drop itself. Releasing over the use-item area uses the item
                // instead; releasing anywhere else does nothing here.
                if (slot != null)
                {
                    slot.DropToInventorySlot(eventData);
                }
                else if (isDraggingItemOverUseItemArea)
                {
                    OnUseItemFromStage(item.item);
                }

                // Reopens or closes popups before each popup is told the drag ended.
                RestoreInventoryPopup();

                inventory.EndDragFromItemsFoundDialog(item.itemCfg);
                spells.EndDragFromItemsFoundDialog(item.itemCfg);
                weapons.EndDragFromItemsFoundDialog(item.itemCfg);
            }
            else if (source == ItemDragSource.TorchFound)
            {
                // A torch can only be dropped on a slot; releasing over the use-item area does
                // nothing for it.
                if (slot != null)
                {
                    slot.DropToInventorySlot(eventData);
                }

                RestoreInventoryPopup();

                inventory.EndDragFromItemsFoundDialog(item.itemCfg);
                spells.EndDragFromItemsFoundDialog(item.itemCfg);
                weapons.EndDragFromItemsFoundDialog(item.itemCfg);
            }
            else
            {
                bool isPointerOverGameObject = EventSystemExt.IsPointerOverGameObject(eventData.pointerId);

                // Releasing over the use-item area uses the item, and releasing over no UI drops
                // it. Either event fires only if the bag and slot index can be found. A hit on a
                // slot is not handled in this method.
                if (isDraggingItemOverUseItemArea || !isPointerOverGameObject)
                {
                    ItemBagType bag;
                    int itemIndex;
                    if (InventoryPopup.GetItemBagAndSlotIndex(source, item.equippedItemSlot, out bag, out itemIndex))
                    {
                        if (isDraggingItemOverUseItemArea)
                        {
                            OnUseItem(bag, itemIndex);
                        }
                        else
                        {
                            OnDropItem(bag, itemIndex, eventData.position);
                        }
                    }
                }
                else if (isDraggingItemToGameArea || isDraggingItemToUseItemArea)
                {
                    isDraggingItemToGameArea = false;
                    isDraggingItemToUseItemArea = false;
                    OnEndDraggingItem();
                }
            }
        }

        /// <summary>
        /// Reopens the popup recorded by BeginDrag if it is closed. For None, it closes every
        /// popup. Example: nothing was open and a weapon was dragged, so BeginDrag opened the
        /// equipment popup, and this closes it again.
        /// </summary>
        void RestoreInventoryPopup()
        {
            switch (this.visiblePopupBeforeDragFromItemsFound)
            {
                case ItemDragSource.Inventory:
                    if (!inventory.IsOpen)
                    {
                        dock.OpenBackpack();
                    }
                    break;
                case ItemDragSource.Spells:
                    if (!spells.IsOpen)
                    {
                        dock.OpenSpells();
                    }
                    break;
                case ItemDragSource.Weapons:
                    if (!weapons.IsOpen)
                    {
                        dock.OpenEquipment();
                    }
                    break;
                default: // ItemDragSource.None
                    dock.CloseInventoryPopups();
                    break;
            }
        }
        #endregion
    }
}
