/*
 * DropItemAction handles an actor putting an item from one bag slot onto a target tile. Perform
 * repeats the reachability checks that CanDropItem offers to callers, then may hand the request to
 * another action through Alternative: torch return, an area-use item, an item used on an actor, or
 * a magic item used on oneself. Otherwise it turns the slot into a stage Item at the target,
 * empties the slot, and appends events in order to the caller's list. If an actor stands on the
 * target tile, ammo may be gathered for it and CalcThrowAttack may roll a hit against it. That
 * roll can end in OnActorDeath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaNia.Messages;
using TorvaRio.Debug;
using TorvaRio.Extension;
using TorvaRio.Math;
using System.Reflection;


namespace MivaNia.Dungeon
{
    public class DropItemAction : ActionBase
    {
        private static ILogger _log;
        /// <summary>
        /// Creates the logger on first access, named after the declaring type, and caches it in
        /// _log so later reads reuse it.
        /// </summary>
        static ILogger log { get
            {
                if (_log != null) return _log;
                _log = Dbg.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);
                return _log;
            }
        }

        /// <summary>
        /// Bag slot and target tile are fixed by the constructor; Perform reads the slot's item
        /// from Actor.ItemBags only when it runs.
        /// </summary>
        private int slotIndex;
        private IntVec2 tgtPos;
        private ItemBagType itemBag;

        /// <summary>
        /// Static pre-check with the same tile and visibility rules as the start of Perform, so a
        /// caller can test a target before building the action. It returns true only if the tile is
        /// walkable or a torch can be returned there, and the actor can see tgtPos itself.
        /// </summary>
        public static bool CanDropItem(Stage stage, Actor actor, IItemConfig itemCfg, IntVec2 tgtPos)
        {
            // A torch can be returned only to an empty torch tile. The tile is mapped to its lit
            // form, that form to a direction, and the actor must see the cell one step from tgtPos
            // in that direction.
            bool mayReturnTorch = GameConfigHelper.IsBurningTorch(itemCfg) && Tile.IsEmptyTorch(stage.Map.Get(tgtPos)) &&
                                stage.CanSee(actor, tgtPos + Tile.TorchTileToDirection(Tile.EmptyTorchTileToTorch(stage.Map.Get(tgtPos))).ToIntVec2());
            if (!Tile.IsWalkable(stage.Map.Get(tgtPos)) && !mayReturnTorch)
            {
                return false;
            }
            if (!stage.CanSee(actor, tgtPos))
            {
                return false;
            }

            return true;
        }

        public DropItemAction(ItemBagType itemBag, int slotIndex, IntVec2 tgtPos)
        {
            this.itemBag = itemBag;
            this.slotIndex = slotIndex;
            this.tgtPos = tgtPos;
        }

        /// <summary>
        /// Every outcome costs the energy configured for throwing an item, including a plain drop
        /// at the actor's feet.
        /// </summary>
        public override int EnergyCost { get { return Stage.GameConfig.Ivariables.energy_cost_throw_item; } }

        public override ActionResult Perform(List<EventBase> events)
        {
            EquippedItem equippedItem = Actor.ItemBags[itemBag].Get(slotIndex);

            // Same torch-return test as CanDropItem, but here the item qualifies by its torch
            // speciality.
            bool mayReturnTorch = equippedItem.Config.speciality == ItemSpeciality.torch && Tile.IsEmptyTorch(Stage.Map.Get(tgtPos)) &&
                                Stage.CanSee(Actor, tgtPos + Tile.TorchTileToDirection(Tile.EmptyTorchTileToTorch(Stage.Map.Get(tgtPos))).ToIntVec2());
            if (!Tile.IsWalkable(Stage.Map.Get(tgtPos)) && !mayReturnTorch)
            {
                return Fail();
            }
            if (!Stage.CanSee(Actor, tgtPos))
            {
                return Fail();
            }



            // Torch return is tested first, so a torch aimed at an empty holder is never dropped
            // as a plain item.
            if (mayReturnTorch)
            {
                return Alternative(new ReturnTorchAction(itemBag, slotIndex, tgtPos));
            }
            

            // Items used by throwing go to UseItemOnAreaAction, whatever stands on the tile.
            if (GameConfigHelper.IsUsedByThrowing(equippedItem.Config))
            {
                return Alternative(new UseItemOnAreaAction(itemBag, slotIndex, equippedItem, tgtPos));
            }

            Actor targetActor = Stage.GetActorAt(tgtPos);
            // An actor-targeted item aimed at an occupied tile is used on that actor, which may be
            // the thrower.
            if (targetActor != null && equippedItem.Config.target == ItemTarget.actor)
            {
                return Alternative(new UseItemOnActorAction(itemBag, slotIndex, equippedItem, targetActor));
            }

            // A magic item with no target, aimed at the actor's own position, is used on the actor
            // itself.
            if (equippedItem.Config.itemclass == ItemClass.magic && equippedItem.Config.target == ItemTarget.none && tgtPos == Actor.Position)
            {
                return Alternative(new UseItemOnActorAction(itemBag, slotIndex, equippedItem, Actor));
            }

            // Any other magic item fails here, so magic items are never left on the floor.
            if (equippedItem.Config.itemclass == ItemClass.magic)
            {
                return Fail();
            }

            int ammo = 0;
            // When the dropped ranged weapon is the actor's last one, all of Actor.RangedAmmo goes
            // with it and the actor's count becomes 0. With two or more ranged weapons the ammo
            // stays with the actor.
            if (GameConfigHelper.IsRangedWeapon(equippedItem.Config))
            {
                if (Actor.GetRangedWeaponCount() <= 1)
                {
                    ammo = Actor.RangedAmmo;
                    Actor.RangedAmmo = 0;
                }
            }
            // Builds the floor item from the config found by the equipped Id, with a fresh stage
            // item id, at tgtPos, carrying the ammo and the equipped Ticks.
            Item item = new Item(Stage.GameConfig.Ivariables, GameConfigHelper.FindItem(Stage.GameConfig, equippedItem.Id), Stage.GetNextItemId(), tgtPos, ammo, 0, null, equippedItem.Ticks);
            Stage.AddItem(item);



            // The slot is emptied only after the floor item exists. The reason is Attack whenever
            // an actor stood on the tile, even if no damage roll follows.
            Actor.ItemBags[itemBag].Delete(slotIndex);
            events.Add(new StageActorDroppedItemEvent
            {
                actor = Actor,
                itemBag = itemBag,
                slotIndex = slotIndex,
                item = item,
                reason = targetActor == null ? StageActorDroppedItemEvent.Reason.Drop : StageActorDroppedItemEvent.Reason.Attack,
            });

            bool shouldPickUpAmmo = false;
            // If the actor on the tile holds a ranged weapon, the stage gathers suitable ammo for
            // it. A pick-up event is sent only when the count is above 0, and shouldPickUpAmmo is
            // set only when the thrower targeted itself.
            if (targetActor != null)
            {
                var rangedWeapon = targetActor.GetRangedWeapon();
                if (rangedWeapon != null)
                {
                    int ammoCount = Stage.PickUpSuitableAmmo(targetActor);
                    if (ammoCount > 0)
                    {
                        if (Actor.Id == targetActor.Id)
                        {
                            shouldPickUpAmmo = true;
                        }
                        events.Add(new StageActorPickedUpAmmoEvent
                        {
                            actor = targetActor,
                            weaponId = rangedWeapon.Id,
                            amount = ammoCount,
                            ammoType = rangedWeapon.Config.ammo_type,
                        });
                    }
                }

                // Damage is rolled only against another actor. A weapon that is not a shield deals
                // its config damage times the multiplier, rounded; for example 6 × 0.5 gives 3. A
                // non-magic item with no target deals its config damage, but at least 1.
                if (Actor.Id != targetActor.Id)
                {
                    if (GameConfigHelper.IsWeaponOrShield(equippedItem.Config) && !GameConfigHelper.IsShield(equippedItem.Config))
                    {
                        int damage = (int)Math.Round(equippedItem.Config.damage * Stage.GameConfig.Ivariables.weapon_throw_damage_multiplier);
                        CalcThrowAttack(targetActor, damage, equippedItem, Stage, events);
                    }
                    else if (equippedItem.Config.itemclass != ItemClass.magic && equippedItem.Config.target == ItemTarget.none)
                    {
                        CalcThrowAttack(targetActor, Math.Max(1, equippedItem.Config.damage), equippedItem, Stage, events);
                    }
                }
            }

            // tgtPos minus Actor.Position is tested against the actor's shape, so only a drop onto
            // the actor's own cells reports the equippable items under it.
            if (Actor.Shape.Contains(tgtPos - Actor.Position))
            {
                Item[] pickableItems = Stage.GetItemsAtShape(Actor.Position, Actor.Shape, it => GameConfigHelper.IsItemEquippable(it.Config)).ToArray();
                if (pickableItems.Length > 0)
                {
                    events.Add(new StageActorFoundItemsEvent
                    {
                        actor = Actor,
                        pickableItems = pickableItems,
                        didPickUpAmmo = shouldPickUpAmmo
                    });
                }
            }

            // A burning torch moved to a new tile changes the lighting, so the stage lighting is
            // refreshed.
            if (GameConfigHelper.IsBurningTorch(equippedItem.Config))
                Stage.Lighting.Refresh();


            return Success();
        }

        /// <summary>
        /// Rolls one thrown-item attack. It computes accuracy against evasion for the hit, then
        /// hurt against armor for the block and damage, applies HP loss, turns the thrower, and
        /// emits the throw event, a speech event and, at 0 HP or less, the death handling.
        /// </summary>
        void CalcThrowAttack(Actor target, int itemDamage, EquippedItem equippedItem, Stage stage, List<EventBase> events)
        {
            int accuracy = new Abilities(Stage.GameConfig, this.Actor).CalcAccuracy();
            if (Actor.Skill == HeroSkill.ranged)
            {
                // The ranged skill adds a flat accuracy bonus here and a flat hurt bonus below.
                accuracy += Stage.GameConfig.Ivariables.skill_ranged_bonus_accuracy;
            }

            var targetAbilities = new Abilities(Stage.GameConfig, target);
            // A frozen target has 0 evasion, and Math.Max below then divides by 1.
            int evasion = target.IsFrozen() ? 0 : targetAbilities.CalcEvasion();
            int armor = targetAbilities.CalcArmor();
            int hurt = Actor.CalcTotalStrength() + itemDamage;
            if (Actor.Skill == HeroSkill.ranged)
            {
                hurt += Stage.GameConfig.Ivariables.skill_ranged_bonus_hurt;
            }

            // Revival rage on the thrower scales hurt, always hits, and skips the block roll.
            bool revivalRageAttack = Actor.AnyBuff((buff) => buff.RevivalRage);
            if (revivalRageAttack)
            {
                hurt = (int)Math.Round(hurt * Stage.GameConfig.Ivariables.revival_rage_damage_multiplier + Stage.GameConfig.Ivariables.revival_rage_damage_addition);
            }

            // The exponent is integer arithmetic, so the division truncates. With accuracy 15 and
            // evasion 10, -20/10 gives -2 and hitChance ≈ 0.88. With accuracy 13 and evasion 10,
            // -12/10 truncates to -1 and hitChance ≈ 0.73. Equal values give 0.5.
            var hitChance = 1 / (1 + Math.Exp(-4 * (accuracy - evasion) / Math.Max(1, evasion)));
            bool isHit = revivalRageAttack || stage.Rnd.NextDouble() <= hitChance;

            int actualHurt = 0;
            if (isHit)
            {
                var hurtDef = armor;
                // Block chance falls as hurt exceeds armor. With hurt 10 and armor 4, sigmoid(3) ≈
                // 0.953, so blockRatio ≈ 0.047. Equal values give 0.5.
                var blockRatio = 1 - 1 / (1 + Math.Exp(-0.5 * (hurt - hurtDef)));
                // A target with revival rage always blocks. Otherwise the roll applies only when
                // the thrower has no revival rage.
                bool isBlocked = target.AnyBuff((buff) => buff.RevivalRage) || !revivalRageAttack && Stage.Rnd.NextDouble() <= blockRatio;

                if (!isBlocked)
                {
                    float devPct = Actor.IsHero ? Stage.GameConfig.Ivariables.hero_attack_damage_random_pct : Stage.GameConfig.Ivariables.monster_attack_damage_random_pct;
                    // Hurt is varied by a bounded normal deviation and reduced by armor, but an
                    // unblocked hit deals at least 1.
                    actualHurt = Math.Max(1, Stage.Rnd.NormalIntWithMaxDevPct(hurt, devPct) - hurtDef);
                }
            }

            if (actualHurt > 0)
            {
                ConsumeHP(target, actualHurt, events);
            }

            // Heading changes only when the target's x differs from the thrower's; a target in the
            // same column leaves it as it was.
            if (target.Position.x < Actor.Position.x)
            {
                Actor.Heading = Direction.W;
            }
            else if (target.Position.x > Actor.Position.x)
            {
                Actor.Heading = Direction.E;
            }

            // Blocked means the attack hit but left 0 damage.
            AttackResult atkResult = !isHit ? AttackResult.Miss :
                        (actualHurt == 0 ? AttackResult.Blocked : AttackResult.Hit);

            events.Add(new StageActorThrewItemEvent
            {
                actor = Actor,
                target = target,
                result = atkResult,
                damage = actualHurt,
                item = equippedItem
            });

            // A monster's throw at the hero always adds a speech event. A hero's throw at a
            // monster adds one only when damage was dealt.
            if (!Actor.IsHero && target.IsHero)
            {
                events.Add(new StageActorSpeechEvent
                {
                    actor = Actor,
                    speechEvent = StageActorSpeechEvent.Event.MonsterAttackHero
                });
            }
            else if (Actor.IsHero && !target.IsHero && actualHurt > 0)
            {
                events.Add(new StageActorSpeechEvent
                {
                    actor = target,
                    speechEvent = StageActorSpeechEvent.Event.MonsterHurtByHero
                });
            }

            // Death is handled after the throw events, so they come before it in the list.
            if (target.HP <= 0)
            {
                OnActorDeath(Stage, target, Actor, events, null, ActorDeathType.ThrownItem);
            }
        }
    }
}
