using System;
using System.Collections.Generic;
using MivaNia.Dungeon;
using MivaNia.Messages;
using TorvaRio.Debug;
using TorvaRio.UniMath;

namespace MivaNia.Dungeon
{
	// The ActionResult class represents the result that an action produced. Typically this would be
	// success or failure, or that the action requires further user input. There is also the notion
	// of an alternative being valid. If we try and move into a wall, for instance, we could return a
	// success if our alternative is to find a new route or fail.
	// The controller is responsible for reading the action result and deciding what to do with it.
	public class ActionResult
	{
		public ActionBase alternative = null;
		public bool done = false;
		public bool succeeded = false;
		public bool yieldTurn = false;
	}

	public abstract class ActionBase
	{
		private static ILogger _log;
		static private ILogger log {
			get {
				if (_log != null)
					return _log;
				_log = Dbg.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
				return _log;
			}
		}

		public Stage Stage { get; private set; }

		public Actor Actor { get; private set; }

		public virtual int EnergyCost { get { return 0; } }

		public abstract ActionResult Perform(List<EventBase> events);

		// Initialise the action with the stage and the bound actor
		public void Bind(Stage stage, Actor actor) {
			Stage = stage;
			Actor = actor;
		}

		// Helper methods
		protected ActionResult Alternative(ActionBase alternative) {
			alternative.Bind(Stage, Actor);
			ActionResult result = new ActionResult();
			result.alternative = alternative;
			result.done = true;
			result.succeeded = false;
			return result;
		}

		protected ActionResult Success() {
			ActionResult result = new ActionResult();
			result.done = true;
			result.succeeded = true;
			result.yieldTurn = true;
			return result;
		}

		/// <summary>
		/// Same as Success, but the actor keeps its turn.
		/// </summary>
		protected ActionResult SuccessNoYield() {
			ActionResult result = new ActionResult();
			result.done = true;
			result.succeeded = true;
			return result;
		}

		protected ActionResult Fail() {
			ActionResult result = new ActionResult();
			result.done = true;
			result.succeeded = false;
			return result;
		}

		protected ActionResult NotDone() {
			ActionResult result = new ActionResult();
			result.done = false;
			return result;
		}

		// Action sub-steps...
		public static void OnActorDeath(Stage stage, Actor actor, Actor killedBy, List<EventBase> events, string reason, ActorDeathType deathType)
		{
			IGameConfig gameConfig = stage.GameConfig;
			Rnd rnd = stage.Rnd;

			if (!actor.IsHero && !actor.RaceId.EndsWith("-ghost"))
			{
				stage.Hero.AddActorKilled(actor.RaceId);
			}

			if (actor.IsBoss)
			{
				stage.Map.EndPos = actor.Position;
			}

			StageActorDiedEvent ev;

			if (killedBy == null) {
				events.Add(ev = new StageActorDiedEvent{
					actor = actor,
					reason = reason,
					deathType = deathType
				});
			} else if (killedBy.IsHero && !actor.IsHero) {
				int bonusXP = 0;
				int bonusGold = 0;
				// don't give the rewards if this is a monster from a generator
				if (actor.GeneratedBy == null)
				{
					// The reward is base plus multiplier times level, rounded and then varied by
					// the random percent. For example, base 10, multiplier 2 and level 5 give 20
					// before the variance.
					bonusXP = rnd.NormalIntWithMaxDevPct(Mathf.RoundToInt(gameConfig.Ivariables.battle_xp_base_amount + gameConfig.Ivariables.battle_xp_mlevel_multiplier * actor.Level), gameConfig.Ivariables.battle_xp_random_pct);
					killedBy.AddXP(bonusXP);

					bonusGold = rnd.NormalIntWithMaxDevPct(Mathf.RoundToInt(gameConfig.Ivariables.battle_gold_base_amount + gameConfig.Ivariables.battle_gold_mlevel_multiplier * actor.Level), gameConfig.Ivariables.battle_gold_random_pct);
					killedBy.AddGold(bonusGold, false);
				}

				events.Add(ev = new StageActorDiedEvent {
					actor = actor,
					killedBy = killedBy,
					goldBonus = bonusGold,
					xpBonus = bonusXP,
					reason = reason,
					deathType = deathType
				});
			} else if (!killedBy.IsHero) {
				// replaced killedBy.RaceId to "monster", because this and the dialog in MonsterDiedFloater depends on this
				// to print whatever text is setup
				events.Add(ev = new StageActorDiedEvent {
					actor = actor,
					killedBy = killedBy,
					reason = reason == null ? "monster" : reason,
					deathType =  deathType
				});
			} else {
				events.Add(ev = new StageActorDiedEvent {
					actor = actor,
					killedBy = killedBy,
					reason = reason,
					deathType = deathType
				});
			}

			// Heroes keep their items. A monster's unarmed weapon slots are never dropped, while
			// all of its loot is.
			if (!actor.IsHero) {
				// drop all its items in stage if any
				if (actor.DropWeaponsAfterDeath) {
					DropItemsImmediately(
						stage,
						actor,
						ItemBagType.Weapons,
						events,
						delegate(EquippedItem item) { return GameConfigHelper.IsUnarmedWeapon(item.Config) == false;}
					);
				}

				DropItemsImmediately(
					stage,
					actor,
					ItemBagType.Loot,
					events,
					delegate(EquippedItem item) { return true; }
				);
			}
		}

