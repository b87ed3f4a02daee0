/*
 * A slot in the items-found dialog that shows either a collectible lying on the floor or a torch
 * on a wall, and lets the player drag it out. SetItemOnFloor or SetTorchOnWall picks the source
 * and stores whether the ammo label and tutorial arrow should show. OnEnable and OnPointerUp read
 * those stored flags to restore the visuals. Pointer down, drag and up hide the slot's visuals and
 * forward each drag step to the owning dialog with the item id. Awake caches the child objects
 * that every other method touches, so it has to run first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TorvaRio.Math;
using MivaNia.Util;
using DarkTonic.MasterAudio;

using IItemConfig = MivaNia.Messages.IItemConfig;
using ItemClass = MivaNia.Messages.ItemClass;
using ItemSpeciality = MivaNia.Messages.ItemSpeciality;

namespace MivaNia.Dungeon
{
    public class ItemsFoundDialogItem : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        public ItemsOrTorchFoundDialogBase itemsFoundDialog;
        public GameObject tutorial;

        [HideInInspector]
        public ItemDragSource source;

        // Contains the position of the torch (if source == TorchFound)
        [HideInInspector]
        public IntVec2 torchPos;

        // Contains the item id (if source == ItemsFound)
        [HideInInspector]
        public string id;

        // Contains the item config
        [HideInInspector]
        public IItemConfig itemCfg;

        GameObject icon;
        bool displayAmmo;
        Text ammoText;
        bool enableTutorialArrow;

        /// <summary>
        /// Hides the icon, count and arrow while the drag lasts, so only the dialog's dragged copy
        /// is visible. For a wall torch the id passed on is null.
        /// </summary>
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            icon.SetActive(false);
            if (ammoText != null) ammoText.gameObject.SetActive(false);
            if (tutorial != null) tutorial.SetActive(false);

            itemsFoundDialog.OnBeginItemDrag(eventData, id);

            MasterAudio.PlaySound("UITap");
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            itemsFoundDialog.OnItemDrag(eventData, id);
        }

        /// <summary>
        /// Restores the label and arrow from the stored flags, so each comes back only if it was
        /// showing before the drag, then closes the dock's item info panel.
        /// </summary>
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            icon.SetActive(true);
            if (ammoText != null) ammoText.gameObject.SetActive(displayAmmo);
            if (tutorial != null) tutorial.SetActive(enableTutorialArrow);

            itemsFoundDialog.OnEndItemDrag(eventData, id);
            Dock.Instance.itemInfo.Close();
        }

        /// <summary>
        /// Both flags start false, so if OnEnable runs before a setter, only the icon is shown.
        /// </summary>
        void Awake()
        {
            icon = transform.FindChild("Item").gameObject;
            Transform ammoTransform = transform.FindChild("Ammo");
            ammoText = ammoTransform != null ? ammoTransform.GetComponent<UnityEngine.UI.Text>() : null;
            displayAmmo = false;
            enableTutorialArrow = false;
        }

        void OnEnable()
        {
            icon.SetActive(true);
            if (ammoText != null) ammoText.gameObject.SetActive(displayAmmo);
            if (tutorial != null) tutorial.SetActive(enableTutorialArrow);
        }

        public void SetItemOnFloor(string collectibleId, IItemConfig itemCfg, int ammo, int ticks, bool enableTutorialArrow)
        {
            source = ItemDragSource.ItemsFound;
            id = collectibleId;
            this.itemCfg = itemCfg;
            transform.FindChild("Item").GetComponent<ItemIcon>().itemId = itemCfg.id;
            if (ammoText != null)
            {
                // Ranged weapons show their ammo and torches show their remaining ticks. For
                // example, a weapon with range 3 and ammo 12 shows "12", while a melee weapon with
                // range 0 that is not a torch hides the label.
                if (itemCfg.itemclass == ItemClass.weapon && itemCfg.range > 0)
                {
                    displayAmmo = true;
                    ammoText.text = ammo.ToString();
                }
                else if (itemCfg.speciality == ItemSpeciality.torch)
                {
                    displayAmmo = true;
                    ammoText.text = ticks.ToString();
                }
                else
                {
                    displayAmmo = false;
                }
                ammoText.gameObject.SetActive(displayAmmo);
            }
            this.enableTutorialArrow = enableTutorialArrow;
            if (tutorial != null) tutorial.SetActive(enableTutorialArrow);
        }

        public void SetTorchOnWall(IntVec2 torchPos, IItemConfig itemCfg, bool enableTutorialArrow)
        {
            source = ItemDragSource.TorchFound;
            // A wall torch has no collectible id, so the drag callbacks receive null and the
            // dialog must tell the two cases apart by source and torchPos.
            id = null;
            this.torchPos = torchPos;
            this.itemCfg = itemCfg;
            transform.FindChild("Item").GetComponent<ItemIcon>().itemId = itemCfg.id;
            // A torch still on the wall never shows a count, whatever its ticks.
            if (ammoText != null) ammoText.gameObject.SetActive(false);
            this.enableTutorialArrow = enableTutorialArrow;
            if (tutorial != null) tutorial.SetActive(enableTutorialArrow);
        }
    }
}
