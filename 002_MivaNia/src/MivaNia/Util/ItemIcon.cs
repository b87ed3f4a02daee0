using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.Util
{
    /// <summary>
    /// Shows an item's sprite (from Icons) on its Image; an empty id shows none. Grayscale is set
    /// on the icon's own copy of its material, so other icons keep their look.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class ItemIcon : MonoBehaviour
    {
        private string id;
        public string itemId
        {
            get { return id; }
            set
            {
                id = value;
                var image = GetComponent<Image>();
                image.sprite = string.IsNullOrEmpty(id) ? null : Icons.Instance.itemSprites.Get(id);
                image.enabled = image.sprite != null;
            }
        }

        private bool grayscale;
        private Material material;
        public bool isGrayscale
        {
            get { return grayscale; }
            set
            {
                grayscale = value;
                var image = GetComponent<Image>();
                if (material == null) {
                    material = Instantiate(image.material);
                    image.material = material;
                }
                material.SetFloat("_Grayscale", grayscale ? 1f : 0f);
            }
        }

        void OnDestroy()
        {
            if (material != null) {
                Destroy(material);
            }
        }
    }
}