		private static void DropItemsImmediately(Stage stage, Actor actor, ItemBagType bagType, List<EventBase> events, Func<EquippedItem, bool> canDrop)
		{
			IGameConfig gameConfig = stage.GameConfig;
			EquippedItemBag equippedItemBag = actor.ItemBags[bagType];
			for (int index = 0; index < equippedItemBag.Size; index++) {

				if (equippedItemBag.IsSlotEmpty(index))
					continue;

				EquippedItem equippedItem = equippedItemBag.Get(index);

				if (!canDrop(equippedItem))
					continue;

				bool isRangedWeapon = GameConfigHelper.IsRangedWeapon(equippedItem.Config);

				// A ranged weapon takes all of the actor's ammo with it, which is why the ammo is
				// set to zero below.
				Item item = new Item(gameConfig.Ivariables, GameConfigHelper.FindItem(gameConfig, equippedItem.Id), stage.GetNextItemId(), actor.Position, isRangedWeapon ? actor.RangedAmmo : 0, 0, null, equippedItem.Ticks);

				stage.AddItem(item);
				equippedItemBag.Delete(index);

				if (isRangedWeapon) {
					actor.RangedAmmo = 0;
				}

				events.Add(new StageActorDroppedItemEvent {
					actor = actor,
					itemBag = bagType,
					slotIndex = index,
					item = item,
					reason = StageActorDroppedItemEvent.Reason.Death
				});
			}
		}

		// deplicate code from ActionHelper, base class should not reference derived class
		public void ApplyEnergyCost(List<EventBase> events) {

			if (Actor.IsHero && Actor.HP > 0) {
				int diff = EnergyCost;
				// Will only be possible for hero
				if (diff > 0) {
					int prevEnergy = Actor.Energy;
					Actor.Energy -= diff;

					// energy may only drop below 0 when the actor has a sacrificial item
					if (Actor.Energy < 0 && !Actor.HasSacrificeItem())
					{
						Actor.Energy = 0;
					}
					events.Add(new ActorUsedEnergyEvent { actor = Actor, prevEnergy = prevEnergy });
					// if energy drops below 0, the actor will lose HP
					if (Actor.Energy < 0)
					{
						// 5 energy to lose 1 HP
						int penalty = 5;
						// Each full 5 energy of debt costs 1 HP and is paid back. For example,
						// energy -12 costs 2 HP, 10 energy is given back, and energy ends at -2. A
						// debt of less than 5 costs nothing.
						int lostHp = -Actor.Energy / penalty;
						if (lostHp > 0)
						{
							ConsumeHP(Actor, lostHp, events);
							Actor.AddEnergy(lostHp * penalty);
							events.Add(new ActorLostHPBecauseOutOfEnergyEvent {actor = Actor, amount = lostHp});
							if (Actor.HP <= 0)
							{
								OnActorDeath(Stage, Actor, null, events, "starvation", ActorDeathType.OutOfEnergy);
							}
						}
					}
				}
			}
		}

		// deplicated code from aciton tool
		public static void ConsumeHP(Actor actor, int amount, List<EventBase> events)
		{
			int prevHP = actor.HP;
			actor.ConsumeHP(amount);
			if (prevHP > 0 && amount > 0)
			{
				events.Add(new StageActorLostHPEvent {actor = actor, prevHP = prevHP});
			}
		}

		// deplicated code from ActionTool
		public static void AddBuff(Actor actor, Buff buff, List<EventBase> events)
		{
			actor.AddBuff(buff);
			events.Add(new BuffCreatedEvent {actor = actor, buff = buff});
		}
	}
}
