/*
 * Applies an item or spell from an actor's bag to a target actor, and holds the static effect
 * helpers that the stage-item and area actions also call. Perform reads the item from the bag slot
 * and routes magic items through ApplySpellToActor and other items through ApplyItemToActor. It
 * consumes only non-magic items, turns the user toward the target and runs death handling for item
 * kills. The helpers change the Stage and actors directly and append every outcome to the shared
 * event list, and teleports rely on MoveAction for placement.
 */
using System;
using System.Collections.Generic;
using TorvaRio;
using TorvaRio.Math;
using TorvaRio.Debug;

namespace MivaNia.Dungeon
{
	public class UseItemOnActorAction : ActionBase
	{
        private static ILogger _log;

        private int slotIndex;
        private ItemBagType itemBag;
        private EquippedItem equippedItem;
        private Actor tgtActor;

        public UseItemOnActorAction(ItemBagType itemBag, int slotIndex, EquippedItem equippedItem, Actor tgtActor)
        {
            this.itemBag = itemBag;
            this.slotIndex = slotIndex;
            this.equippedItem = equippedItem;
            this.tgtActor = tgtActor;
        }

		private static ILogger log
		{
			get
			{
				return _log != null ? _log : (_log = Dbg.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Name));
			}
		}

        override public int EnergyCost
        {
            get
            {
                if (equippedItem.Config.itemclass == MivaNia.Messages.ItemClass.magic)
                    return Stage.GameConfig.Ivariables.energy_cost_use_spell;
                return Stage.GameConfig.Ivariables.energy_cost_use_item;
            }
        }

		public	 override ActionResult Perform(List<EventBase> events)
		{
            // Perform works from the current content of the slot, while EnergyCost is decided from
            // the equippedItem given to the constructor.
            EquippedItem item = Actor.ItemBags[itemBag].Get(slotIndex);

            if (item.Config.itemclass == MivaNia.Messages.ItemClass.magic)
            {
                if (Actor.SpellCooldown > 0)
                    return Fail();
                ApplySpellToActor(Stage, Actor, tgtActor, item.Config, events);
            }
            else
            {
                bool changed = ApplyItemToActor(Stage, Actor, tgtActor, item.Config, events);
                // An item that had no effect fails before the slot is emptied, so the item is
                // kept.
                if (!changed)
                    return Fail();
            }
            if (item.Config.itemclass != MivaNia.Messages.ItemClass.magic)
                Actor.ItemBags[itemBag].Delete(slotIndex);
            // Facing only changes when the target is in a different column; an equal x keeps the
            // current heading.
            if (tgtActor.Position.x < Actor.Position.x)
                Actor.Heading = Direction.W;
            else if (tgtActor.Position.x > Actor.Position.x)
                Actor.Heading = Direction.E;

            events.Add(new StageActorUsedItemEvent() {
                actor = Actor,
                item = item,
                tgtActor = tgtActor
            });
            // A spell's fireball or blast already runs death handling inside ApplySpellToActor,
            // so it is left out here for spells.
            if (tgtActor.HP <= 0 && item.Config.itemclass != MivaNia.Messages.ItemClass.magic)
                OnActorDeath(Stage, tgtActor, Actor, events, null, ActorDeathType.AppliedItem);

            return Success();
		}

