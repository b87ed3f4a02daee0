/*
 * Single Facebook login panel reachable through Instance; it starts centred and hidden, and closes
 * itself after the login prompt.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using MivaNia.Util;
namespace MivaNia.MetaGame
{
    public class FacebookDialog : MonoBehaviour
    {
        public static FacebookDialog Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
            ((RectTransform) gameObject.transform).anchoredPosition = new Vector2(0, 0);
            Hide();
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Login()
        {
            // Hide is the completion callback, so the panel closes once the prompt calls back.
            FBLogin.PromptForLogin(Hide);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
