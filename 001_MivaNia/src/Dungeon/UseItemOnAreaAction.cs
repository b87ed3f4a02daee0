/*
 * Carries out throwing a bag item, or casting an area spell, at a map position. Perform checks the
 * target tile, line of sight, item kind and spell cooldown, and rolls spell failure. It then
 * consumes non-magic items and applies the bomb damage, smoke and freeze effects that the item's
 * config selects. ApplyBomb is static and also serves damaging repulsiveness spells cast on an
 * actor, while the smoke and freeze helpers read this action's own Stage and tgtPos.
 */
using System;
using System.Collections.Generic;
using TorvaRio;
using TorvaRio.Math;
using TorvaRio.Debug;

namespace MivaNia.Dungeon
{
    public class UseItemOnAreaAction : ActionBase
    {
        private int slotIndex;
        private IntVec2 tgtPos;
        private ItemBagType itemBag;
        private EquippedItem equippedItem;

        public UseItemOnAreaAction(ItemBagType itemBag, int slotIndex, EquippedItem equippedItem, IntVec2 tgtPos)
        {
            this.itemBag = itemBag;
            this.slotIndex = slotIndex;
            this.equippedItem = equippedItem;
            this.tgtPos = tgtPos;
        }

		private static ILogger _log;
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

        override public ActionResult Perform(List<EventBase> events)
        {
            if (!Tile.IsWalkable(Stage.Map.Get(tgtPos)))
                return Fail();

            if (!Stage.CanSee(Actor, tgtPos))
                return Fail();

            EquippedItem item = Actor.ItemBags[itemBag].Get(slotIndex);
            MivaNia.Messages.IItemConfig itemCfg = item.Config;

            if (!GameConfigHelper.IsUsedByThrowing(itemCfg))
                return Fail();

            if (itemCfg.itemclass == MivaNia.Messages.ItemClass.magic && Actor.SpellCooldown > 0)
                return Fail();

            // Non-magic items always count as succeeded, so their effects always apply.
            bool spellSucceeded = true;
            if (itemCfg.itemclass == MivaNia.Messages.ItemClass.magic)
            {
                // Area casts share the cooldown and fail rules of ApplySpellToActor but have no
                // deflection roll and no magic range bonus; every effect below uses cfg.range as
                // configured.
                int casterMagic = new Abilities(Stage.GameConfig, Actor).CalcMagic();
                int cooldown = itemCfg.cooldown + (int)Math.Round(casterMagic * Stage.GameConfig.Ivariables.magic_cooldown_addition_per_magic_point);
                // The cooldown starts before the fail roll, so a failed cast still costs it.
                if (cooldown > 0)
                    Actor.SetSpellCooldown(cooldown);
                float failProbability = Stage.GameConfig.Ivariables.magic_casting_fail_probability_base + casterMagic * Stage.GameConfig.Ivariables.magic_casting_fail_probability_per_magic_point;
                if (Stage.Rnd.NextDouble() < failProbability)
                {
                    spellSucceeded = false;
                }

                events.Add(new StageActorCastSpellOnAreaEvent() { actor = Actor, spellCfg = itemCfg, result = spellSucceeded ? SpellCastResult.Success : SpellCastResult.Fail, tgtPos = tgtPos });
            }

            // A thrown item is used up here before its effects run, and even when nothing is in
            // range.
            if (itemCfg.itemclass != MivaNia.Messages.ItemClass.magic)
                Actor.ItemBags[itemBag].Delete(slotIndex);

            if (spellSucceeded) {
                // Only area-targeted configs with positive damage explode; the same config can
                // also smoke or freeze in one throw.
                if (itemCfg.target == MivaNia.Messages.ItemTarget.area && itemCfg.damage > 0) {
                    ApplyBomb(Stage, Actor, tgtPos, itemCfg.range, itemCfg.damage, true, ActorDeathType.Bomb, events);
                }
                if (itemCfg.speciality == MivaNia.Messages.ItemSpeciality.smokebomb || itemCfg.speciality == MivaNia.Messages.ItemSpeciality.smokebomb_unholy) {
                    ApplySmokeBomb(itemCfg, events);
                }
                if (itemCfg.speciality == MivaNia.Messages.ItemSpeciality.freezebomb) {
                    ApplyFreezeBomb(itemCfg, events);
                }
            }

            return Success();
        }

