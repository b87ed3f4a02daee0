using System;
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.MetaGame
{
    /// <summary>
    /// Asks before leaving the garage with no weapon equipped: continue goes on, the background
    /// stays in the garage.
    /// </summary>
    public class UnarmedDialog : MonoBehaviour
    {
        public static UnarmedDialog Instance { get; private set; }

        public Button continueButton;
        public Button background;

        Action onContinue;

        void Awake()
        {
            Instance = this;
            continueButton.onClick.AddListener(OnContinuePressed);
            background.onClick.AddListener(Hide);
            Hide();
        }

        public void Show(Action onContinue)
        {
            this.onContinue = onContinue;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        void OnContinuePressed()
        {
            Hide();
            if (onContinue != null) {
                onContinue();
            }
        }
    }
}
