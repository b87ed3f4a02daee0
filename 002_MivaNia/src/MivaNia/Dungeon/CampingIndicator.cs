/*
 * Dialog shown while the hero rests: it displays energy, the time until energy is full, and a
 * gem-priced button to fill up early. Open attaches the dialog, stores the stage and the player's
 * gem count, and records when it was shown. Update then re-reads the hero from that stage each
 * frame until Close clears it. Button clicks are forwarded as events, and an optional tutorial
 * panel can only be dismissed after a delay.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using MivaNia.Util;

namespace MivaNia.Dungeon
{
	public class CampingIndicator : DialogBase
	{
		/// <summary>
		/// Each event starts with an empty handler, so it can be invoked without a null check.
		/// </summary>
		public event Action speedUpButtonClicked = () => {
		};

		public event Action bgButtonClicked = () => {
		};

		public event Action campingTutorialClosed = () => {
		};

		public Slider energySlider;
		public Text energyText;
		public Text timerText;
		public Button speedUpButton;
		public Text speedUpPrice;
		public Button bgButton;

		private Stage stage;
		private Color speedUpPriceOrigColor;
		private int playerGemAmount;

		// camping tutorial dialog related
		public GameObject campingTutorial;
		public Button campingTutorialBgButton;
		public float campingTutorialPreventClosingDelayAddition;
		private float displayTime;

		void Awake ()
		{
			// The original colour is captured before Update can turn the price red.
			speedUpPriceOrigColor = speedUpPrice.color;
		}

		// Use this for initialization
		void Start ()
		{
			speedUpButton.onClick.AddListener (() => {
				speedUpButtonClicked ();
			});
			bgButton.onClick.AddListener (() => {
				bgButtonClicked ();
			});

			campingTutorialBgButton.onClick.AddListener (() => {
				// Taps are ignored until the configured delay plus this dialog's own addition has
				// passed since Open.
				if (Time.time > displayTime + Main.Instance.GameConfig.Ivariables.prevent_dialog_closing_delay + campingTutorialPreventClosingDelayAddition) {
					campingTutorial.SetActive (false);
					campingTutorialClosed ();
				}
			});
		}

		private void OnDisable ()
		{
			campingTutorial.SetActive (false);
		}

		public void Open (Transform transform, Vector3 deltaPos, Stage stage, int playerGemAmount, bool displayTutorial)
		{
			Attach (transform, deltaPos);
			gameObject.SetActive (true);
			this.stage = stage;
			this.playerGemAmount = playerGemAmount;
			// Resetting the display time on each Open restarts the tutorial's dismissal delay.
			displayTime = Time.time;
			campingTutorial.SetActive (displayTutorial);
		}

		public void Close ()
		{
			gameObject.SetActive (false);
			stage = null;
		}

		// Update is called once per frame
		void Update ()
		{
			if (stage == null)
				return;

			energySlider.maxValue = stage.Hero.MaxEnergy;
			energySlider.value = stage.Hero.Energy;
			energyText.text = stage.Hero.Energy.ToString ();
			// Remaining seconds = missing energy × seconds per unit − seconds since the last
			// replenishment, floored at 0. For example, max 10, energy 7, 60 s per unit and 50 s
			// elapsed gives 180 − 50 = 130.
			int remainingTime = Math.Max(0, (stage.Hero.MaxEnergy - stage.Hero.Energy) * stage.GameConfig.Ivariables.energy_replenishment_seconds_per_unit - (int)(stage.CurrentTimeInSeconds - stage.Hero.LastEnergyReplenishedAt));
			timerText.text = TimeFormat.FormatDuration (remainingTime);
			
			if (stage.Hero.Energy >= stage.Hero.MaxEnergy) {
				if (speedUpButton.gameObject.activeSelf) {
					speedUpButton.gameObject.SetActive (false);
				}
			} else {
				if (!speedUpButton.gameObject.activeSelf) {
					speedUpButton.gameObject.SetActive (true);
				}
				int price = stage.GetEnergyFillUpPrice ();
				speedUpPrice.text = price.ToString ();
				// The gem count is the value passed to Open; it is not refreshed while the dialog
				// stays open.
				speedUpPrice.color = (playerGemAmount >= price) ? speedUpPriceOrigColor : Color.red;
			}
		}
	}
}
