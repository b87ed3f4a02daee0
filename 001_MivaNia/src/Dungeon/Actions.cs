/*
 * Defines the actions an actor can take on a dungeon turn; each Perform appends events to the
 * shared list and returns Success, Fail or an Alternative action to run instead. MoveAction
 * inspects the target square and hands off to door, attack, push or hit-prop actions when
 * something is in the way. Both MoveAction and PushItemsAction finish through DoMove, which
 * applies the position change and its side effects: heading, ammo, traps, pickups and lighting.
 * AttackAction computes attacker stats once, then rolls hit, block and damage separately for each
 * target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MivaNia.Messages;
using TorvaRio.Debug;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
	public class MoveAction : ActionBase
	{
		Direction dir;
		/// <summary>
		/// Passed through unchanged to PushItemsAction and DoMove, where it ends up on
		/// StageActorMovedEvent.
		/// </summary>
		bool isRepeatedMovement;


		public MoveAction(Direction dir, bool isRepeatedMovement = false)
		{
			this.dir = dir;
			this.isRepeatedMovement = isRepeatedMovement;
		}

		public override int EnergyCost { get { return Stage.GameConfig.Ivariables.energy_cost_movement; } }


		/// <summary>
		/// Checks the whole footprint at `to` in this order: the shape's rectangle within map
		/// bounds, other actors (the mover itself excluded), prop items, then tile walkability.
		/// Doors and props only make it answer false; unlike Perform, it offers no alternative
		/// action.
		/// </summary>
		public static bool CanMoveTo(Stage stage, Actor actor, IntVec2 to)
		{
			if (!stage.Map.Bounds.Contains(IntRect.MinSize(to, actor.Shape.Size)))
			{
				return false;
			}
			// The body returns on the first element, so this is an any-match test that stops at
			// the first hit.
			foreach (var _ in stage.GetActorsAtShape(to, actor.Shape, actor))
			{
				return false;
			}
			foreach (var _ in stage.GetItemsAtShape(to, actor.Shape, (item) => GameConfigHelper.IsProp(item.Config)))
			{
				return false;
			}
			foreach (IntVec2 n in actor.Shape.Enumerate())
			{
				if (!Tile.IsWalkable(stage.Map.Get(to + n)))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Determines whether we can push the specified items.
		/// </summary>
		/// <returns><c>true</c> if this instance can push the specified items; otherwise, <c>false</c>.</returns>
		/// <param name="actor">Pushing actor.</param>
		/// <param name="items">Items.</param>
		public static bool CanPush(Stage stage, Actor actor, List<Item> items, Direction dir)
		{
			IntVec2 v = dir.ToIntVec2();
			int actorStrength = actor.CalcTotalStrength();
			foreach (Item item in items)
			{
				// Each item's destination, one step along dir, must be a walkable tile with no
				// actor on it.
				if (!Tile.IsWalkable(stage.Map.Get(item.Position + v)))
				{
					return false;
				}
				if (stage.GetActorAt(item.Position + v) != null)
				{
					return false;
				}
				foreach (Item itemToPush in items)
				{
					int itemWeight = actor.IsHero ? item.Weight : item.WeightForMonster;
					if (GameConfigHelper.IsProp(item.Config) && itemWeight > actorStrength)
					{
						return false;
					}
				}
				// A prop already at the destination blocks the push unless it is itself in the
				// pushed set, which lets a row of adjacent props move together.
				IEnumerable<Item> itemsAtTheEndOfPush = stage.GetItemsAt(item.Position + v);
				foreach (Item itemAtTheEndOfPush in itemsAtTheEndOfPush)
				{
					if (GameConfigHelper.IsProp(itemAtTheEndOfPush.Config) && !items.Contains(itemAtTheEndOfPush))
					{
						return false;
					}
				}
			}
			return true;
		}


		/// <summary>
		/// When the step is blocked, this returns an Alternative rather than acting. A closed door
		/// gives OpenDoorAction and a locked door gives UnlockDoorAction; both are tested on the
		/// anchor tile newPos only. Actors in the footprint give AttackAction against all of them.
		/// Props give PushItemsAction when CanPush allows it, otherwise HitPropAction.
		/// </summary>
		public override ActionResult Perform(List<EventBase> events)
		{
			IntVec2 newPos = Actor.Position + dir.ToIntVec2();
			if (!Stage.Map.Bounds.Contains(IntRect.MinSize(newPos, Actor.Shape.Size)))
			{
				return Fail();
			}
			else if (Stage.Map.Get(newPos) == Tile.DOOR_CLOSED)
			{
				return Alternative(new OpenDoorAction(newPos));
			}
			else if (Stage.Map.Get(newPos) == Tile.DOOR_LOCKED)
			{
				return Alternative(new UnlockDoorAction(newPos));
			}
			// The footprint walkability test runs only when the actor's current tile is walkable;
			// otherwise the step goes straight on to the actor and prop checks.
			if (Tile.IsWalkable(Stage.Map.Get(Actor.Position)))
			{
				foreach (IntVec2 n in Actor.Shape.Enumerate())
				{
					if (!Tile.IsWalkable(Stage.Map.Get(newPos + n)))
					{
						return Fail();
					}
				}
			}
			List<Actor> actors = new List<Actor>();
			actors.AddRange(Stage.GetActorsAtShape(newPos, Actor.Shape, Actor));
			if (actors.Count > 0)
			{
				return Alternative(new AttackAction(dir, actors));
			}
			List<Item> items = Stage.GetItemsAtShape(newPos, Actor.Shape, (item) => GameConfigHelper.IsProp(item.Config)).ToList();
			if (items.Count > 0)
			{
				if (PushItemsAction.CanPush(Stage, Actor, dir, items))
				{
					return Alternative(new PushItemsAction(dir, isRepeatedMovement, items));
				}
				else
				{
					return Alternative(new HitPropAction(dir, items));
				}
			}
			DoMove(Stage, Actor, newPos, isRepeatedMovement, events);
			return Success();
		}

		/// <summary>
		/// Applies a move without checking it, so callers must validate first; CheatCompleteAction
		/// relies on this to place the actor at the map's end. Order: position and heading, the
		/// moved event, ammo pickup, hero-only traps and pickups, then a lighting refresh for torch
		/// carriers.
		/// </summary>
		public static void DoMove(Stage stage, Actor actor, IntVec2 newPos, bool isRepeatedMovement, List<EventBase> events)
		{
			IntVec2 prevPos = actor.Position;
			actor.Position = newPos;
			// Heading changes only on horizontal movement; a pure north or south step keeps the
			// previous E or W heading.
			if (newPos.x < prevPos.x)
			{
				actor.Heading = Direction.W;
			}
			else if (newPos.x > prevPos.x)
			{
				actor.Heading = Direction.E;
			}
			events.Add(new StageActorMovedEvent { actor = actor, prevPos = prevPos, isRepeatedMovement = isRepeatedMovement });
			// Kept so the found-items event below can report that ammo was also taken on this
			// tile.
			bool didPickUpAmmo = false;
			var rangedWeapon = actor.GetRangedWeapon();
			if (rangedWeapon != null)
			{
				int pickedUpAmmoQty = stage.PickUpSuitableAmmo(actor);
				if (pickedUpAmmoQty > 0)
				{
					didPickUpAmmo = true;
					events.Add(new StageActorPickedUpAmmoEvent { actor = actor, weaponId = rangedWeapon.Id, amount = pickedUpAmmoQty, ammoType = rangedWeapon.Config.ammo_type });
				}
			}
			if (actor.IsHero)
			{
				// Hovering heroes skip traps. Traps that have already gone off are filtered out,
				// and each trap is marked before the roll, so it fires only once whether it was
				// avoided or not.
				if (actor.Skill != HeroSkill.hovering)
				{
					Item[] traps = stage.GetItemsAtShape(actor.Position, actor.Shape, (item) => GameConfigHelper.IsTrap(item.Config) && !item.HasGoneOff).ToArray();
					foreach (Item trap in traps)
					{
						trap.HasGoneOff = true;
						int agi = actor.CalcTotalAgility();
						// Example: agility 10 with a per-point probability of 0.03 gives 0.3, a
						// 30% chance of taking no damage. Once the product reaches 1, the trap is
						// always avoided.
						bool avoided = stage.Rnd.NextDouble() < (agi * stage.GameConfig.Ivariables.trap_avoindance_probability_per_agility_point);
						if (avoided)
						{
							events.Add(new TrapWentOffEvent { actor = actor, trap = trap, didAvoid = true, damage = 0 });
						}
						else
						{
							// The trap's configured damage with random noise, floored at 1, so a
							// trap that isn't avoided never deals zero.
							int dmg = Math.Max(1, stage.Rnd.NormalIntWithMaxDevPct(trap.Config.damage, stage.GameConfig.Ivariables.random_default_variance_pct));
							ConsumeHP(actor, dmg, events);
							events.Add(new TrapWentOffEvent { actor = actor, trap = trap, didAvoid = false, damage = dmg });
							if (actor.HP <= 0)
							{
								OnActorDeath(stage, actor, null, events, "trap", ActorDeathType.Trap);
							}
						}
					}
				}
				// Equippable items are only reported here and stay on the stage. Gold, chests and
				// food below are removed and applied at once.
				Item[] wearableItems = stage.GetItemsAtShape(actor.Position, actor.Shape, (item) => GameConfigHelper.IsItemEquippable(item.Config)).ToArray();
				if (wearableItems.Length > 0)
				{
					events.Add(new StageActorFoundItemsEvent { actor = actor, pickableItems = wearableItems, didPickUpAmmo = didPickUpAmmo });
				}
				Item[] goldCoins = stage.GetItemsAtShape(actor.Position, actor.Shape, (item) => item.Config.itemclass == ItemClass.gold).ToArray();
				if (goldCoins.Length > 0)
				{
					foreach (Item goldItem in goldCoins)
					{
						stage.RemoveItem(goldItem.Id);
						actor.AddGold(goldItem.Gold, true);
						events.Add(new StageActorPickedUpItemEvent { actor = actor, item = goldItem, pickableItems = new Item[0] });
					}
				}
				Item[] chests = stage.GetItemsAtShape(actor.Position, actor.Shape, (item) => item.Config.itemclass == ItemClass.chest).ToArray();
				if (chests.Length > 0)
				{
					foreach (Item chestItem in chests)
					{
						stage.RemoveItem(chestItem.Id);
						actor.HasChest = true;
						events.Add(new StageActorPickedUpItemEvent { actor = actor, item = chestItem, pickableItems = new Item[0] });
					}
				}
				Item[] food = stage.GetItemsAtShape(actor.Position, actor.Shape, (item) => item.Config.itemclass == ItemClass.food).ToArray();
				if (food.Length > 0)
				{
					foreach (Item foodItem in food)
					{
						stage.RemoveItem(foodItem.Id);
						actor.AddEnergy(foodItem.Config.energy);
						events.Add(new StageActorPickedUpItemEvent { actor = actor, item = foodItem, pickableItems = new Item[0] });
					}
				}
			}
			// Recomputed after the position change when the actor carries a torch.
			if (actor.GetTorch() != null)
			{
				stage.Lighting.Refresh();
			}
		}
	}


	/// <summary>
	/// Moves a set of props one step along dir, then steps the actor onto the square they vacated.
	/// </summary>
	public class PushItemsAction : ActionBase
	{
		Direction dir;
		bool isRepeatedMovement;
		List<Item> pushables;

		public PushItemsAction(Direction dir, bool isRepeatedMovement, List<Item> pushables)
		{
			this.dir = dir;
			this.isRepeatedMovement = isRepeatedMovement;
			this.pushables = pushables;
		}

		public override int EnergyCost { get { return Stage.GameConfig.Ivariables.energy_cost_push_item; } }

		/// <summary>
		/// Repeats the destination checks made in MoveAction and calls CanPush again; any failure
		/// returns Fail before anything has moved.
		/// </summary>
		public override ActionResult Perform(List<EventBase> events)
		{
			IntVec2 newPos = Actor.Position + dir.ToIntVec2();
			if (!Stage.Map.Bounds.Contains(IntRect.MinSize(newPos, Actor.Shape.Size)))
			{
				return Fail();
			}
			foreach (var _ in Stage.GetActorsAtShape(newPos, Actor.Shape, Actor))
			{
				return Fail();
			}
			foreach (IntVec2 n in Actor.Shape.Enumerate())
			{
				if (!Tile.IsWalkable(Stage.Map.Get(newPos + n)))
				{
					return Fail();
				}
			}
			if (!CanPush(Stage, Actor, dir, pushables))
			{
				return Fail();
			}
			// Items move before DoMove runs, so DoMove's trap and pickup queries see the props
			// already at their new positions.
			foreach (var item in pushables)
			{
				var prevPos = item.Position;
				item.SetPosition(item.Position + dir.ToIntVec2());
				events.Add(new StageActorPushedItemEvent { actor = Actor, item = item, prevPos = prevPos });
			}
			MoveAction.DoMove(Stage, Actor, newPos, isRepeatedMovement, events);
			return Success();
		}

		/// <summary>
		/// Same rules as MoveAction.CanPush, with the parameters in a different order: walkable,
		/// actor-free destinations, a weight-against-strength test, and no foreign prop at the
		/// destination.
		/// </summary>
		public static bool CanPush(Stage stage, Actor actor, Direction dir, List<Item> items)
		{
			IntVec2 v = dir.ToIntVec2();
			int actorStrength = actor.CalcTotalStrength();
			foreach (Item item in items)
			{
				if (!Tile.IsWalkable(stage.Map.Get(item.Position + v)))
				{
					return false;
				}
				if (stage.GetActorAt(item.Position + v) != null)
				{
					return false;
				}
				foreach (Item itemToPush in items)
				{
					int itemWeight = actor.IsHero ? item.Weight : item.WeightForMonster;
					if (GameConfigHelper.IsProp(item.Config) && itemWeight > actorStrength)
					{
						return false;
					}
				}
				IEnumerable<Item> itemsAtTheEndOfPush = stage.GetItemsAt(item.Position + v);
				foreach (Item itemAtTheEndOfPush in itemsAtTheEndOfPush)
				{
					if (GameConfigHelper.IsProp(itemAtTheEndOfPush.Config) && !items.Contains(itemAtTheEndOfPush))
					{
						return false;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// A CampingStartedAt of zero means no camp is active, and the action fails. Otherwise it
	/// returns SuccessNoYield and adds no events.
	/// </summary>
	public class StopCampingAction : ActionBase
	{

		public override ActionResult Perform(List<EventBase> events)
		{
			if (Actor.CampingStartedAt == 0)
			{
				return Fail();
			}
			return SuccessNoYield();
		}
	}

	/// <summary>
	/// Puts the actor on the map's end position through DoMove, bypassing every movement check,
	/// while still running DoMove's traps, pickups and events.
	/// </summary>
	public class CheatCompleteAction : ActionBase
	{

		public override ActionResult Perform(List<EventBase> events)
		{
			MoveAction.DoMove(Stage, Actor, Stage.Map.EndPos, false, events);
			return Success();
		}
	}

	/// <summary>
	/// Drains exactly the actor's current HP, then runs death handling with no killer.
	/// </summary>
	public class CheatDieAction : ActionBase
	{

		public override ActionResult Perform(List<EventBase> events)
		{
			ConsumeHP(Actor, Actor.HP, events);
			OnActorDeath(Stage, Actor, null, events, "suicide", ActorDeathType.Suicide);
			return Success();
		}
	}

	public class SkipTurnAction : ActionBase
	{

		public override int EnergyCost { get { return Stage.GameConfig.Ivariables.energy_cost_skip_turn; } }

		public override ActionResult Perform(List<EventBase> events)
		{
			events.Add(new StageActorSkippedTurnEvent { actor = Actor });
			return Success();
		}
	}

	public class AttackAction : ActionBase
	{
		static ILogger _log;
		Direction dir;
		List<Actor> targets;


		public AttackAction(Direction dir, Actor target)
		{
			this.dir = dir;
			targets = new List<Actor>{ target };
		}

		public AttackAction(Direction dir, List<Actor> targets)
		{
			this.dir = dir;
			this.targets = targets;
		}

		/// <summary>
		/// Creates the logger named after the declaring type on first use and caches it in _log.
		/// </summary>
		static ILogger log
		{
			get
			{
				var result = _log;
				if (result == null)
				{
					result = Dbg.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
					_log = result;
				}
				return result;
			}
		}

		public override int EnergyCost { get { return Stage.GameConfig.Ivariables.energy_cost_attack; } }

		public override ActionResult Perform(List<EventBase> events)
		{
			Abilities attackerAbilities = new Abilities(Stage.GameConfig, Actor);
			int accuracy = attackerAbilities.CalcAccuracy();
			int hurt = attackerAbilities.CalcMeleeHurt();
			// Revival rage scales hurt (multiply, add, then round). It also makes the attack
			// always hit and skip the block roll, although a defender with revival rage still
			// blocks it.
			bool revivalRage = Actor.AnyBuff((buff) => buff.RevivalRage);
			if (revivalRage)
			{
				hurt = (int) Math.Round(hurt * Stage.GameConfig.Ivariables.revival_rage_damage_multiplier + Stage.GameConfig.Ivariables.revival_rage_damage_addition);
			}

			// Poison duration is the longest one among occupied non-ranged weapon slots with
			// poison speciality; 0 means the hit applies no poison.
			int poisonDuration = 0;
			for (int i = 0; i < Actor.Weapons.Size; i++)
			{
				if (!Actor.Weapons.IsSlotEmpty(i))
				{
					var config = Actor.Weapons.Get(i).Config;
					if (!GameConfigHelper.IsRangedWeapon(config))
					{
						if (config.speciality == ItemSpeciality.poison)
						{
							if (config.duration > poisonDuration)
							{
								poisonDuration = config.duration;
							}
						}
					}
				}
			}
			if (Actor.Skill == HeroSkill.melee)
			{
				accuracy += Stage.GameConfig.Ivariables.skill_melee_bonus_accuracy;
			}
			foreach (Actor defender in targets)
			{
				int tgtHP = defender.HP;
				Abilities defenderAbilities = new Abilities(Stage.GameConfig, defender);
				// A frozen defender gets zero evasion.
				int evasion = defender.IsFrozen() ? 0 : defenderAbilities.CalcEvasion();
				int armor = defenderAbilities.CalcArmor();
				// The configured chance is compared directly against NextDouble, a value in [0,
				// 1).
				bool criticalHit = Stage.Rnd.NextDouble() < Stage.GameConfig.Ivariables.critical_hit_chance_pct;

				// Logistic curve on accuracy minus evasion, scaled by evasion. Example: accuracy
				// 12 and evasion 10 give exp(-0.8) ≈ 0.449, so hitChance ≈ 0.69. With evasion 0
				// the divisor becomes 1, so any positive accuracy gives a chance near 1.
				double hitChance = 1D / (1D + Math.Exp(-4D * (accuracy - evasion) / Math.Max(1, evasion)));

				bool hit = revivalRage || criticalHit || (Stage.Rnd.NextDouble() <= hitChance);

				int dmg = 0;
				if (hit)
				{
					int finalArmor = armor;
					if (criticalHit)
					{
						// Integer division: armor 5 becomes 2 on a critical hit.
						finalArmor /= 2;
					}
					// Example: hurt 8 against armor 6 gives 1 - 1/(1 + e^-1) ≈ 0.27. A larger
					// armor surplus pushes the block chance toward 1.
					double blockChance = 1 - 1 / (1 + Math.Exp(-0.5 * (hurt - finalArmor)));
					bool defRevivalRage = defender.AnyBuff((buff) => buff.RevivalRage);
					bool blocks = defRevivalRage || (!revivalRage && Stage.Rnd.NextDouble() <= blockChance);
					if (!blocks)
					{
						float damageRandomPct = Actor.IsHero ? Stage.GameConfig.Ivariables.hero_attack_damage_random_pct : Stage.GameConfig.Ivariables.monster_attack_damage_random_pct;
						// Noisy hurt minus armor, with a floor of 1, so an unblocked hit always
						// deals damage.
						dmg = Math.Max(1, Stage.Rnd.NormalIntWithMaxDevPct(hurt, damageRandomPct) - finalArmor);
					}
				}
				if (dmg > 0)
				{
					ConsumeHP(defender, dmg, events);
					if (poisonDuration > 0)
					{
						AddBuff(defender, new Buff(poisonDuration, null, poison: true), events);
					}
				}
				if (dir == Direction.E || dir == Direction.W)
				{
					Actor.Heading = dir;
				}
				// A hit that deals 0 damage is reported as Blocked.
				AttackResult result = hit ? (dmg == 0 ? AttackResult.Blocked : (criticalHit ? AttackResult.CriticalHit : AttackResult.Hit)) : AttackResult.Miss;
				events.Add(new StageActorAttackedEvent { actor = Actor, target = defender, result = result, damage = dmg });

				if (!Actor.IsHero && defender.IsHero)
				{
					events.Add(new StageActorSpeechEvent{ actor = Actor, speechEvent = StageActorSpeechEvent.Event.MonsterAttackHero } );
				}
				else if (Actor.IsHero && !defender.IsHero && dmg > 0)
				{
					events.Add(new StageActorSpeechEvent{ actor = defender, speechEvent = StageActorSpeechEvent.Event.MonsterHurtByHero } );
				}
				if (defender.HP <= 0)
				{
					OnActorDeath(Stage, defender, Actor, events, null, ActorDeathType.MeleeAttack);
				}
			}
			if (targets.Count == 0)
			{
				// Reached only when the constructor was given an empty target list, because the
				// loop above then never runs.
				events.Add(new StageActorAttackedEmptySpaceEvent { actor = Actor, tgtPos = Actor.Position + dir.ToIntVec2() });
			}
			return Success();
		}
	}
}
