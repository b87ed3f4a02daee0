using System;
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.MetaGame
{
    /// <summary>
    /// One tab of the shop: its Button runs OnClick, and the selected tab shows its active look.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ShopTabButton : MonoBehaviour
    {
        public Sprite activeSprite;
        public Sprite inactiveSprite;

        public Action OnClick;

        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() => {
                if (OnClick != null) {
                    OnClick();
                }
            });
        }

        public void SetActive(bool active)
        {
            var image = GetComponent<Image>();
            if (image != null) {
                image.sprite = active ? activeSprite : inactiveSprite;
            }
        }
    }
}
