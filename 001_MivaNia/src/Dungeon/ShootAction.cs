/*
 * Performs a ranged attack in which every in-range ranged weapon the actor holds fires one shot
 * while ammo lasts, and their damage is combined into one hit roll against the target. CanShoot
 * repeats Perform's visibility, ammo and range tests, so callers can check first without side
 * effects. Perform rolls to hit, then rolls for armour, applies damage and poison, updates heading
 * and emits shot, speech and death events.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

using TorvaRio;
using TorvaRio.Math;
using TorvaRio.Debug;

namespace MivaNia.Dungeon
{
	public class ShootAction : ActionBase
	{
		private static ILogger _log;

		/// <summary>
		/// Creates the logger on first access and caches it in the static field.
		/// </summary>
		private static ILogger log
		{
			get
			{
				if (_log != null)
				{
					return _log;
				}
				else
				{
					var log = Dbg.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);
					_log = log;
					return log;
				}
			}
		}

		private Actor target;

		public ShootAction(Actor target)
		{
			this.target = target;
		}

        public static bool CanShoot(Stage stage, Actor actor, Actor target)
        {
			// Distance is Manhattan, and the range bonus is half the accuracy rounded down, so
			// accuracy 7 lets a range-4 weapon reach distance 7.
			int distance = Math.Abs(target.Position.x - actor.Position.x) + Math.Abs(target.Position.y - actor.Position.y);

			var attackerAbilities = new Abilities(stage.GameConfig, actor);
			int accuracy = attackerAbilities.CalcAccuracy();
			if (actor.Skill == Messages.HeroSkill.ranged)
				accuracy += stage.GameConfig.Ivariables.skill_ranged_bonus_accuracy;
			int bonusRange = accuracy / 2;

			if (!stage.CanSee(actor, target.Position))
				return false;

			if (actor.RangedAmmo <= 0)
				return false;

			foreach (var weapon in actor.Weapons.Items)
			{
				if (!GameConfigHelper.IsRangedWeapon(weapon.Config))
					continue;
				if (weapon.Config.range + bonusRange < distance)
					continue;
				return true;
			}
			return false;
		}

		public override int EnergyCost { get { return Stage.GameConfig.Ivariables.energy_cost_ranged_attack; } }

		public override ActionResult Perform(List<EventBase> events)
		{
			int distance = Math.Abs(target.Position.x - Actor.Position.x) + Math.Abs(target.Position.y - Actor.Position.y);
			var attackerAbilities = new Abilities(Stage.GameConfig, Actor);
			int accuracy = attackerAbilities.CalcAccuracy();
			if (Actor.Skill == Messages.HeroSkill.ranged)
				accuracy += Stage.GameConfig.Ivariables.skill_ranged_bonus_accuracy;
			int bonusRange = accuracy / 2;

			var defenderAbilities = new Abilities(Stage.GameConfig, target);
			// A frozen target's evasion drops to 1.
			int evasion = target.IsFrozen() ? 1 : defenderAbilities.CalcEvasion();
			int armor = defenderAbilities.CalcArmor();

			if (!Stage.CanSee(Actor, target.Position))
				return Fail();

			if (Actor.RangedAmmo <= 0)
				return Fail();

			int savedHealth = target.HP;
			int numShots = 0;
			string rangedWeaponId = null;
			Messages.AmmoType ammoType = Messages.AmmoType.ammo1;
			int strength = Actor.CalcTotalStrength();
			if (Actor.Skill == Messages.HeroSkill.ranged)
			{
				strength += Stage.GameConfig.Ivariables.skill_ranged_bonus_hurt;
			}

			bool isRevivalRage = Actor.AnyBuff(buff => buff.RevivalRage);
			if (isRevivalRage)
				strength = (int)Math.Round(strength * Stage.GameConfig.Ivariables.revival_rage_damage_multiplier + Stage.GameConfig.Ivariables.revival_rage_damage_addition);
			int poisonDuration = 0;
			foreach (var weapon in Actor.Weapons.Items)
			{
				if (Actor.RangedAmmo <= 0)
					break;
				if (!GameConfigHelper.IsRangedWeapon(weapon.Config))
					continue;
				if (weapon.Config.range + bonusRange < distance)
					continue;
				// Each firing weapon costs one ammo, so with 1 ammo and two ranged weapons only
				// the first fires.
				Actor.RangedAmmo = Actor.RangedAmmo - 1;
				strength += weapon.Config.damage;
				if (weapon.Config.speciality == Messages.ItemSpeciality.poison && weapon.Config.duration > poisonDuration)
					poisonDuration = weapon.Config.duration;
				// The weapon id and ammo type come from the last weapon fired, while poison uses
				// the longest duration among them.
				rangedWeaponId = weapon.Config.id;
				ammoType = weapon.Config.ammo_type;
				++numShots;
			}
			if (numShots < 1)
				return Fail();

			// Logistic in accuracy minus evasion, scaled by evasion: equal values give 0.5, and
			// accuracy 15 against evasion 10 gives about 0.88.
			double chanceOfHitting = 1.0 / (1.0 + Math.Exp(-4.0 * (accuracy - evasion) / Math.Max(1, evasion)));
			bool hitTarget = isRevivalRage || Stage.Rnd.NextDouble() <= chanceOfHitting;

			int damage = 0;
			if (hitTarget)
			{
				int effectiveArmor = armor;
				// Equal strength and armour give 0.5, and strength 4 above armour gives about
				// 0.12.
				double chanceOfArmorBlocking = 1.0 - 1.0 / (1.0 + Math.Exp(-0.5 * (strength - effectiveArmor)));
				// A target under revival rage always blocks; an attacker under it always hits and
				// skips the armour roll.
				bool armorBlocks = target.AnyBuff(buff => buff.RevivalRage) ||
					(!isRevivalRage && Stage.Rnd.NextDouble() <= chanceOfArmorBlocking);
				if (!armorBlocks)
				{
					var maxRandomPct = Actor.IsHero
						? Stage.GameConfig.Ivariables.hero_attack_damage_random_pct
						: Stage.GameConfig.Ivariables.monster_attack_damage_random_pct;
					// Damage is the randomised strength minus armour, and it is at least 1 once
					// armour fails to block.
					damage = Math.Max(1, Stage.Rnd.NormalIntWithMaxDevPct(strength, maxRandomPct) - effectiveArmor);
				}
			}
			if (damage > 0)
			{
				ConsumeHP(target, damage, events);
				if (poisonDuration > 0)
					AddBuff(target, new Buff(poisonDuration, poison: true), events);
			}

			// Only horizontal offsets turn the actor; a target straight above or below keeps the
			// current heading.
			Actor.Heading = target.Position.x < Actor.Position.x ? Direction.W :
						  (target.Position.x > Actor.Position.x ? Direction.E : Actor.Heading);

			// Miss means the hit roll failed; Blocked means the shot landed but dealt no damage.
			events.Add(new StageActorShotEvent {
				actor = Actor,
				target = target,
				result = hitTarget ? (damage > 0 ? AttackResult.Hit : AttackResult.Blocked) : AttackResult.Miss,
				damage = damage,
				numWeapons = numShots,
				rangedWeaponId = rangedWeaponId,
				ammoType = ammoType
			});

			if (!Actor.IsHero && target.IsHero)
			{
				events.Add(new StageActorSpeechEvent {
					actor = Actor, speechEvent = StageActorSpeechEvent.Event.MonsterAttackHero
				});
			}
			else if (Actor.IsHero && !target.IsHero && damage > 0)
			{
				events.Add(new StageActorSpeechEvent {
					actor = target, speechEvent = StageActorSpeechEvent.Event.MonsterHurtByHero
				});
			}

			// Death is handled after the shot and speech events are queued.
			if (target.HP <= 0)
				OnActorDeath(Stage, target, Actor, events, null, ActorDeathType.RangedAttack);

			return Success();
		}
	}
}
