/*
 * Settings panel whose buttons sign in to and out of Google Play Games and Facebook and quit the
 * game. Awake registers the panel as the static Instance, attaches the button handlers and hides
 * it, and clicking the background hides it again. LateUpdate then shows only the sign-in or
 * sign-out button that fits each service's current login state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MivaNia.Util
{
    public class ClientSettings : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it stays null until a panel has woken, and a later panel replaces it.
        /// </summary>
        public static ClientSettings Instance { get; private set; }

        public Button googleLogin;
        public Button googleLogout;
        public Button facebookLogin;
        public Button facebookLogout;
        public Button exitGame;
        public Button background;

        /// <summary>
        /// Always true, so LateUpdate never takes its else branch.
        /// </summary>
        public bool GooglePlayAvailable { get { return true; } }

        public void Show() { gameObject.SetActive(true); }
        public void Hide() { gameObject.SetActive(false); }

        // Use this for initialization
        void Awake () {
            // The cast gives null unless the object carries a RectTransform.
            RectTransform rt = gameObject.transform as RectTransform;
            rt.anchoredPosition = new Vector2(0, 0);

            Instance = this;
            googleLogin.onClick.AddListener(() => { UnitySingleton<Main>.Instance.StartSocialAuth(); });
            // Assumes the active social platform is a PlayGamesPlatform.
            googleLogout.onClick.AddListener(() => { ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).SignOut(); });
            facebookLogin.onClick.AddListener(() => { FBLogin.PromptForLogin(UnitySingleton<Main>.Instance.OnFacebookLoginComplete); });
            facebookLogout.onClick.AddListener(() => { Facebook.Unity.FB.LogOut(); });
            exitGame.onClick.AddListener(() => { Application.Quit(); });
            background.onClick.AddListener(Hide);
            // Runs after the handlers are attached, so the panel starts hidden.
            Hide();
        }

        private void LateUpdate()
        {
            if (GooglePlayAvailable)
            {
                // Each frame, exactly one button of the pair is shown, following the
                // authentication state.
                googleLogin.gameObject.SetActive(!UnityEngine.Social.localUser.authenticated);
                googleLogout.gameObject.SetActive(UnityEngine.Social.localUser.authenticated);
            }
            else
            {
                googleLogin.gameObject.SetActive(false);
                googleLogout.gameObject.SetActive(false);
            }

            // Same pairing for Facebook, driven by its login flag.
            facebookLogin.gameObject.SetActive(!Facebook.Unity.FB.IsLoggedIn);
            facebookLogout.gameObject.SetActive(Facebook.Unity.FB.IsLoggedIn);
        }
    }
}
