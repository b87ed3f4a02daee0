using UnityEngine;

namespace MivaNia.Util
{
    /// <summary>
    /// Item sprites by item id: the item itself and its rect sprite (the item's place on the
    /// sheet its material reads); an unknown id gets the missing sprite, and an item without a
    /// rect sprite its own.
    /// </summary>
    public class ItemSpriteSet : MonoBehaviour
    {
        public Sprite missing;
        public TileSet sprites;
        public TileSet rects;

        public Sprite Get(string itemId)
        {
            Sprite sprite;
            return sprites.TryGet(itemId, out sprite) ? sprite : missing;
        }

        public void Get(string itemId, out Sprite sprite, out Sprite rect)
        {
            sprite = Get(itemId);
            if (!rects.TryGet(itemId, out rect)) {
                rect = sprite;
            }
        }
    }
}
