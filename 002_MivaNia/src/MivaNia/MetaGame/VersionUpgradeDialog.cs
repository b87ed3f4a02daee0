/*
 * Keeps a single instance reachable through Instance. It starts hidden, and once shown with a URL
 * its button opens that URL.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.MetaGame
{
    public class VersionUpgradeDialog : MonoBehaviour
    {
        public static VersionUpgradeDialog Instance { get; private set; }

        public Button button;

        /// <summary>
        /// Stays empty until Show is called.
        /// </summary>
        string upgrade_url = string.Empty;

        public void Show(string url)
        {
            upgrade_url = url;
            gameObject.SetActive(true);
        }

        void OnButtonPressed()
        {
            Application.OpenURL(upgrade_url);
        }

        void Awake()
        {
            Instance = this;
            button.onClick.AddListener(OnButtonPressed);
            gameObject.SetActive(false);
        }
    }
}
