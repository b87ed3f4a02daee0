/*
 * Attack action that damages each targeted prop, reports a hit event, and removes any prop whose
 * HP drops to zero or below with a break event. Only a hero actor collects the prop's gold and
 * spawns its reward item at the prop's position.
 */
using System;
using System.Collections.Generic;

namespace MivaNia.Dungeon
{
	public class HitPropAction : ActionBase
	{
		private Direction dir;
		private List<Item> targets;
		public HitPropAction(Direction dir, List<Item> targets)
		{
			this.dir = dir;
			this.targets = targets;
		}

        public override int EnergyCost { get { return Stage.GameConfig.Ivariables.energy_cost_attack; } }

        public override ActionResult Perform(List<EventBase> events)
		{
			foreach (Item target in targets)
			{
                var damage = Actor.CalcTotalStrength();
                var revivalRage = Actor.AnyBuff(buff => buff.RevivalRage);
                if (revivalRage)
                {
                    // Under revival rage, damage is scaled, then offset, then rounded. For
                    // example, strength 10 with multiplier 1.5 and addition 2 gives 17.
                    damage = (int)Math.Round((damage * Stage.GameConfig.Ivariables.revival_rage_damage_multiplier) + Stage.GameConfig.Ivariables.revival_rage_damage_addition);
                }
				target.TakeDamage (damage);
				events.Add (new StageActorHitPropEvent () {
					actor = Actor, 
					item = target, 
					damage = damage
				});

				if (target.HP <= 0)
				{
					// Break it.
					Stage.RemoveItem (target.Id);

					int rewardAmount = 0;
					Item rewardItem = null;
					if (Actor.IsHero)
					{
						rewardAmount = target.Gold;
						Actor.AddGold (rewardAmount, false);
						if (!string.IsNullOrEmpty (target.PropRewardItemId))
						{
							rewardItem = new Item (Stage.GameConfig.Ivariables, GameConfigHelper.FindItem(Stage.GameConfig, target.PropRewardItemId), Stage.GetNextItemId (), target.Position, 0, 0, null, 0);
							Stage.AddItem (rewardItem);
						}
					}
					events.Add (new StageActorBreakPropEvent ()
					{
						actor = Actor, 
						item = target,
						rewardItem = rewardItem,
						rewardGoldAmount = rewardAmount,
					});

				}
			}

			// Only east or west hits change the heading; any other direction leaves it as it was.
			if (dir == Direction.E || dir == Direction.W)
			{
				Actor.Heading = dir;
			}

			return Success ();
		}
	}
}
