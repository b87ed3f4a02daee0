/*
 * Action that opens a closed door tile for the acting actor, at an energy cost taken from config.
 * Perform fails unless the tile is DOOR_CLOSED. A non-hero also fails when its total brains are
 * below the configured requirement, while heroes skip that check.
 */
using System.Collections.Generic;
using MivaNia.Engine;
using MivaNia.Messages;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
    using TorvaRio.Debug;

    public class OpenDoorAction : ActionBase
    {
        private IntVec2 doorPos;

        public OpenDoorAction(IntVec2 doorPos)
        {
            this.doorPos = doorPos;
        }

        public override int EnergyCost => this.Stage.GameConfig.Ivariables.energy_cost_open_door;

        public override ActionResult Perform(List<EventBase> events)
        {
            // Test if door is closed
            if (this.Stage.Map.Get(doorPos) != Tile.DOOR_CLOSED)
            {
                return Fail();
            }

            // Test if monster will intelligence check
            if (!this.Actor.IsHero && this.Actor.CalcTotalBrains() < this.Stage.GameConfig.Ivariables.door_monster_brains_requirement)
            {
                return Fail();
            }

            // Both the map tile and the Door object are updated, so the two stay in step.
            this.Stage.Map.Set(doorPos, Tile.DOOR_OPEN);
            this.Stage.GetDoorAt(doorPos).Open();
            events.Add(new StageActorOpenedDoorEvent
            {
                actor = this.Actor,
                doorPos = doorPos
            });
            return Success();
        }
    }
}
