/*
 * Shows a hero's icon sprite on the attached Image. Setting HeroId or IsLocked redraws it at once.
 * An empty or null id shows the empty sprite, and otherwise the shared hero icon set supplies the
 * locked or regular sprite.
 */
using UnityEngine;
using UnityEngine.UI;


namespace MivaNia.Util
{
    [RequireComponent(typeof(Image))]
    public class HeroIcon : MonoBehaviour
    {
        public Sprite empty;

        private Image image;
        public Image Image
        {
            get
            {
                // The Image is looked up once on first access and then cached, so it works even
                // before Awake.
                image = image ?? GetComponent<Image>();
                return image;
            }
        }

        private string heroId;
        public string HeroId
        {
            get
            {
                return heroId;
            }
            set
            {
                heroId = value;
                // Each setter redraws straight away, so setting both id and lock state redraws
                // twice.
                Refresh();
            }
        }

        private bool isLocked;
        public bool IsLocked
        {
            get
            {
                return isLocked;
            }
            set
            {
                isLocked = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            Sprite iconSprite;
            if(string.IsNullOrEmpty(heroId))
            {
                iconSprite = empty;
            }
            else if(isLocked)
            {
                iconSprite = Icons.Instance.heroIcons.GetLocked(heroId);
            }
            else
            {
                iconSprite = Icons.Instance.heroIcons.Get(heroId);
            }
            Image.sprite = iconSprite;
        }
    }
}
