/*
 * Declares the three drag callbacks, keyed by item id, that a found-items dialog implements;
 * ItemsFoundDialog forwards them to ItemDragController.
 */
using MivaNia.Messages;
using MivaNia.Util;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MivaNia.Dungeon
{
    public abstract class ItemsOrTorchFoundDialogBase : DialogBase
    {
        public abstract void OnBeginItemDrag(PointerEventData eventData, string id);
        public abstract void OnItemDrag(PointerEventData eventData, string id);
        public abstract void OnEndItemDrag(PointerEventData eventData, string id);
    }
}
