/*
 * Maps hero ids to a regular and a locked sprite. The lookups scan the entries in order and return
 * the first match; an id with no entry gets the missing sprite from either method.
 */
using UnityEngine;

namespace MivaNia.Util
{
    public class HeroIconSet : MonoBehaviour
    {
        [System.Serializable]
        public class Entry
        {
            public Sprite sprite;
            public Sprite lockedSprite;
            public string heroId;
        }

        public Entry[] sprites;
        public Sprite missing;

        public Sprite Get(string heroId)
        {
            foreach (var e in sprites)
            {
                if (e.heroId == heroId)
                {
                    return e.sprite;
                }
            }
            return missing;
        }

        public Sprite GetLocked(string heroId)
        {
            foreach (var e in sprites)
            {
                if (e.heroId == heroId)
                {
                    return e.lockedSprite;
                }
            }
            return missing;
        }
    }
}
