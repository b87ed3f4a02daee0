/*
 * Computes an actor's combat values as they would be with some equipped slots taken off and some
 * extra items put on, without changing the actor. Without and With each return a new instance with
 * a copied and extended list, so calls can be chained to build a trial loadout step by step. The
 * Weapons and Clothing sequences merge the actor's current bags with that loadout. The Calc
 * methods read those sequences, the actor's stat totals and config values each time they are
 * called.
 */
using System.Collections.Generic;
using System.Linq;
using MivaNia.Messages;
using TorvaRio.Debug;

namespace MivaNia.Dungeon
{
    public class Abilities
    {
        private IGameConfig gameConfig;
        private Actor actor;

        /// <summary>
        /// Items added by With. Weapons and Clothing both read this list, and each keeps only the
        /// item class it handles.
        /// </summary>
        private List<IItemConfig> addedItems;
        /// <summary>
        /// Slot indices in the actor's weapon and clothing bags to skip. Only Contains is checked,
        /// so adding the same index twice has no extra effect.
        /// </summary>
        private List<int> removedWeapons;
        private List<int> removedClothing;

        public Abilities(IGameConfig gameConfig, Actor actor) : this(gameConfig, actor, new List<IItemConfig>(), new List<int>(), new List<int>())
        {}

        private Abilities(IGameConfig gameConfig, Actor actor, List<IItemConfig> addedItems, List<int> removedWeapons, List<int> removedClothing)
        {
            this.gameConfig = gameConfig;
            this.actor = actor;
            this.addedItems = addedItems;
            this.removedWeapons = removedWeapons;
            this.removedClothing = removedClothing;
        }

        /// <summary>
        /// Only the Weapons and Clothing bags are tracked. The list for that bag is copied before
        /// the index is added, so the current instance keeps its own list unchanged.
        /// </summary>
        public Abilities Without(ItemBagType itemBag, int slotIndex)
        {
            if (itemBag == ItemBagType.Weapons)
            {
                List<int> newRemovedWeapons = new List<int>(removedWeapons);
                newRemovedWeapons.Add(slotIndex);
                return new Abilities(gameConfig, actor, addedItems, newRemovedWeapons, removedClothing);
            }
            if (itemBag == ItemBagType.Clothing)
            {
                List<int> newRemovedClothes = new List<int>(removedClothing);
                newRemovedClothes.Add(slotIndex);
                return new Abilities(gameConfig, actor, addedItems, removedWeapons, newRemovedClothes);
            }

            // Items, Spells and Loot do not affect these values, so the same instance is returned.
            return this;
        }

        public Abilities With(IItemConfig itemCfg)
        {
            List<IItemConfig> newItems = new List<IItemConfig>(addedItems);
            newItems.Add(itemCfg);
            return new Abilities(gameConfig, actor, newItems, removedWeapons, removedClothing);
        }

        /// <summary>
        /// Evaluated lazily on every enumeration, so it reflects the actor's bag contents at the
        /// moment a Calc method runs. Added weapon-class items come after the actor's own.
        /// </summary>
        private IEnumerable<IItemConfig> Weapons
        {
            get
            {
                for (int i = 0; i < actor.Weapons.Size; i++)
                {
                    if (!actor.Weapons.IsSlotEmpty(i) && !removedWeapons.Contains(i))
                    {
                        yield return actor.Weapons.Get(i).Config;
                    }
                }

                foreach (var x in addedItems)
                {
                    if (x.itemclass == ItemClass.weapon)
                    {
                        yield return x;
                    }
                }
            }
        }

        private IEnumerable<IItemConfig> Clothing
        {
            get
            {
                for (int i = 0; i < actor.Clothing.Size; i++)
                {
                    if (!actor.Clothing.IsSlotEmpty(i) && !removedClothing.Contains(i))
                    {
                        yield return actor.Clothing.Get(i).Config;
                    }
                }

                foreach (var x in addedItems)
                {
                    if (x.itemclass == ItemClass.clothing)
                    {
                        yield return x;
                    }
                }
            }
        }

        /// <summary>
        /// ArmorExtra plus the armor of every counted weapon and clothing item. For example,
        /// ArmorExtra 2, a shield with armor 3 and a robe with armor 5 give 10.
        /// </summary>
        public int CalcArmor()
        {
            int armor = this.actor.ArmorExtra;
            foreach (var x in Weapons)
            {
                armor += x.armor;
            }
            foreach (var x in Clothing)
            {
                armor += x.armor;
            }
            return armor;
        }

        public int CalcAccuracy()
        {
            return actor.CalcTotalAgility();
        }

        /// <summary>
        /// Integer division truncates, so agility 7 gives evasion 3.
        /// </summary>
        public int CalcEvasion()
        {
            int agility = actor.CalcTotalAgility();
            return agility / 2;
        }

        /// <summary>
        /// Strength plus the damage of counted weapons that are neither ranged nor shields, plus
        /// the melee skill bonus when the actor has that skill.
        /// </summary>
        public int CalcMeleeHurt()
        {
            int hurt = actor.CalcTotalStrength();
            int weaponDamage = 0;
            int numWeapons = 0;
            foreach (var x in Weapons)
            {
                if (!GameConfigHelper.IsRangedWeapon(x) && !GameConfigHelper.IsShield(x))
                {
                    weaponDamage += x.damage;
                    numWeapons++;
                }
            }
            // With two or more melee weapons, their summed damage is scaled and rounded. For
            // example, damages 4 and 6 with multiplier 0.75 give 7.5, which Math.Round rounds to
            // the even value 8.
            if (numWeapons > 1)
            {
                weaponDamage = (int) System.Math.Round(gameConfig.Ivariables.two_weapons_damage_multiplier * weaponDamage);
            }
            hurt += weaponDamage;

            if (actor.Skill == HeroSkill.melee)
            {
                hurt += gameConfig.Ivariables.skill_melee_bonus_hurt;
            }

            return hurt;
        }

        /// <summary>
        /// Strength plus all ranged weapon damage, with no multi-weapon scaling, plus the ranged
        /// skill bonus for that skill.
        /// </summary>
        public int CalcRangedHurt()
        {
            int hurt = actor.CalcTotalStrength();
            int weaponDamage = 0;
            foreach (var x in Weapons)
            {
                if (GameConfigHelper.IsRangedWeapon(x))
                {
                    weaponDamage += x.damage;
                }
            }
            hurt += weaponDamage;

            if (actor.Skill == HeroSkill.ranged)
            {
                hurt += gameConfig.Ivariables.skill_ranged_bonus_hurt;
            }

            return hurt;
        }

        public int CalcMagic()
        {
            return actor.CalcTotalBrains();
        }
    }
}
