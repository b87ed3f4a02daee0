/*
 * Action that works a locked door's pick counter down and unlocks the door when the counter
 * reaches zero. The amount is scaled by brains, a carried lock pick and the lockpicking skill.
 * Each attempt on a locked tile reports its progress in an event and returns Success, whether or
 * not the lock opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaNia.Engine;
using MivaNia.Messages;
using TorvaRio.Debug;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
    public class PickDoorAction : ActionBase
    {
        private IntVec2 doorPos;

        public PickDoorAction(IntVec2 doorPos)
        {
            this.doorPos = doorPos;
        }

        public override int EnergyCost => this.Stage.GameConfig.Ivariables.energy_cost_pick_door;

        public override ActionResult Perform(List<EventBase> events)
        {
            // Test if door is locked
            if (this.Stage.Map.Get(doorPos) != Tile.DOOR_LOCKED)
            {
                return Fail();
            }

            // Calculate pick counter integer
            float[] factors = this.Stage.GameConfig.Ivariables.Idoor_pick_brains_factor.ToArray();
            // Brains select a factor at index brains minus one, clamped into the array, and the
            // factor is at least 1. With factors [1, 1.2, 1.5], brains 5 picks 1.5.
            float factorBrains = Math.Max(1,
                factors[Math.Max(0, Math.Min(factors.Length - 1, this.Actor.CalcTotalBrains() - 1))]);
            float factorLockpickItem = this.Actor.HasLockPick() ? Math.Max(1, this.Stage.GameConfig.Ivariables.door_pick_lockpick_item_factor) : 1f;
            float factorLockpickSkill = this.Actor.Skill == HeroSkill.lockpicking ? Math.Max(1, this.Stage.GameConfig.Ivariables.door_pick_lockpick_skill_factor) : 1f;
            // For example, base increment 10, brains factor 1.5 and lock pick item factor 2,
            // without the skill, give round(30) = 30.
            int increment = (int) Math.Round(this.Stage.GameConfig.Ivariables.door_pick_base_increment *
                                             factorBrains * factorLockpickItem * factorLockpickSkill);

            int pickTarget = this.Stage.GameConfig.Ivariables.door_pick_target_value;
            Door door = this.Stage.GetDoorAt(doorPos);
            // Progress is reported as the target minus the remaining count. With target 100 and
            // PickCount 100, a pick of 30 moves it from 0 to 30.
            int prevValue = pickTarget - door.PickCount;

            // Unlock decrement pick counter
            door.Pick(increment);
            int newValue = pickTarget - door.PickCount;
            events.Add(new StageActorPickedLockEvent
            {
                actor = this.Actor,
                doorPos = doorPos,
                prevValue = prevValue,
                newValue = newValue,
                goal = pickTarget
            });

            if (door.PickCount <= 0)
            {
                // An unlocked door shows the closed tile, the same as in UnlockDoorAction.
                this.Stage.Map.Set(doorPos, Tile.DOOR_CLOSED);
                door.Unlock();
                events.Add(new StageActorUnlockedDoorEvent
                {
                    actor = this.Actor,
                    doorPos = doorPos,
                    didHaveKey = false
                });
            }

            return Success();
        }
    }
}
