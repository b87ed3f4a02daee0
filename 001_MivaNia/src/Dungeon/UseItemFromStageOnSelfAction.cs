/*
 * Applies an item lying on the stage directly to the actor who uses it, reusing the static spell
 * and item helpers of UseItemOnActorAction with the actor as both user and target. Magic items
 * stay on the stage after a cast, while any other item is removed once it has had an effect.
 * Afterwards the equippable items under the actor's footprint are gathered and reported, so they
 * can be offered for pickup.
 */
using System.Linq;
using System.Collections.Generic;
using TorvaRio;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
	public class UseItemFromStageOnSelfAction : ActionBase
	{
        private Item item;

        public UseItemFromStageOnSelfAction(Item item)
        {
            this.item = item;
        }

        override public int EnergyCost
        {
            get
            {
                if (item.Config.itemclass == MivaNia.Messages.ItemClass.magic)
                    return Stage.GameConfig.Ivariables.energy_cost_use_spell;
                return Stage.GameConfig.Ivariables.energy_cost_use_item;
            }
        }

		public	 override ActionResult Perform(List<EventBase> events)
        {
            if (item.Config.itemclass == MivaNia.Messages.ItemClass.magic)
            {
                if (Actor.SpellCooldown > 0)
                    return Fail();
                UseItemOnActorAction.ApplySpellToActor(Stage, Actor, Actor, item.Config, events);
            }
            else
            {
                bool changed = UseItemOnActorAction.ApplyItemToActor(Stage, Actor, Actor, item.Config, events);
                // A non-magic item that changed nothing fails and stays on the stage; events that
                // ApplyItemToActor already added, such as the health-full notice, remain in the
                // list.
                if (!changed)
                    return Fail();
            }
            bool wasRemovedFromStage = !(item.Config.itemclass == MivaNia.Messages.ItemClass.magic);
            if (wasRemovedFromStage)
                Stage.RemoveItem(item.Id);

            Item[] pickableItems = Stage.GetItemsAtShape(Actor.Position, Actor.Shape, it => GameConfigHelper.IsItemEquippable(it.Config)).ToArray();

            events.Add(new StageActorUsedItemFromStageEvent() {
                actor = Actor,
                item = item,
                pickableItems = pickableItems,
                wasRemovedFromStage = wasRemovedFromStage
            });
            // The found-items event is only added when at least one equippable item lies under the
            // actor's shape.
            if (pickableItems.Length > 0) {
                events.Add(new StageActorFoundItemsEvent() {
                    actor = Actor,
                    pickableItems = pickableItems,
                    didPickUpAmmo = false
                });
            }
            // Self-harm such as poison or damage can kill the user. The death is recorded as
            // caused by the user. A spell already runs death handling inside ApplySpellToActor.
            if (Actor.HP <= 0 && item.Config.itemclass != MivaNia.Messages.ItemClass.magic)
                OnActorDeath(Stage, Actor, Actor, events, null, ActorDeathType.AppliedItem);

            return Success();
        }

	}
}
