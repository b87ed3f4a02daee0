/*
 * Shows a confirmation dialog for raising one hero trait by one point. The public Show stores the
 * trait, its values, the gold cost, the duration and two callbacks. It then calls the private
 * Show, which fills the sliders, icon, localized texts and price. When the player lacks gold, the
 * price takes cantAffordColor and the confirm button is disabled. Pressing confirm or the
 * background calls the matching callback, if one was given, and then hides the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.MetaGame
{
    using Messages;
    using Util;
    
    public class UpgradeTraitConfirmDialog : MonoBehaviour
    {
        public Text title;
        public Text traitName;
        public Image icon;
        public Text fromValue;
        public Text toValue;
        public Text timer;
        public Button background;
        public Button confirm;
        public Text confirmButton;
        public Text upgradeCost;
        public Color cantAffordColor;
        /// <summary>
        /// Captured in Awake from the price label's starting color. This lets a later Show undo the
        /// can't-afford tint; it depends on Awake running before the first Show.
        /// </summary>
        Color defGoldTextColor;
        
        public Slider slider;
        public Slider sliderWhite;
        
        public Sprite iconAgility;
        public Sprite iconBrains;
        public Sprite iconStrength;

        LevelUpTrait trait;
        Action onConfirm;
        Action onDismiss;

		int maxTraitValue;
		int currentTraitValue;
		int upgradeCostGold;
		int upgradeTime;
		bool hasEnoughGold;

		/// <summary>
		/// Both callbacks may be null. Each call replaces the ones from the previous Show.
		/// </summary>
		public void Show(LevelUpTrait trait, int currentTraitValue, int maxTraitValue, int upgradeCostGold, int upgradeTime,
                         bool hasEnoughGold, Action onConfirm, Action onDismiss)
        {
            this.trait = trait;
            this.onConfirm = onConfirm;
            this.onDismiss = onDismiss;

			this.maxTraitValue = maxTraitValue;
			this.currentTraitValue = currentTraitValue;
			this.upgradeCostGold = upgradeCostGold;
			this.upgradeTime = upgradeTime;
			this.hasEnoughGold = hasEnoughGold;

			Show();

            gameObject.Show();
        }

		private void Show()
		{
			slider.maxValue = maxTraitValue;
			slider.minValue = 0;
			slider.value = currentTraitValue;
			sliderWhite.maxValue = maxTraitValue;
			sliderWhite.minValue = 0;
			sliderWhite.value = (currentTraitValue+1);
			// A trait outside the three cases leaves the icon and texts from the previous Show.
			switch (trait)
			{
				case LevelUpTrait.strength:
					icon.sprite = iconStrength;
					traitName.text = L10N.GetText("levelup.trait.strength");
					title.text = L10N.GetText("levelup.dialog.title.strength");
					break;
				case LevelUpTrait.agility:
					icon.sprite = iconAgility;
					traitName.text = L10N.GetText("levelup.trait.agility");
					title.text = L10N.GetText("levelup.dialog.title.agility");
					break;
				case LevelUpTrait.brains:
					icon.sprite = iconBrains;
					traitName.text = L10N.GetText("levelup.trait.brains");
					title.text = L10N.GetText("levelup.dialog.title.brains");
					break;
			}

			timer.text = TimeFormat.FormatDuration(upgradeTime);
			fromValue.text = (currentTraitValue).ToString();
			toValue.text = (currentTraitValue + 1).ToString();
			confirmButton.text = L10N.GetText("levelup.dialog.confirm");
			upgradeCost.text = upgradeCostGold.ToString();

			// Both branches set the color and interactable state, so values left from an earlier
			// Show never carry over.
			if (!hasEnoughGold)
			{
				upgradeCost.color = cantAffordColor;
				confirm.interactable = false;
			}
			else
			{
				upgradeCost.color = defGoldTextColor;
				confirm.interactable = true;
			}
		}

		public void Hide()
		{
			gameObject.Hide();
		}

        void Awake()
        {
            background.onClick.AddListener(OnBackgroundPressed);
            confirm.onClick.AddListener(OnConfirmPressed);
            defGoldTextColor = upgradeCost.color;
            Hide();
        }

        /// <summary>
        /// With confirm disabled when gold is short, this only runs for an affordable upgrade.
        /// </summary>
        void OnConfirmPressed()
        {
            if (onConfirm != null)
            {
                onConfirm();
            }

            Hide();
        }

        void OnBackgroundPressed()
        {
            if (onDismiss != null)
            {
                onDismiss();
            }

            Hide();
        }       
    }
}
