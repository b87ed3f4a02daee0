/*
 * Puts a torch carried in a bag slot back into an empty torch holder on the map. Perform fails
 * unless tgtPos holds an empty-torch tile and the slot holds an item whose speciality is torch.
 * Otherwise it deletes the item, so its remaining ticks are lost, converts the tile back to a
 * torch and reports the return.
 */
using System.Collections.Generic;
using TorvaRio;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
	public class ReturnTorchAction : ActionBase
	{
        private int slotIndex;
        private IntVec2 tgtPos;
        private ItemBagType itemBag;

        public ReturnTorchAction(ItemBagType itemBag, int slotIndex, IntVec2 tgtPos)
        {
            this.itemBag = itemBag;
            this.slotIndex = slotIndex;
            this.tgtPos = tgtPos;
        }

        override public int EnergyCost
        {
            get
            {
                return Stage.GameConfig.Ivariables.energy_cost_return_torch;
            }
        }

		public	 override ActionResult Perform(List<EventBase> events)
		{
            byte tileValue = Stage.Map.Get(tgtPos);
            if (!Tile.IsEmptyTorch(tileValue))
                return Fail();

            EquippedItemBag bag = Actor.ItemBags[itemBag];
            if (bag.IsSlotEmpty(slotIndex) || bag.Get(slotIndex).Config.speciality != MivaNia.Messages.ItemSpeciality.torch)
                return Fail();
            
            bag.Delete(slotIndex);
            Stage.Map.Set(tgtPos, Tile.EmptyTorchTileToTorch(Stage.Map.Get(tgtPos)));
            events.Add(new StageActorReturnedTorchEvent() { actor = Actor, torchPos = tgtPos });
            return Success();
        }

	}
}
