using System;
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.MetaGame
{
    /// <summary>
    /// Tells the player which garage slots are full: the notice of the mode's slots (one object
    /// per Mode, in Mode order) shows; a tap on the overlay closes it and runs OnCloseFromTap.
    /// </summary>
    public class SlotsFullOverlay : MonoBehaviour
    {
        public enum Mode { Body, Hands, Spells, Backpack }

        public GameObject[] modeNotices;
        public Button closeButton;

        public Action OnCloseFromTap;

        void Awake()
        {
            closeButton.onClick.AddListener(CloseFromTap);
            Hide();
        }

        public void Show(Mode mode)
        {
            for (int i = 0; i < modeNotices.Length; i++) {
                modeNotices[i].SetActive(i == (int)mode);
            }
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void CloseFromTap()
        {
            Hide();
            if (OnCloseFromTap != null) {
                OnCloseFromTap();
            }
        }
    }
}
