/*
 * Keeps a hero-locked overlay snapped to its anchor point and starts it hidden; Show and Hide
 * toggle its GameObject.
 */
using UnityEngine;

namespace MivaNia.MetaGame
{
    public class HeroLockedOverlay : MonoBehaviour 
    {
    	void Awake()
        {
            RectTransform rectTrans = this.transform as RectTransform;
            rectTrans.anchoredPosition = Vector2.zero;
            Hide();
        }

        public void Show()
        {
            gameObject.Show();
        }

        public void Hide()
        {
            gameObject.Hide();
        }
    }
}