        /// <summary>
        /// Resolves one spell cast from actor on tgtActor. The caster's magic score adjusts range,
        /// cooldown, fail chance and buff duration. The target's score adjusts deflect chance and
        /// buff duration and is subtracted from fireball damage. The cooldown is set before any
        /// roll, so failed and deflected casts still start it. One StageActorCastSpellOnActorEvent
        /// is added at the end whatever the outcome, with damage left at 0 unless a fireball
        /// landed.
        /// </summary>
        public static void ApplySpellToActor(Stage stage, Actor actor, Actor tgtActor, MivaNia.Messages.IItemConfig itemCfg, List<EventBase> events)
        {
            int casterMagic = new Abilities(stage.GameConfig, actor).CalcMagic();
            int targetMagic = new Abilities(stage.GameConfig, tgtActor).CalcMagic();
            // Example: casterMagic 4 with a per-point addition of 0.6 gives 2.4, rounded to a
            // range bonus of 2; Math.Round sends halves to the even neighbour, so 2.5 also gives
            // 2.
            int rangeAddition = (int)Math.Round(casterMagic * stage.GameConfig.Ivariables.magic_range_addition_per_magic_point);
            int cooldown = itemCfg.cooldown + (int)Math.Round(casterMagic * stage.GameConfig.Ivariables.magic_cooldown_addition_per_magic_point);
            if (cooldown > 0)
                actor.SetSpellCooldown(cooldown);
            float failProbability = stage.GameConfig.Ivariables.magic_casting_fail_probability_base + casterMagic * stage.GameConfig.Ivariables.magic_casting_fail_probability_per_magic_point;
            float deflectProbability = stage.GameConfig.Ivariables.magic_deflect_probability_base + targetMagic * stage.GameConfig.Ivariables.magic_deflect_probability_per_magic_point;
            SpellCastResult spellResult = SpellCastResult.Success;
            // The fail roll comes first. The deflect roll is drawn only when the cast did not fail
            // and the target is another actor, so a self-cast is never deflected and uses one
            // random draw instead of two.
            if (stage.Rnd.NextDouble() < failProbability)
            {
                spellResult = SpellCastResult.Fail;
            }
            else if (actor.Id != tgtActor.Id && stage.Rnd.NextDouble() < deflectProbability)
            {
                spellResult = SpellCastResult.Deflected;
            }
            
            int fireballDamage = 0;
            // Only successful casts reach this block, so failed and deflected casts apply no buff,
            // damage, teleport or shuffle.
            if (spellResult == SpellCastResult.Success)
            {
                if (itemCfg.duration > 0)
                {
                    // Example: duration 10, casterMagic 3 and a caster bonus of 0.5 per point give
                    // 10 + round(1.5) = 12, plus the target bonus when the target is not the
                    // caster.
                    int buffDuration = itemCfg.duration + (int)Math.Round(casterMagic * stage.GameConfig.Ivariables.magic_duration_addition_per_caster_magic_point);
                    if (actor.Id != tgtActor.Id)
                    {
                        // The per-point target bonus is multiplied by targetMagic and the product
                        // is rounded.
                        buffDuration += (int)Math.Round(targetMagic * stage.GameConfig.Ivariables.magic_duration_addition_per_target_magic_point);
                    }
                    // The buff variants differ only in which constructor argument is set:
                    // repulsiveness passes the augmented effect range, invisibility and poison
                    // each set one flag, and all carry the spell id.
                    if (itemCfg.speciality == MivaNia.Messages.ItemSpeciality.repulsiveness)
                    {
                        ActionBase.AddBuff(tgtActor, new Buff(buffDuration, itemCfg.id, 0, 0, 0, false, false, false, false, false, itemCfg.effect_range + rangeAddition, false), events);
                    }
                    else if (itemCfg.speciality == MivaNia.Messages.ItemSpeciality.invisibility)
                    {
                        ActionBase.AddBuff(tgtActor, new Buff(buffDuration, itemCfg.id, 0, 0, 0, false, false, true, false, false, 0, false), events);
                    }
                    else if (itemCfg.speciality == MivaNia.Messages.ItemSpeciality.poison)
                    {
                        ActionBase.AddBuff(tgtActor, new Buff(buffDuration, itemCfg.id, 0, 0, 0, false, true, false, false, false, 0, false), events);
                    }
                    else
                    {
                        ActionBase.AddBuff(tgtActor, new Buff(buffDuration, itemCfg.id, 0, 0, 0, false, false, false, false, false, 0, false), events);
                    }
                }
                // A damaging repulsiveness spell also hits everyone in the augmented radius around
                // the target except the caster, without the visual explosion and with Spell as the
                // death type.
                if (itemCfg.speciality == MivaNia.Messages.ItemSpeciality.repulsiveness && itemCfg.damage > 0)
                {
                    UseItemOnAreaAction.ApplyBomb(stage, actor, tgtActor.Position, itemCfg.effect_range + rangeAddition, itemCfg.damage, false, ActorDeathType.Spell, events);
                }
                if (itemCfg.speciality == MivaNia.Messages.ItemSpeciality.teleport_random ||
                    itemCfg.speciality == MivaNia.Messages.ItemSpeciality.teleport_smart)
                {
                    // A non-positive effect range means the whole map. The bonus is added only to
                    // a positive range, so effect_range 0 with a bonus of 2 still teleports
                    // anywhere rather than within 2.
                    TeleportActorRandom(stage, tgtActor, itemCfg.effect_range <= 0 ? 0 : itemCfg.effect_range + rangeAddition, events);
                }
                if (itemCfg.speciality == MivaNia.Messages.ItemSpeciality.monster_shuffle)
                {
                    ApplyMonsterShuffle(stage, tgtActor, events);
                }
                if (itemCfg.speciality == MivaNia.Messages.ItemSpeciality.fireball)
                {
                    // Damage is the configured value plus the caster's magic minus the target's,
                    // never below 1; for example damage 5, caster 3 and target 10 give -2, raised
                    // to 1.
                    fireballDamage = Math.Max(1, itemCfg.damage + casterMagic - targetMagic);
                    if (fireballDamage > 0)
                    {
                        ActionBase.ConsumeHP(tgtActor, fireballDamage, events);
                        if (tgtActor.HP <= 0)
                            OnActorDeath(stage, tgtActor, actor, events, null, ActorDeathType.Spell);
                    }
                }
            }

            events.Add(new StageActorCastSpellOnActorEvent() { actor = actor, spellCfg = itemCfg, result = spellResult, target = tgtActor, damage = fireballDamage });
        }

