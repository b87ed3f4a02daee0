/*
 * Runs one equipment slot of the inventory popup as a Unity UI pointer target: it shows the
 * equipped item's icon and an optional ammo count, and it forwards drags to the owning
 * InventoryPopup by slot index. Set supplies the popup and the index that every handler uses. A
 * drag out of the slot goes through pointer down, drag and up, and the slot's icon is hidden while
 * the popup moves the item. An item from the found-items dialog goes through
 * BeginDragFromItemsFoundDialog, then pointer enter and exit for a tentative stat preview, then
 * DropToInventorySlot and EndDragFromItemsFoundDialog. In double mode most visual changes go to
 * the child "Double" copy of the slot instead of the main one.
 */
using System;
using MivaNia.Messages;
using MivaNia.Util;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MivaNia.Dungeon
{
    public class InventorySlot : MonoBehaviour, IDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Only configs whose itemclass equals this value are highlighted, previewed or dropped
        /// here.
        /// </summary>
        public ItemClass acceptedItemClass;
        InventoryPopup inventory;
        /// <summary>
        /// The slot's index, passed back to the popup in each drag, drop and tentative-item call.
        /// </summary>
        int index;
        /// <summary>
        /// Null when the slot is empty; pointer down and pointer up do nothing then, so an empty
        /// slot cannot be dragged out.
        /// </summary>
        EquippedItem equippedItem;

        /// <summary>
        /// Null when the slot has no "Ammo" child.
        /// </summary>
        Text ammoText;
        public GameObject decoration;
        public GameObject grayedOutDecoration;

        Transform inactiveGrayedOut;
        Transform targetHighlight;
        Transform dropHighlight;

        ItemIcon icon;

        /// <summary>
        /// While true, drops are refused, pointer enter shows a notification, and drags from the
        /// dialog leave the slot unmarked.
        /// </summary>
        bool isLocked;
        public Transform lockedIcon;
        bool displayAmmo;
        public Transform invalidItemIcon;

        /// <summary>
        /// An optional check that runs after the class match; when it is null, every config of the
        /// accepted class passes.
        /// </summary>
        Func<IItemConfig, bool> extraFilter;

        #region double slot attributes
        /// <summary>
        /// Changed only through SetDouble, and only when a "Double" child exists.
        /// </summary>
        bool isInDoubleMode;
        Transform doubleSlot;
        Transform doubleInactiveGrayedOut;
        Transform doubleTargetHighlight;
        Transform doubleDropHighlight;
        ItemIcon doubleIcon;
        Text doubleAmmoText;
        #endregion

        #region IPointerDownHandler Members
        /// <summary>
        /// Hides the icon and ammo of whichever slot visual is active, so the item does not appear
        /// both in the slot and in the popup's dragged copy.
        /// </summary>
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (equippedItem == null)
                return;

            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("UITap");

            isDragging = true;

            if (isInDoubleMode)
            {
                doubleIcon.gameObject.SetActive(false);
                doubleAmmoText.gameObject.SetActive(false);
            }
            else
            {
                icon.gameObject.SetActive(false);
                if (ammoText != null)
                {
                    ammoText.gameObject.SetActive(false);
                }
            }

            inventory.BeginDragFromInventorySlot(eventData, index);
        }
        #endregion

        #region IDragHandler Members
        /// <summary>
        /// Set only by a pointer down on a filled slot; it gates OnDrag and the restore in
        /// OnPointerUp, so events from a drag that did not start here are not forwarded.
        /// </summary>
        bool isDragging = false;

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            if (!isDragging)
                return;

            inventory.DragFromInventorySlot(eventData, index);
        }
        #endregion

        #region IPointerUpHandler Members
        /// <summary>
        /// The item info panel closes on every pointer up, even when no drag took place. The ammo
        /// text reappears only if displayAmmo is true.
        /// </summary>
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            UnitySingleton<Dock>.Instance.itemInfo.Close();

            if (!isDragging || equippedItem == null)
                return;

            isDragging = false;

            SetDropHighlight(false);

            if (isInDoubleMode)
            {
                doubleIcon.gameObject.SetActive(true);
                doubleAmmoText.gameObject.SetActive(displayAmmo);
            }
            else
            {
                icon.gameObject.SetActive(true);
                if (ammoText != null)
                {
                    ammoText.gameObject.SetActive(displayAmmo);
                }
            }

            inventory.EndDragFromInventorySlot(eventData, index);
        }
        #endregion

        #region IPointerEnterHandler Members
        /// <summary>
        /// Reacts only while the pointer drags an ItemsFoundDialogItem whose class matches. If the
        /// slot is locked or the item fails the filter, a notification opens at the dragged item
        /// and no preview happens. Otherwise the tentative item lets the stat refresh show the
        /// result of equipping it.
        /// </summary>
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            if (eventData.pointerDrag != null)
            {
                ItemsFoundDialogItem dlgItem = eventData.pointerDrag.GetComponent<ItemsFoundDialogItem>();
                if (dlgItem != null && dlgItem.itemCfg.itemclass == acceptedItemClass)
                {
                    if (isLocked)
                    {
                        UnitySingleton<Dock>.Instance.notification.Open(L10N.GetText("dock.double_handed_in_other_hand"), UnitySingleton<Dock>.Instance.draggedItem, UnitySingleton<Dock>.Instance.draggedItem.transform.position);
                        return; // ignore the drop, the slot is being used by a double-handed weapon
                    }
                    else if (extraFilter != null && !extraFilter.Invoke(dlgItem.itemCfg))
                    {
                        UnitySingleton<Dock>.Instance.notification.Open(L10N.GetText("dock.invalid_ranged_weapon"), UnitySingleton<Dock>.Instance.draggedItem, UnitySingleton<Dock>.Instance.draggedItem.transform.position);
                        return;
                    }

                    SetDropHighlight(true);
                    inventory.SetTentativeItem(index, dlgItem.itemCfg.id);
                    inventory.RefreshStats(UnitySingleton<StageView>.Instance.CurrentStage, animate: true);
                }
            }
        }
        #endregion

        #region IPointerExitHandler Members
        /// <summary>
        /// Resets without any condition, even if enter set nothing, so a notification and tentative
        /// item are both cleared when the pointer leaves.
        /// </summary>
        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            SetDropHighlight(false);
            UnitySingleton<Dock>.Instance.notification.Close();
            inventory.ResetTentativeItem();
            inventory.RefreshStats(UnitySingleton<StageView>.Instance.CurrentStage, animate: true);
        }
        #endregion

        /// <summary>
        /// Finds the child objects by name. "Icon" must exist, while "Ammo", "Double" and the
        /// double's "Ammo" are optional. The double copy starts hidden.
        /// </summary>
        void Awake()
        {
            targetHighlight = transform.FindChild("Target");
            inactiveGrayedOut = transform.FindChild("Inactive");
            dropHighlight = transform.FindChild("Highlight");
            icon = transform.FindChild("Icon").GetComponent<ItemIcon>();
            Transform t = transform.FindChild("Ammo");
            ammoText = (t != null) ? t.GetComponent<Text>() : null;
            isLocked = false;
            if (lockedIcon != null)
            {
                lockedIcon.gameObject.SetActive(false);
            }
            if (invalidItemIcon != null)
            {
                invalidItemIcon.gameObject.SetActive(false);
            }
            isDragging = false;

            // double hand attributes
            isInDoubleMode = false;
            doubleSlot = transform.FindChild("Double");
            if (doubleSlot != null)
            {
                doubleInactiveGrayedOut = doubleSlot.FindChild("Inactive");
                doubleTargetHighlight = doubleSlot.FindChild("Target");
                doubleDropHighlight = doubleSlot.FindChild("Highlight");
                doubleIcon = doubleSlot.FindChild("Icon").GetComponent<ItemIcon>();
                Transform tt = doubleSlot.FindChild("Ammo");
                doubleAmmoText = (tt != null) ? tt.GetComponent<Text>() : null;
                doubleSlot.gameObject.SetActive(false);
            }

            extraFilter = null;
        }

        /// <summary>
        /// Always targets the main icon, even in double mode, and needs an Animator on it.
        /// </summary>
        public void FlashIcon(string animTrigger)
        {
            icon.GetComponent<Animator>().SetTrigger(animTrigger);
        }

        /// <summary>
        /// Does nothing without a double child or when the mode is unchanged. Both branches hide
        /// every highlight, icon and ammo text; in this class only Set and OnPointerUp turn an icon
        /// back on.
        /// </summary>
        public void SetDouble(bool enabled)
        {
            if (doubleSlot != null && isInDoubleMode != enabled)
            {
                isInDoubleMode = enabled;
                if (enabled)
                {
                    doubleSlot.gameObject.SetActive(true);
                    doubleInactiveGrayedOut.gameObject.SetActive(false);
                    doubleTargetHighlight.gameObject.SetActive(false);
                    doubleDropHighlight.gameObject.SetActive(false);
                    doubleIcon.gameObject.SetActive(false);
                    doubleAmmoText.gameObject.SetActive(false);

                    inactiveGrayedOut.gameObject.SetActive(false);
                    targetHighlight.gameObject.SetActive(false);
                    dropHighlight.gameObject.SetActive(false);
                    icon.gameObject.SetActive(false);
                    lockedIcon.gameObject.SetActive(false);
                    if (ammoText != null)
                    {
                        ammoText.gameObject.SetActive(false);
                    }
                }
                else
                {
                    doubleSlot.gameObject.SetActive(false);

                    inactiveGrayedOut.gameObject.SetActive(false);
                    targetHighlight.gameObject.SetActive(false);
                    dropHighlight.gameObject.SetActive(false);
                    icon.gameObject.SetActive(false);
                    lockedIcon.gameObject.SetActive(false);
                    if (ammoText != null)
                    {
                        ammoText.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the same fill percentage on the slot and its icon, and skips whichever has no
        /// SetImageFillPercentage component.
        /// </summary>
        public void SetFillPct(float pct)
        {
            var slotFill = GetComponent<SetImageFillPercentage>();
            if (slotFill != null)
            {
                slotFill.fillPercentage = pct;
            }
            var iconFill = icon.GetComponent<SetImageFillPercentage>();
            if (iconFill != null)
            {
                iconFill.fillPercentage = pct;
            }
        }

        /// <summary>
        /// The flag is always stored, but the visuals change only outside double mode: a locked
        /// slot shows lockedIcon and hides its own Image.
        /// </summary>
        public void SetLocked(bool isLocked)
        {
            this.isLocked = isLocked;
            if (!isInDoubleMode)
            {
                if (lockedIcon != null)
                {
                    lockedIcon.gameObject.SetActive(isLocked);
                }
                GetComponent<Image>().enabled = !isLocked;
            }
        }

        public void SetExtraFilter(Func<IItemConfig, bool> extraFilter)
        {
            this.extraFilter = extraFilter;
        }

        /// <summary>
        /// Clears the highlights and drag state, then fills whichever visual the current mode
        /// selects, so the mode should be set before this call. For example, an item with
        /// displayAmmo true and ammo 12 shows its icon and the text "12", while a null item hides
        /// both icon and ammo.
        /// </summary>
        public void Set(InventoryPopup parent, int index, EquippedItem item, bool displayAmmo, int ammo)
        {
            inventory = parent;
            this.index = index;
            equippedItem = item;
            this.displayAmmo = displayAmmo;
            SetTargetHighlight(false);
            SetDropHighlight(false);
            SetTargetInactive(false);
            isDragging = false;

            ItemIcon itemIcon = isInDoubleMode ? doubleIcon : icon;
            Text itemAmmoText = isInDoubleMode ? doubleAmmoText : ammoText;

            itemIcon.gameObject.SetActive(item != null);
            if (item != null)
            {
                itemIcon.itemId = item.Id;
            }

            if (itemAmmoText != null)
            {
                if (item != null && displayAmmo)
                {
                    itemAmmoText.gameObject.SetActive(true);
                    itemAmmoText.text = ammo.ToString();
                }
                else
                {
                    itemAmmoText.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Runs the same class, lock and filter checks as OnPointerEnter, so a rejected item never
        /// reaches the popup's drop. It expects the dragged object to carry an
        /// ItemsFoundDialogItem.
        /// </summary>
        public void DropToInventorySlot(PointerEventData eventData)
        {
            ItemsFoundDialogItem dlgItem = eventData.pointerDrag.GetComponent<ItemsFoundDialogItem>();
            if (dlgItem.itemCfg.itemclass == acceptedItemClass && !isLocked)
            {
                if (extraFilter == null || extraFilter.Invoke(dlgItem.itemCfg))
                {
                    inventory.DropToInventorySlot(eventData, index);
                }
            }
        }

        /// <summary>
        /// The hover sound plays each time the highlight is turned on, in either mode.
        /// </summary>
        void SetDropHighlight(bool b)
        {
            if (isInDoubleMode)
            {
                if (doubleDropHighlight != null)
                {
                    doubleDropHighlight.gameObject.SetActive(b);
                }
            }
            else
            {
                if (dropHighlight != null)
                {
                    dropHighlight.gameObject.SetActive(b);
                }
            }

            if (b)
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("UISlotHover");
            }
        }

        void SetTargetHighlight(bool b)
        {
            if (isInDoubleMode)
            {
                if (doubleTargetHighlight != null)
                {
                    doubleTargetHighlight.gameObject.SetActive(b);
                }
            }
            else
            {
                if (targetHighlight != null)
                {
                    targetHighlight.gameObject.SetActive(b);
                }
            }
        }

        /// <summary>
        /// Has no double-mode counterpart, so an invalid item gets no mark while the slot is in
        /// double mode.
        /// </summary>
        void SetInvalidItem(bool b)
        {
            if (!isInDoubleMode && invalidItemIcon != null)
            {
                invalidItemIcon.gameObject.SetActive(b);
            }
        }

        /// <summary>
        /// Grays out the slot for a dragged item of another class: it swaps decoration for
        /// grayedOutDecoration and hides the Images of both the slot and its double copy.
        /// </summary>
        void SetTargetInactive(bool b)
        {
            if (isInDoubleMode)
            {
                if (doubleInactiveGrayedOut != null)
                {
                    doubleInactiveGrayedOut.gameObject.SetActive(b);
                }
            }
            else
            {
                if (inactiveGrayedOut != null)
                {
                    inactiveGrayedOut.gameObject.SetActive(b);
                }
            }
            if (decoration != null)
            {
                decoration.SetActive(!b);
            }
            if (grayedOutDecoration != null)
            {
                grayedOutDecoration.SetActive(b);
            }

            GetComponent<Image>().enabled = !b;
            if (doubleSlot != null)
            {
                doubleSlot.GetComponent<Image>().enabled = !b;
            }
        }

        /// <summary>
        /// An unlocked slot ends in one of three states: a matching item that passes the filter
        /// gets the target highlight, a matching item that fails it gets the invalid mark, and any
        /// other class grays the slot out. A locked slot stays unchanged.
        /// </summary>
        public void BeginDragFromItemsFoundDialog(IItemConfig itemCfg)
        {
            if (!isLocked)
            {
                if (itemCfg.itemclass == acceptedItemClass)
                {
                    if (extraFilter == null || extraFilter.Invoke(itemCfg))
                    {
                        SetTargetHighlight(true);
                    }
                    else
                    {
                        SetInvalidItem(true);
                    }
                }
                else
                {
                    SetTargetInactive(true);
                }
            }
        }

        /// <summary>
        /// Clears all three marks whichever one Begin set, so itemCfg is not read.
        /// </summary>
        public void EndDragFromItemsFoundDialog(IItemConfig itemCfg)
        {
            SetTargetHighlight(false);
            SetInvalidItem(false);
            SetTargetInactive(false);
        }
    }
}
