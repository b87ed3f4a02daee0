/*
 * Shows a dialog for a torch found on a wall and lets the player drag it away. Open stores the
 * torch's config and wall position, fills the one item slot and shows the object. The drag
 * overrides then hand every pointer event to the drag controller, marked as a torch-found source,
 * so Open must run before any drag.
 */
using MivaNia.Messages;
using TorvaRio.Math;
using UnityEngine.EventSystems;

namespace MivaNia.Dungeon
{
    public class TorchFoundDialog : ItemsOrTorchFoundDialogBase
    {
        public ItemDragController dragController;
        public ItemsFoundDialogItem item;

        IItemConfig torchCfg;
        IntVec2 torchPos;

        public TorchFoundDialog() { }

        public void Open(IItemConfig torchCfg, IntVec2 torchPos)
        {
            this.torchCfg = torchCfg;
            this.torchPos = torchPos;
            // The slot gets the controller's pick-up tutorial to show.
            item.SetTorchOnWall(torchPos, torchCfg, dragController.DisplayPickUpTutorial);
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The id is ignored here, because the dialog holds only the torch stored by Open.
        /// </summary>
        public override void OnBeginItemDrag(PointerEventData eventData, string id)
        {
            dragController.BeginDrag(ItemDragSource.TorchFound, eventData, new DraggableItemContainer(torchCfg, torchPos));
        }

        public override void OnItemDrag(PointerEventData eventData, string id)
        {
            dragController.Drag(ItemDragSource.TorchFound, eventData, new DraggableItemContainer(torchCfg, torchPos));
        }

        public override void OnEndItemDrag(PointerEventData eventData, string id)
        {
            dragController.EndDrag(ItemDragSource.TorchFound, eventData, new DraggableItemContainer(torchCfg, torchPos));
        }
    }
}
