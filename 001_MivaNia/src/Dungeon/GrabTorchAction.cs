/*
 * Lets an actor take a burning torch off a map tile into a chosen bag slot, replacing whatever
 * that slot held. Perform checks the tile and the bag first. It then drops any current occupant of
 * the slot onto the stage at the actor's position and equips a fresh torch item. Last, it turns
 * the map tile into its empty-torch form, adding a drop event when something was replaced and a
 * grabbed-torch event at the end.
 */
using System.Collections.Generic;
using TorvaRio;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
	public class GrabTorchAction : ActionBase
	{
        private IntVec2 torchPos;
        private ItemBagType itemBag;
        private int slotIndex;

        public GrabTorchAction(IntVec2 torchPos, ItemBagType itemBag, int slotIndex)
        {
            this.torchPos = torchPos;
            this.itemBag = itemBag;
            this.slotIndex = slotIndex;
        }

        override public int EnergyCost
        {
            get
            {
                return Stage.GameConfig.Ivariables.energy_cost_grab_torch;
            }
        }

		public	 override ActionResult Perform(List<EventBase> events)
		{
            byte tileValue = Stage.Map.Get(torchPos);
            // The tile must hold a torch, and the actor must stand exactly at torchPos plus the
            // vector that Tile.TorchTileToIntVec2 derives from the tile value; any other position
            // fails.
            if (!Tile.IsTorch(tileValue) || torchPos + Tile.TorchTileToIntVec2(tileValue) != Actor.Position)
                return Fail();

            EquippedItemBag bag = Actor.ItemBags[itemBag];
            // Fails if any other slot of the same bag holds a two-handed weapon; the target slot
            // itself is skipped because its content is about to be dropped.
            for (int si = 0; si < bag.Size; si++)
            {
                if (si != slotIndex && !bag.IsSlotEmpty(si) && GameConfigHelper.IsTwoHandedWeapon(bag.Get(si).Config))
                    return Fail();
            }

            if (!bag.IsSlotEmpty(slotIndex))
            {
                EquippedItem prevEquippedItem = bag.Get(slotIndex);
                int gold = 0;

                int ammo = 0;
                if (GameConfigHelper.IsRangedWeapon(prevEquippedItem.Config))
                {
                    // Find out how much ammo to put back on the stage along with the item. But only
                    // if we don't have other weapons left in the inventory.
                    if (Actor.GetRangedWeaponCount() <= 1)
                    {
                        ammo = Actor.RangedAmmo;
                        Actor.RangedAmmo = 0;
                    }
                }
                
                // The dropped stage item keeps the equipped item's Ticks and takes any reclaimed
                // ammo; gold is always 0 here.
                Item droppedItem = new Item(Stage.GameConfig.Ivariables, GameConfigHelper.FindItem(Stage.GameConfig, prevEquippedItem.Id), Stage.GetNextItemId(), Actor.Position, ammo, gold, null, prevEquippedItem.Ticks);
                Stage.AddItem(droppedItem);
                // The slot is cleared before Actor.AddItem below, so the torch always goes into an
                // empty slot.
                bag.Delete(slotIndex);
                events.Add(new StageActorDroppedItemEvent() { actor = Actor, itemBag = itemBag, slotIndex = slotIndex, item = droppedItem, reason = StageActorDroppedItemEvent.Reason.Replace });
            }
            EquippedItem item = new EquippedItem(GameConfigHelper.FindItem(Stage.GameConfig, "torch1"));
            // Every grabbed torch starts with the full configured torch_ticks.
            item.Ticks = Stage.GameConfig.Ivariables.torch_ticks;
            Actor.AddItem(item, itemBag, slotIndex);

            Stage.Map.Set(torchPos, Tile.TorchTileToEmptyTorch(Stage.Map.Get(torchPos)));
            events.Add(new StageActorGrabbedTorchEvent() { actor = Actor, torchPos = torchPos });
            return Success();
        }

	}
}
