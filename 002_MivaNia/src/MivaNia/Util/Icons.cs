using System;
using UnityEngine;

using MivaNia.Dungeon;
using MivaNia.Messages;

namespace MivaNia.Util
{
    /// <summary>
    /// The scene's shared art: item, actor and hero sprites, area graphics, door sheets, buff
    /// and skill icons and the fill material.
    /// </summary>
    public class Icons : UnitySingleton<Icons>
    {
        [Serializable]
        public class SkillIcon
        {
            public HeroSkill skill;
            public Sprite sprite;
        }

        /// <summary>
        /// One graphics set per area, by area index from 0; a later area than the sets reuses the
        /// last one.
        /// </summary>
        [Serializable]
        public class AreaGraphics
        {
            public AreaGraphicsSet[] sets;

            public AreaGraphicsSet Get(int areaIndex)
            {
                return sets[Mathf.Clamp(areaIndex, 0, sets.Length - 1)];
            }
        }

        public ItemSpriteSet itemSprites;
        public SpriteContainer actorAnimations;
        public HeroIconSet heroIcons;
        public AreaGraphics areaGfx;

        public Texture2D[] doorSheets;
        public Texture2D[] doorMaskSheets;
        public Texture2D[] doorShadowSheets;
        public Sprite[] lockPickMeterSprites;

        public Material fillPercentageMaterial;

        public Sprite strengthIcon;
        public Sprite agilityIcon;
        public Sprite brainsIcon;
        public Sprite confusionIcon;
        public Sprite poisonIcon;
        public Sprite invisibilityIcon;
        public Sprite supersizeIcon;
        public Sprite freezeIcon;
        public Sprite rageIcon;

        public SkillIcon[] skillIcons;
        public Sprite missingSkillIcon;

        public Sprite GetSkillIcon(HeroSkill skill)
        {
            foreach (var icon in skillIcons) {
                if (icon.skill == skill) {
                    return icon.sprite;
                }
            }
            return missingSkillIcon;
        }

        /// <summary>
        /// A spell's buff shows the spell item's own sprite.
        /// </summary>
        public Sprite GetSpellIcon(string itemId)
        {
            return itemSprites.Get(itemId);
        }
    }
}
