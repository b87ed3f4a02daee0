/*
 * Shows an actor's sprite sheet on a UI Image: when ActorId changes, LateUpdate puts a fresh copy
 * of the image's original material on it, with the actor's texture.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.Util
{
    [RequireComponent(typeof(Image))]
    public class ActorIcon : MonoBehaviour
    {
        private Image image;
        private Material spriteMaterial;
        private string prevActorId;
        public string ActorId { get; set; }

        void Awake()
        {
            image = GetComponent<Image>();
            // Kept as the template, so each change copies the original material and not an earlier
            // copy.
            spriteMaterial = image.material;
        }

        void LateUpdate()
        {
            if (ActorId != prevActorId) // atlas was changed
            {
                var sprite = Icons.Instance.actorAnimations.Get(ActorId);
                Texture2D tex = null;
                if (sprite != null)
                    tex = sprite.texture;
                else
                {
                    // The id is recorded even without a sprite, so the lookup isn't retried every
                    // frame and the current material stays.
                    prevActorId = ActorId;
                    return;
                }

                var mat = Instantiate(spriteMaterial);
                image.material = mat;
                mat.SetTexture("_SpriteSheet", tex);
                prevActorId = ActorId;
            }
        }
    }
}
