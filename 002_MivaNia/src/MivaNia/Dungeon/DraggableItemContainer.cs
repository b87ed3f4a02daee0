/*
 * Wraps one draggable item that comes from one of three sources: a loose Item, an EquippedItem in
 * a numbered slot, or an item config placed at a torch grid position. Each constructor fills only
 * its own source's fields and nulls or zeroes the rest, and ItemId tells the sources apart by
 * which field is set.
 */
using MivaNia.Messages;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
    public struct DraggableItemContainer
    {
        public readonly IItemConfig itemCfg;
        public readonly Item item;
        public readonly EquippedItem equippedItem;
        /// <summary>
        /// Is 0 for the Item and torch sources as well, so a value of 0 alone does not show that an
        /// equipped item sits in slot 0.
        /// </summary>
        public readonly int equippedItemSlot;
        public readonly IntVec2? torchPos;

        public DraggableItemContainer(Item item)
        {
            this.itemCfg = item.Config;
            this.item = item;
            this.equippedItem = null;
            this.equippedItemSlot = 0;
            this.torchPos = null;
        }

        public DraggableItemContainer(EquippedItem equippedItem, int slotIndex)
        {
            this.itemCfg = equippedItem.Config;
            this.equippedItem = equippedItem;
            this.equippedItemSlot = slotIndex;
            this.item = null;
            this.torchPos = null;
        }

        public DraggableItemContainer(IItemConfig itemCfg, IntVec2 torchPos)
        {
            this.itemCfg = itemCfg;
            this.item = null;
            this.equippedItem = null;
            this.equippedItemSlot = 0;
            this.torchPos = torchPos;
        }

        /// <summary>
        /// Checks the sources in a fixed order: item, then equippedItem, then torchPos. The torch
        /// source has no object to read an id from, so it returns a fixed id. A default-constructed
        /// container has no source set and yields null.
        /// </summary>
        public string ItemId
        {
            get
            {
                if (item != null)
                {
                    return item.ItemId;
                }
                else if (equippedItem != null)
                {
                    return equippedItem.Id;
                }
                else if (torchPos != null)
                {
                    return "torch1";
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