        /// <summary>
        /// Damages every actor whose position lies inside the circle of range around tgtPos, except
        /// actor, with each hit randomised around damage by the configured variance percentage.
        /// Speech events are added per hit. One StageBombExplodedEvent then lists the hit actors
        /// and damages in matching order. Death handling runs only after that, so all damage lands
        /// and the explosion is reported before any death events.
        /// </summary>
        public static void ApplyBomb(Stage stage, Actor actor, IntVec2 tgtPos, int range, int damage, bool visualExplosion, ActorDeathType deathType, List<EventBase> events)
        {
            List<Actor> hitActors = new List<Actor>();
            List<int> damages = new List<int>();
            IntRect trect = CircleUtil.Bounds(range, tgtPos);
            foreach (var a in stage.GetActorsAtRect(trect, null))
            {
                if (a.Id == actor.Id) // don't hurt self
                    continue;
                if (!CircleUtil.Contains(range, a.Position - tgtPos))
                    continue;

                int dmg = stage.Rnd.NormalIntWithMaxDevPct(damage, stage.GameConfig.Ivariables.random_default_variance_pct);
                ActionBase.ConsumeHP(a, dmg, events);
                hitActors.Add(a);
                damages.Add(dmg);

                // A monster's blast makes the attacker speak once for each hero hit; a hero's
                // blast makes each monster that took more than 0 damage speak.
                if (!actor.IsHero && a.IsHero)
                {
                    events.Add(new StageActorSpeechEvent() { actor = actor, speechEvent = StageActorSpeechEvent.Event.MonsterAttackHero });
                }
                else if (actor.IsHero && !a.IsHero && dmg > 0)
                {
                    events.Add(new StageActorSpeechEvent() { actor = a, speechEvent = StageActorSpeechEvent.Event.MonsterHurtByHero });
                }
            }
            events.Add(new StageBombExplodedEvent()
            {
                position = tgtPos,
                range = range,
                targetActors = hitActors.ToArray(),
                targetDamage = damages.ToArray(),
                visualExplosion = visualExplosion
            });
            foreach (var act in hitActors)
            {
                if (act.HP <= 0)
                    OnActorDeath(stage, act, actor, events, null, deathType);
            }
        }

        /// <summary>
        /// Gathers the walkable tiles inside the circle around tgtPos and starts a smoke effect on
        /// them for cfg.duration. The flags are bits: 1 always, 2 for the unholy variant and 4 when
        /// the smoke does damage. For example, an unholy smoke bomb with damage 3 gives 1|2|4 = 7.
        /// </summary>
        private void ApplySmokeBomb(MivaNia.Messages.IItemConfig cfg, List<EventBase> events)
        {
            IntRect trect = CircleUtil.Bounds(cfg.range, tgtPos);
            List<IntVec2> tiles = new List<IntVec2>();
            foreach (var t in trect)
            {
                if (!CircleUtil.Contains(cfg.range, t - tgtPos))
                    continue;
                if (!Tile.IsWalkable(Stage.Map.Get(t)))
                    continue;
                tiles.Add(t);
            }
            int flags = 1;
            if (cfg.speciality == MivaNia.Messages.ItemSpeciality.smokebomb_unholy)
            {
                flags |= 2;
            }
            if (cfg.damage > 0)
            {
                flags |= 4;
            }
            Stage.CreateSmokeEffect(cfg.duration, tiles, flags, cfg.damage);
            events.Add(new StageSmokeBombEvent() { itemCfg = cfg, position = tgtPos, range = cfg.range, tiles = tiles.ToArray() });
        }

        /// <summary>
        /// Adds a freeze buff of cfg.duration to every actor in the circle except the user, and
        /// deals no damage. The buff carries the item id only for magic items, otherwise null.
        /// </summary>
        private void ApplyFreezeBomb(MivaNia.Messages.IItemConfig cfg, List<EventBase> events)
        {
            IntRect trect = CircleUtil.Bounds(cfg.range, tgtPos);
            foreach (var act in Stage.GetActorsAtRect(trect, Actor))
            {
                if (act.Id == Actor.Id)
                    continue;
                if (!CircleUtil.Contains(cfg.range, act.Position - tgtPos))
                    continue;
                Buff buff = new Buff(cfg.duration, cfg.itemclass == MivaNia.Messages.ItemClass.magic ? cfg.id : null, 0, 0, 0, false, false, false, false, true, 0, false);
                ActionBase.AddBuff(act, buff, events);
            }
        }

	}
}
