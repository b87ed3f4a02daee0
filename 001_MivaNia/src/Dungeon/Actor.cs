/*
 * Holds the shared state and start-of-turn rules for every creature on a dungeon stage, hero or
 * not: position, base stats, buffs, five equipment bags and per-stage and account counters.
 * Subclasses supply input handling and the next action through the abstract members. An instance
 * gets its state either from the protected constructor or from RestoreBase, which copies it from
 * an ISerializableActor, and the explicit interface section at the end exposes the same state back
 * out, so the two lists must be kept in step. InitTurn advances cooldowns, buff timers and
 * torches, applies thieving and poison, and appends the resulting events to the caller's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MivaNia.Messages;
using TorvaRio.Debug;
using TorvaRio.Math;
using Grandma;

namespace MivaNia.Dungeon
{
	public abstract class Actor : ISerializableActor
	{
		/// <summary>
		/// Backing field for the lazily created logger; it is static, so all subclasses share one
		/// instance.
		/// </summary>
		private static ILogger _log;
		
		/// <summary>
		/// Null until the public constructor or RestoreBase assigns it; the parameterless
		/// constructor leaves it null, so every buff query throws on such an instance until
		/// RestoreBase runs.
		/// </summary>
		protected List<Buff>			buffs = null;
		/// <summary>
		/// Race ids of actors this one has killed, one entry per kill with duplicates kept; emptied
		/// by ClearStageCounters.
		/// </summary>
		protected List<string>			actorsKilled = null;

		private static ILogger log
		{
			// GetCurrentMethod inside this getter resolves to the getter itself, so the logger is
			// named after Actor whatever subclass is running.
			get { return _log ?? (_log = Dbg.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name)); }
		}

		public string Id { get; protected set; }
		public IntVec2 Position { get; set; }
		public string Name { get; protected set; }
		public string RaceId { get; protected set; }
		public HeroSkill Skill { get; protected set; }
		public IntVec2 PrevPosition { get; set; }
		public Shape Shape { get; protected set; }

		public int Level { get; protected set; }
		public int XP { get; protected set; }
		public int Gold { get; protected set; }
		public int Gems { get; set; }
		public int HP { get; set; }
		public int MaxHP { get; protected set; }
		public int Strength { get; protected set; }
		public int Agility { get; protected set; }
		public int Brains { get; protected set; }
		public int Energy { get; set; }
		public int MaxEnergy { get; protected set; }
		public int RangedAmmo { get; set; }
		public int SpellCooldown { get; protected set; }
		public int SpellCooldownMax { get; protected set; }
		public EquippedItemBag Weapons { get; protected set; }
		public EquippedItemBag Clothing { get; protected set; }
		public EquippedItemBag Items { get; protected set; }
		public EquippedItemBag Spells { get; protected set; }
		public EquippedItemBag Loot { get; protected set; }
		public bool DropWeaponsAfterDeath { get; protected set; }
		public Dictionary<ItemBagType, EquippedItemBag> ItemBags { get; protected set; }
		public Direction Heading { get; set; }
		public MonsterState MonsterState { get; protected set; }
		/// <summary>
		/// Exposes the live list rather than a copy, so callers see later AddBuff and expiry
		/// changes.
		/// </summary>
		public IEnumerable<Buff> Buffs { get { return buffs; } }

		public int CompletedTutorials { get; protected set; }
		public int HoldToMoveTutorialCounter { get; set; }

		public IEnumerable<string> ActorsKilled { get { return actorsKilled; } }
		public int GoldCollected { get; protected set; }
		public long LastActionPerformedAt { get; set; }
		public long CampingStartedAt { get; set; }
		public long LastEnergyReplenishedAt { get; set; }
		public int RefillCount { get; set; }
		public int TotalRefillCount { get; set; }
		public int NextReviveCost { get; set; }
		public int ReviveCount { get; set; }
		public int TicksSinceDamagedByPoison { get; set; }
		public bool HasChest { get; set; }

		public abstract bool NeedsInput { get; }

		public abstract ActionBase GetNextAction();

		public abstract bool IsHero { get; }

		/// <summary>
		/// Overwrites every persisted field of an existing instance, which is how an actor made
		/// with the parameterless constructor becomes usable. Buffs, shape and bags are rebuilt
		/// through their own Restore methods with gameConfig, so the results are new objects rather
		/// than the src references.
		/// </summary>
		public static void RestoreBase(Actor intoActor, IGameConfig gameConfig, ISerializableActor src)
		{
			intoActor.Id = src.Id;
			intoActor.Position = new IntVec2(src.IPosition.X, src.IPosition.Y);
			intoActor.PrevPosition = new IntVec2(src.IPrevPosition.X, src.IPrevPosition.Y);
			intoActor.RaceId = src.RaceId;
			intoActor.HP = src.HP;
			intoActor.MaxHP = src.MaxHP;
			intoActor.Skill = src.Skill;
			intoActor.Strength = src.Strength;
			intoActor.Agility = src.Agility;
			intoActor.Brains = src.Brains;
			intoActor.Energy = src.Energy;
			intoActor.MaxEnergy = src.MaxEnergy;

			intoActor.buffs = new List<Buff>();
			foreach (var b in src.IBuffs)
				intoActor.buffs.Add(Buff.Restore(gameConfig, b));

			intoActor.Shape = Shape.Restore(gameConfig, src.IShape);
			// Heading is stored as an int, matching the ISerializableActor.Heading getter that
			// casts it the other way.
			intoActor.Heading = (Direction) src.Heading;
			
			intoActor.Weapons = EquippedItemBag.Restore(gameConfig, src.IWeapons);
			intoActor.Clothing = EquippedItemBag.Restore(gameConfig, src.IClothing);
			intoActor.Items = EquippedItemBag.Restore(gameConfig, src.IItems);
			intoActor.Spells = EquippedItemBag.Restore(gameConfig, src.ISpells);
			// A null ILoot is replaced by an empty zero-slot bag, so Loot is never null after a
			// restore.
			intoActor.Loot = EquippedItemBag.Restore(gameConfig, src.ILoot ?? new EquippedItemBag(0));

			intoActor.DropWeaponsAfterDeath = src.DropWeaponsAfterDeath;

			// Built after the bags are restored because it must hold these exact instances;
			// AddItem looks bags up here, so a stale dictionary would insert into bags nobody
			// reads.
			intoActor.ItemBags = new Dictionary<ItemBagType, EquippedItemBag>
			{
				{ItemBagType.Items, intoActor.Items},
				{ItemBagType.Spells, intoActor.Spells},
				{ItemBagType.Weapons, intoActor.Weapons},
				{ItemBagType.Clothing, intoActor.Clothing},
				{ItemBagType.Loot, intoActor.Loot}
			};

			// MonsterState is not read from src even though the interface exports it; it always
			// comes back null here.
			intoActor.MonsterState = null;

			intoActor.Name = src.Name;
			intoActor.Level = src.Level;
			intoActor.XP = src.XP;
			intoActor.Gold = src.Gold;
			intoActor.Gems = src.Gems;
			intoActor.RangedAmmo = src.RangedAmmo;
			intoActor.SpellCooldown = src.SpellCooldown;
			intoActor.SpellCooldownMax = src.SpellCooldownMax;

			intoActor.CompletedTutorials = src.CompletedTutorials;
			intoActor.HoldToMoveTutorialCounter = src.HoldToMoveTutorialCounter;

			// Copies the sequence into a new list, so later AddActorKilled or ClearStageCounters
			// calls leave src untouched.
			intoActor.actorsKilled = new List<string>(src.IActorsKilled);
			intoActor.GoldCollected = src.GoldCollected;
			intoActor.LastActionPerformedAt = src.LastActionPerformedAt;
			intoActor.CampingStartedAt = src.CampingStartedAt;
			intoActor.LastEnergyReplenishedAt = src.LastEnergyReplenishedAt;
			intoActor.RefillCount = src.RefillCount;
			intoActor.TotalRefillCount = src.TotalRefillCount;
			intoActor.NextReviveCost = src.NextReviveCost;
			intoActor.ReviveCount = src.ReviveCount;
			intoActor.TicksSinceDamagedByPoison = src.TicksSinceDamagedByPoison;
			intoActor.HasChest = src.HasChest;
		}

		/// <summary>
		/// HP and MaxHP both start at hp, and PrevPosition equals Position. A maxEnergy of zero or
		/// less means use energy as the cap: energy 10, maxEnergy 0 gives MaxEnergy 10, while
		/// energy 10, maxEnergy 15 starts at 10 of 15. Bags get 2 weapon, 1 clothing, 2 item, 2
		/// spell and 0 loot slots.
		/// </summary>
		protected Actor(string id, IntVec2 pos, Shape shape, string raceId, HeroSkill skill, int strength,
			int agility, int brains, int hp, int energy, int maxEnergy = 0)
		{
			Id = id;
			Position = pos;
			PrevPosition = pos;
			RaceId = raceId;
			HP = hp;
			MaxHP = hp;
			Skill = skill;
			Strength = strength;
			Agility = agility;
			Brains = brains;
			Energy = energy;
			MaxEnergy = maxEnergy <= 0 ? energy : maxEnergy;
			buffs = new List<Buff>();
			Shape = shape;
			Heading = Direction.E;
			Weapons = new EquippedItemBag(2);
			Clothing = new EquippedItemBag(1);
			Items = new EquippedItemBag(2);
			Spells = new EquippedItemBag(2);
			Loot = new EquippedItemBag(0);
			ItemBags = new Dictionary<ItemBagType, EquippedItemBag>
			{
				{ItemBagType.Items, Items},
				{ItemBagType.Spells, Spells},
				{ItemBagType.Weapons, Weapons},
				{ItemBagType.Clothing, Clothing},
				{ItemBagType.Loot, Loot},
			};
			MonsterState = null;
			actorsKilled = new List<string>();
			GoldCollected = 0;
		}
		
		/// <summary>
		/// Leaves every field at its default, including null buffs, bags and ItemBags; RestoreBase
		/// must run before any other member is used.
		/// </summary>
		protected Actor() { }

		public void AddXP(int points)
		{
			// No cap or level check happens here.
			XP += points;
		}

		public void AddHP(int points)
		{
			// Clamped at MaxHP: HP 8, MaxHP 10, +5 gives 10. A negative argument lowers HP with no
			// floor.
			HP = Math.Min(MaxHP, HP + points);
		}

		public void ConsumeHP(int points)
		{
			// No floor, so HP can go negative; callers test HP <= 0 afterwards, as InitTurn does.
			HP -= points;
		}
		
		public void ConsumeGems(int gems)
		{
			// Floored at zero: 3 gems minus 5 gives 0.
			Gems = Math.Max(0, Gems - gems);
		}

		public void AddBuff(Buff buff)
		{
			// The poison damage counter is reset only when the first poison buff arrives, so
			// stacking a second poison does not delay the next damage tick.
			if (buff.Poison && !IsPoisoned())
				TicksSinceDamagedByPoison = 0;
			
			buffs.Add(buff);
		}
		
		/// <summary>
		/// Deletes in place; the --i after RemoveAt re-checks the index that the following buff
		/// shifted into, which would otherwise be skipped.
		/// </summary>
		public void RemoveHarmfulBuffs()
		{
			for (var i = 0; i < buffs.Count; ++i)
			{
				var buff = buffs[i];
				if (buff.Freeze || buff.Poison || buff.Confusion)
				{
					buffs.RemoveAt(i);
					--i;
				}
			}
		}

		public bool AnyBuff(Func<Buff, bool> test)
		{
			for (var i = 0; i < buffs.Count; ++i)
			{
				if (test(buffs[i]))
					return true;
			}
			return false;
		}

		public void SetSpellCooldown(int n)
		{
			SpellCooldownMax = n;
			// InitTurn decrements before testing, so SetSpellCooldown(3) stores 4 and the
			// cooldown-dropped event fires on the fourth InitTurn call.
			SpellCooldown = n + 1; // initial +1 because a "0" Cooldown means not active
		}

		public void ResetSpellCooldown()
		{
			// Clears the cooldown directly, without the ActorSpellCooldownDroppedToZeroEvent that
			// InitTurn would raise.
			SpellCooldown = 0;
		}

        /// <summary>
        /// Adds every buff's Strength to the base as-is, negatives included and unclamped: base 5
        /// with buffs +2 and -1 gives 6.
        /// </summary>
        public int CalcTotalStrength()
		{
		    var n = Strength;
		    foreach (var buff in buffs)
                n += buff.Strength;
		    return n;
		}

        public int CalcTotalAgility()
        {
            var n = Agility;
            foreach (var buff in buffs)
                n += buff.Agility;
            return n;
        }

        public int CalcTotalBrains()
        {
            var n = Brains;
            foreach (var buff in buffs)
                n += buff.Brains;
            return n;
        }

        /// <summary>
        /// Returns false without changing anything when the item's class does not match the bag,
        /// when the bag is Loot, or when the slot is occupied; otherwise inserts and returns true.
        /// </summary>
        public bool AddItem(EquippedItem item, ItemBagType itemBag, int slotIndex)
		{
			// Actor calls this, so the other teams (e.g. game server), will be aware of the change.
			// We do not use events because the event processor will not know how to replay this.

			if (itemBag == ItemBagType.Weapons && item.Config.itemclass != ItemClass.weapon)
				return false;
			if (itemBag == ItemBagType.Clothing && item.Config.itemclass != ItemClass.clothing)
				return false;
			if (itemBag == ItemBagType.Items && item.Config.itemclass != ItemClass.item)
				return false;
			if (itemBag == ItemBagType.Spells && item.Config.itemclass != ItemClass.magic)
				return false;
			if (itemBag == ItemBagType.Loot)
				return false;		// for now we do not add loot to the player this way

			var bag = ItemBags[itemBag];
			if (bag.IsSlotEmpty(slotIndex))
			{
				bag.Insert(slotIndex, item);
				return true;
			}

			return false;
		}

		public int AddAmmo(int amount)
		{
			// Call this one directly. The client supports the initiative, and the other teams
			// will be receiving messages for inventory changes. We do not generate events because
			// the event processor will not know how to replay this.

			var rangedWeapon = GetRangedWeapon();
			if (rangedWeapon == null)
				return 0;
			
			// Caps the top-up at the weapon's capacity: capacity 20, RangedAmmo 15, amount 10 adds
			// and returns 5. Capacity comes from the first ranged weapon GetRangedWeapon finds.
			var amountAdded = Math.Min(amount, rangedWeapon.Config.ammo - RangedAmmo);
			
			RangedAmmo += amountAdded;

			return amountAdded;
		}

		public void AddGold(int amount, bool collectedFromFloor)
		{
			// As an exception to our rule, we call this one directly and also generate an event.

			Gold += amount;
			// GoldCollected counts only floor pickups; thieving in InitTurn passes false, so it
			// raises Gold but not this tally.
			if (collectedFromFloor)
				GoldCollected += amount;
		}

		public void AddEnergy(int amount)
		{
			// Clamped at MaxEnergy, with no floor for negative amounts.
			Energy = Math.Min(MaxEnergy, Energy + amount);
		}

		/// <summary>
		/// Scans weapon slots in index order and returns the first ranged weapon, or null when none
		/// is equipped.
		/// </summary>
		public EquippedItem GetRangedWeapon()
		{
			for (var i = 0; i < Weapons.Size; ++i)
				if (!Weapons.IsSlotEmpty(i) && Weapons.Get(i).Config.IsRangedWeapon())
					return Weapons.Get(i);

			return null;
		}
        
		public EquippedItem GetTorch()
		{
			for (var i = 0; i < Weapons.Size; ++i)
				if (!Weapons.IsSlotEmpty(i) && Weapons.Get(i).Config.IsBurningTorch())
					return Weapons.Get(i);

			return null;
		}
        
		/// <summary>
		/// Counts rather than stops at the first, so two ranged weapons give 2.
		/// </summary>
		public int GetRangedWeaponCount()
		{
			var count = 0;
			for (var i = 0; i < Weapons.Size; ++i)
				if (!Weapons.IsSlotEmpty(i) && Weapons.Get(i).Config.IsRangedWeapon())
					count++;

			return count;
		}

		public EquippedItem GetTwoHandedWeapon()
		{
			for (var i = 0; i < Weapons.Size; ++i)
				if (!Weapons.IsSlotEmpty(i) && Weapons.Get(i).Config.IsTwoHandedWeapon())
					return Weapons.Get(i);

			return null;
		}

		public int GetMeleeWeaponCount()
		{
			var count = 0;
			for (var i = 0; i < Weapons.Size; ++i)
				if (!Weapons.IsSlotEmpty(i) && Weapons.Get(i).Config.IsMeleeWeapon())
					count++;

			return count;
		}

		public bool HasKey()
		{
			// Any key-speciality item in the Items bag counts; weapons, clothing and spells bags
			// are not searched.
			return Items.Any(e => e.Config.speciality == ItemSpeciality.key);
		}

		public bool HasLockPick()
		{
			return Items.Any(e => e.Config.speciality == ItemSpeciality.lockpick);
		}

		public bool HasTorch()
		{
			return Weapons.Any(e => e.Config.IsBurningTorch());
		}

		public bool HasSacrificeItem()
		{
			return Items.Any(e => e.Config.speciality == ItemSpeciality.sacrifice);
		}

		public bool IsInvisible()
		{
			for (var i = 0; i < buffs.Count; ++i)
				if (buffs[i].Invisibility)
					return true;

			return false;
		}

		public bool IsPoisoned()
		{
			for (var i = 0; i < buffs.Count; ++i)
				if (buffs[i].Poison)
					return true;

			return false;
		}

		/// <summary>
		/// Longest remaining duration over all poison buffs, 0 when none: buffs with 3 and 7 ticks
		/// left give 7.
		/// </summary>
		public int GetPoisonTicksLeft()
		{
			var n = 0;
			for (var i = 0; i < buffs.Count; ++i)
				if (buffs[i].Poison && buffs[i].TicksLeft > n)
					n = buffs[i].TicksLeft;

			return n;
		}

		public bool IsFrozen()
		{
			for (var i = 0; i < buffs.Count; ++i)
				if (buffs[i].Freeze)
					return true;

			return false;
		}
		
		public bool IsConfused()
		{
			for (var i = 0; i < buffs.Count; ++i)
				if (buffs[i].Confusion)
					return true;

			return false;
		}

		public void AddActorKilled(string raceId)
		{
			actorsKilled.Add(raceId);
		}

		/// <summary>
		/// Resets only the per-stage tallies; Gold, XP and other totals are kept.
		/// </summary>
		public void ClearStageCounters()
		{
			actorsKilled.Clear();
			GoldCollected = 0;
		}

		/// <summary>
		/// Steps run in a fixed order: cooldown, buff expiry, torches, thieving, poison, smoke,
		/// then the closing turn event. Because expiry comes first, a poison buff whose last tick
		/// passes this turn deals no damage this turn.
		/// </summary>
		public virtual void InitTurn(Stage stage, List<EventBase> eventList)
		{
			// Only a positive cooldown is decremented, and the event fires only on the step that
			// reaches exactly zero.
			if (SpellCooldown > 0)
			{
				SpellCooldown -= 1;
				if (SpellCooldown == 0)
					eventList.Add(new ActorSpellCooldownDroppedToZeroEvent {actor = this});
			}

			// Handle durations of buffs
			for (var i = 0; i < buffs.Count; ++i)
			{
				// Each buff loses one tick; the expiry event is added before RemoveAt so it still
				// carries the buff, and --i keeps the loop from skipping the next buff.
				buffs[i].TicksLeft -= 1;
				if (buffs[i].TicksLeft <= 0)
				{
					eventList.Add(new BuffExpiredEvent { actor = this, buff = buffs[i] });
					buffs.RemoveAt(i);
					--i;
				}
			}

			// Handle burning torches
			for (var i = 0; i < Weapons.Size; ++i)
			{
				if (!Weapons.IsSlotEmpty(i) && Weapons.Get(i).Config.IsBurningTorch())
				{
					var equippedItem = Weapons.Get(i);
					// The torch stays in its slot here; the event reports the slot index for
					// whoever handles it.
					equippedItem.Ticks -= 1;
					if (equippedItem.Ticks <= 0)
					{
						eventList.Add(new TorchBurnedOutEvent {actor = this, slot = i});
					}
				}
			}
			
			// Handle thieving skill
			if (Skill == HeroSkill.thieving)
			{
				// Each neighbouring cell from EnumerateCW90 rolls independently, so more than one
				// theft can happen in one turn.
				foreach (var dir in DirectionExt.EnumerateCW90(Direction.N))
				{
					var otherActor = stage.GetActorAt(Position + dir.ToIntVec2());
					if (otherActor != null && stage.Rnd.NextDouble() < stage.GameConfig.Ivariables.skill_thieving_probability)
					{
						// The random amount is floored at 1, so a successful theft always yields
						// gold even if the draw comes out zero or negative.
						var amount = Math.Max(1, stage.Rnd.NormalIntWithMaxDevPct(
							stage.GameConfig.Ivariables.skill_thieving_amount,
							stage.GameConfig.Ivariables.skill_thieving_amount_variance_pct));
						
						AddGold(amount, false);
						eventList.Add(new ActorThievedGoldFromAnotherActorEvent
						{
							actor = this,
							amount = amount,
							tgtActor = otherActor
						});
					}
				}
			}

			// Handle poison
			if (IsPoisoned())
			{
				// Damage lands every interval turns while poisoned: with an interval of 3 and the
				// counter reset on first poisoning, damage falls on the 3rd, 6th, 9th turn.
				TicksSinceDamagedByPoison += 1;
				if (TicksSinceDamagedByPoison >= stage.GameConfig.Ivariables.poison_damage_tick_interval)
				{
					TicksSinceDamagedByPoison = 0;
					var amount = stage.GameConfig.Ivariables.poison_damage_amount_per_tick;
					// Death is checked only after the HP loss and its event are queued, so the
					// event list shows damage before death.
					ActionBase.ConsumeHP(this, amount, eventList);
					eventList.Add(new ActorLostHPBecausePoisonEvent {actor = this, amount = amount});
					if (HP <= 0)
						ActionBase.OnActorDeath(stage, this, null, eventList, "poison", ActorDeathType.Poison);
				}
			}

			// Handle poisonous smoke
			if (!IsHero)
			{
				int amount;
				if (stage.IsActorCoveredByPoisonousSmoke(this, out amount))
				{
					ActionBase.ConsumeHP(this, amount, eventList);
					eventList.Add(new ActorLostHPBecausePoisonEvent {actor = this, amount = amount});
					if (HP <= 0)
						ActionBase.OnActorDeath(stage, this, null, eventList, "smoke", ActorDeathType.PoisonSmoke);
				}
			}

			// Any buff, item or tutorial updates that need to happen only once at the start of the Actor's
			// turn should be done here before adding a new event to the eventList.
			eventList.Add(new ActorTurnInitedEvent { actor = this });
		}

		/// <summary>
		/// The default allows every action; subclasses override to restrict.
		/// </summary>
		public virtual bool CanPerformAction(ActionBase action)
		{
			return true;
		}

		public virtual bool IsGenerator { get { return false; } }

		public virtual string GeneratedBy { get { return null; } }

		/// <summary>
		/// The occupied rectangle starts at Position and spans Shape.Size, so multi-cell shapes
		/// cover more than one cell.
		/// </summary>
		public IntRect Bounds { get { return IntRect.MinSize(Position, Shape.Size); } }

		public virtual int ArmorExtra { get { return 0; } }

		public virtual void Event(ActionEvent ev)
		{
		}

		public virtual bool IsBoss { get { return false; } }

		#region Serialization

		string ISerializableActor.Id
		{
			get { return Id; }
		}

		ISerializablePosition ISerializableActor.IPosition
		{
			// Converts IntVec2 to SerializablePosition through a cast, and RestoreBase rebuilds an
			// IntVec2 from X and Y.
			get { return (SerializablePosition) Position; }
		}

		ISerializablePosition ISerializableActor.IPrevPosition
		{
			get { return (SerializablePosition) PrevPosition; }
		}

		ISerializableShape ISerializableActor.IShape
		{
			get { return Shape; }
		}

		int ISerializableActor.Heading
		{
			get { return (int) Heading; }
		}

		string ISerializableActor.Name
		{
			get { return Name; }
		}

		string ISerializableActor.RaceId
		{
			get { return RaceId; }
		}

		int ISerializableActor.Level
		{
			get { return Level; }
		}

		int ISerializableActor.XP
		{
			get { return XP; }
		}

		int ISerializableActor.Gold
		{
			get { return Gold; }
		}

		int ISerializableActor.Gems
		{
			get { return Gems; }
		}

		int ISerializableActor.HP
		{
			get { return HP; }
		}

		int ISerializableActor.MaxHP
		{
			get { return MaxHP; }
		}

		int ISerializableActor.Energy
		{
			get { return Energy; }
		}

		int ISerializableActor.MaxEnergy
		{
			get { return MaxEnergy; }
		}

		int ISerializableActor.RangedAmmo
		{
			get { return RangedAmmo; }
		}

		int ISerializableActor.SpellCooldown
		{
			get { return SpellCooldown; }
		}

		int ISerializableActor.SpellCooldownMax
		{
			get { return SpellCooldownMax; }
		}

		IEnumerable<ISerializableBuff> ISerializableActor.IBuffs
		{
			// Select is deferred, so the projection walks the live buffs list when it is
			// enumerated, not when this getter is read.
			get { return buffs.Select(b => (ISerializableBuff) b); }
		}

		HeroSkill ISerializableActor.Skill
		{
			get { return Skill; }
		}

		int ISerializableActor.Strength
		{
			get { return Strength; }
		}

		int ISerializableActor.Agility
		{
			get { return Agility; }
		}

		int ISerializableActor.Brains
		{
			get { return Brains; }
		}

		ISerializableEquippedItemBag ISerializableActor.IWeapons
		{
			get { return Weapons; }
		}

		ISerializableEquippedItemBag ISerializableActor.IClothing
		{
			get { return Clothing; }
		}

		ISerializableEquippedItemBag ISerializableActor.IItems
		{
			get { return Items; }
		}

		ISerializableEquippedItemBag ISerializableActor.ISpells
		{
			get { return Spells; }
		}

		ISerializableEquippedItemBag ISerializableActor.ILoot
		{
			get { return Loot; }
		}

		bool ISerializableActor.DropWeaponsAfterDeath
		{
			get { return DropWeaponsAfterDeath; }
		}

		ISerializableMonsterState ISerializableActor.IMonsterState
		{
			// Exported here, though RestoreBase does not read it back.
			get { return MonsterState; }
		}

		int ISerializableActor.CompletedTutorials
		{
			get { return CompletedTutorials; }
		}

		int ISerializableActor.HoldToMoveTutorialCounter
		{
			get { return HoldToMoveTutorialCounter; }
		}
		
		IEnumerable<string> ISerializableActor.IActorsKilled
		{
			// Returns the live list, not a snapshot.
			get { return actorsKilled; }
		}

		int ISerializableActor.GoldCollected
		{
			get { return GoldCollected; }
		}

		long ISerializableActor.LastActionPerformedAt
		{
			get { return LastActionPerformedAt; }
		}

		long ISerializableActor.CampingStartedAt
		{
			get { return CampingStartedAt; }
		}

		long ISerializableActor.LastEnergyReplenishedAt
		{
			get { return LastEnergyReplenishedAt; }
		}

		int ISerializableActor.RefillCount
		{
			get { return RefillCount; }
		}

		int ISerializableActor.TotalRefillCount
		{
			get { return TotalRefillCount; }
		}

		int ISerializableActor.NextReviveCost
		{
			get { return NextReviveCost; }
		}

		int ISerializableActor.ReviveCount
		{
			get { return ReviveCount; }
		}

		int ISerializableActor.TicksSinceDamagedByPoison
		{
			get { return TicksSinceDamagedByPoison; }
		}

		bool ISerializableActor.HasChest
		{
			get { return HasChest; }
		}

		#endregion
	}
}