        /// <summary>
        /// Applies a consumable item's effects and returns whether any of them took hold; callers
        /// fail the action on false and keep the item. Effects are checked independently, so a
        /// potion with both hp and energy used at full health still returns true through the energy
        /// part.
        /// </summary>
        public static bool ApplyItemToActor(Stage stage, Actor actor, Actor tgtActor, MivaNia.Messages.IItemConfig itemCfg, List<EventBase> events)
        {
            bool changed = false;
            if (itemCfg.hp > 0)
            {
                // Healing is skipped at full HP, which adds a health-full event and does not count
                // as a change.
                if (tgtActor.HP < tgtActor.MaxHP)
                {
                    tgtActor.AddHP(itemCfg.hp);
                    changed = true;
                }
                else
                {
                    events.Add(new StageActorFailedToUseItemOnActorBecauseHealthFullEvent() { actor = actor, tgtActor = tgtActor, itemCfg = itemCfg });
                }
            }
            if (itemCfg.energy > 0)
            {
                tgtActor.AddEnergy(itemCfg.energy);
                changed = true;
            }
            if (itemCfg.duration > 0)
            {
                // A timed stat buff needs both a positive duration and at least one positive
                // strength, agility or brains value; item buffs carry a null id, unlike spell
                // buffs.
                if (itemCfg.strength > 0 || itemCfg.agility > 0 || itemCfg.brains > 0)
                {
                    ActionBase.AddBuff(tgtActor, new Buff(itemCfg.duration, null, itemCfg.strength, itemCfg.agility, itemCfg.brains, false, false, false, false, false, 0, false), events);
                    changed = true;
                }
            }
            if (itemCfg.speciality == MivaNia.Messages.ItemSpeciality.teleport_random ||
                itemCfg.speciality == MivaNia.Messages.ItemSpeciality.teleport_smart)
            {
                // Uses the item's plain range with no magic bonus; a range of 0 or less teleports
                // anywhere on the map.
                TeleportActorRandom(stage, tgtActor, itemCfg.range, events);
                changed = true;
            }
            if (itemCfg.speciality == MivaNia.Messages.ItemSpeciality.confusion)
            {
                ActionBase.AddBuff(tgtActor, new Buff(itemCfg.duration, null, 0, 0, 0, true, false, false, false, false, 0, false), events);
                changed = true;
            }
            if (itemCfg.speciality == MivaNia.Messages.ItemSpeciality.poison)
            {
                ActionBase.AddBuff(tgtActor, new Buff(itemCfg.duration, null, 0, 0, 0, false, true, false, false, false, 0, false), events);
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Tries up to 20 random points and moves the actor to the first one that
        /// MoveAction.CanMoveTo accepts. Points come from the circle of the given range around the
        /// actor clipped to the map, or from anywhere on the map when range is 0 or less. Points
        /// drawn from the rectangle's corners fall outside the circle and use up a try. If every
        /// try fails the actor stays put, only a warning is logged and no event is added.
        /// </summary>
        public static void TeleportActorRandom(Stage stage, Actor tgtActor, int range, List<EventBase> events)
        {
            IntVec2 origin = tgtActor.Position;
            IntRect spawnRect = range <= 0 ? stage.Map.Bounds : CircleUtil.Bounds(range, origin).Intersection(stage.Map.Bounds);
            for (int tries = 0; tries < 20; tries++)
            {
                IntVec2 p = stage.Rnd.NextInRect(spawnRect);
                if (range <= 0 || CircleUtil.Contains(range, p - origin))
                {
                    if (MoveAction.CanMoveTo(stage, tgtActor, p))
                    {
                        log.Info("Teleporting actor " + tgtActor.Id + " from " + origin + " to " + p + ".");
                        MoveAction.DoMove(stage, tgtActor, p, false, events);
                        return;
                    }
                }
            }
            log.Warning("Could not find a teleport position for actor " + tgtActor.Id + "; range=" + range + ", rect=" + spawnRect);
        }

        /// <summary>
        /// Works like TeleportActorRandom but places the item itself: a candidate must be inside
        /// the circle, on the map and walkable, and a prop must not land on an actor or another
        /// prop. Rejected spots still count as tries. The position is set directly, and a
        /// StageItemMovedEvent carries the old position.
        /// </summary>
        public static void TeleportItemRandom(Stage stage, Item tgtItem, int range, List<EventBase> events)
        {
            IntVec2 origin = tgtItem.Position;
            IntRect spawnRect = range <= 0 ? stage.Map.Bounds : CircleUtil.Bounds(range, origin).Intersection(stage.Map.Bounds);
            for (int tries = 0; tries < 20; tries++)
            {
                IntVec2 p = stage.Rnd.NextInRect(spawnRect);

                if ((range <= 0 || CircleUtil.Contains(range, p - origin)) &&
                    stage.Map.Bounds.Contains(p) && Tile.IsWalkable(stage.Map.Get(p)))
                {
                    // Props shouldn't be moved into other props
                    if (GameConfigHelper.IsProp(tgtItem.Config))
                    {
                        if (stage.GetActorAt(p) != null)
                            continue;
                        if (stage.AnyItemAt(p, item => GameConfigHelper.IsProp(item.Config)))
                            continue;
                    }
                    log.Info("Teleporting item " + tgtItem.Id + " from " + origin + " to " + p + ".");

                    tgtItem.SetPosition(p);
                    events.Add(new StageItemMovedEvent() {
                        item = tgtItem,
                        prevPos = origin
                    });
                    return;
                }
            }
            log.Warning("Could not find a teleport position for item " + tgtItem.Id + "; range=" + range + ", rect=" + spawnRect);
        }

        /// <summary>
        /// Scatters every living actor except the spell's target, then every item on the stage,
        /// each to a random spot anywhere on the map; dead actors are left where they are.
        /// </summary>
        private static void ApplyMonsterShuffle(Stage stage, Actor tgtActor, List<EventBase> events)
        {
            foreach (var actor in stage.Actors)
            {
                if (actor == tgtActor)
                    continue;
                if (actor.HP <= 0)
                    continue;
                TeleportActorRandom(stage, actor, 0, events);
            }

            foreach(var item in stage.Items)
            {
                TeleportItemRandom(stage, item, 0, events);
            }
        }

	}
}
