/*
 * Action that unlocks a locked door with a key. It fails on any other tile, and without a key it
 * hands over to PickDoorAction for the same door. With a key it sets the closed tile, unlocks the
 * Door, removes one key from the item bag and reports the unlock with didHaveKey true.
 */
using System.Collections.Generic;
using MivaNia.Engine;
using MivaNia.Messages;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
    using TorvaRio.Debug;

    public class UnlockDoorAction : ActionBase
    {
        private IntVec2 doorPos;

        public UnlockDoorAction(IntVec2 doorPos)
        {
            this.doorPos = doorPos;
        }

        public override int EnergyCost => this.Stage.GameConfig.Ivariables.energy_cost_unlock_door;

        public override ActionResult Perform(List<EventBase> events)
        {
            // Test if door is locked
            if (this.Stage.Map.Get(doorPos) != Tile.DOOR_LOCKED)
            {
                return Fail();
            }

            // Test if actor has key
            bool hasKey = this.Actor.HasKey();
            
            if (!hasKey)
            {
                // Without a key, the result names a PickDoorAction on the same door as the
                // alternative.
                return Alternative(new PickDoorAction(doorPos));
            }

            this.Stage.Map.Set(doorPos, Tile.DOOR_CLOSED);
            this.Stage.GetDoorAt(doorPos).Unlock();

            // Remove a key from actor
            for (int ii = 0; ii < this.Actor.Items.Size; ++ii)
            {
                if (!this.Actor.Items.IsSlotEmpty(ii))
                {
                    EquippedItem item = this.Actor.Items.Get(ii);
                    if (GameConfigHelper.IsKey(item.Config))
                    {
                        this.Actor.Items.Delete(ii);
                        break;
                    }
                }
            }
            
            events.Add(new StageActorUnlockedDoorEvent
            {
                actor = this.Actor,
                doorPos = doorPos,
                didHaveKey = true,
            });
            return Success();
        }
    }
}
