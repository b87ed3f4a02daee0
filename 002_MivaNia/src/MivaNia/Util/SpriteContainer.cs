/*
 * Looks sprites up by name in the assigned tile set. Unknown names fall back to the assigned
 * missing sprite instead of failing.
 */
using UnityEngine;

namespace MivaNia.Util {
    public class SpriteContainer : MonoBehaviour {

        public Sprite missing;

        public TileSet tileSet;

        public Sprite Get(string name) {
            Sprite sprite;
            return tileSet.TryGet(name, out sprite) ? sprite : missing;
        }

        public bool Contains(string name) {
            return tileSet.Contains(name);
        }
    }
}
