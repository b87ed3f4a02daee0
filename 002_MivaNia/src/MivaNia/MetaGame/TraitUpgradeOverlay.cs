/*
 * Runs a timed upgrade of one hero trait as an overlay: Show fills the labels and two sliders for
 * the trait named in the hero's pending upgrade, fades that trait's garage graphics out, and
 * starts a once-per-second countdown. When the countdown reaches zero, the overlay asks the server
 * to confirm the upgrade. A gem button can ask the server to finish it at once instead. Either
 * path retries after a failure until it succeeds, then passes the returned player to the game
 * engine and calls Hide. Hide stops every coroutine and restores the garage graphics.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.MetaGame
{
	using Engine;
	using Messages;
	using Network;
	using Util;

	public class TraitUpgradeOverlay : MonoBehaviour
	{
		public Text text;
		public Button speedup;
		public Text speedupGems;
		public Text timer;
		public GameObject strength;
		public GameObject agility;
		public GameObject brains;
		public GameObject garageStrength;
		public GameObject garageAgility;
		public GameObject garageBrains;
		public FollowTransform label;

		/// <summary>
		/// Kept from Show so the coroutines can read the pending upgrade and push server results
		/// back.
		/// </summary>
		IGameEngine gameEngine;
		IHeroProgress hero;

		/// <summary>
		/// Drawn one step above the trait slider, so its fill marks the point gained by the
		/// upgrade.
		/// </summary>
		Slider whiteSlider;
		Image whiteSliderFill;

		/// <summary>
		/// Non-null while a gem speed-up is running, so repeated clicks send no duplicate request.
		/// </summary>
		Coroutine speedUpRoutine;

		public void Show(IGameEngine gameEngine, IHeroProgress hero, IGameConfig gameConfig)
		{
			this.gameEngine = gameEngine;
			this.hero = hero;

			text.text = L10N.GetText("trait.upgrade.title");
			speedupGems.text = hero.Itrait_upgrade.gem_cost.ToString();

			strength.SetActive(false);
			agility.SetActive(false);
			brains.SetActive(false);

			GameObject traitContainer = null;
			int traitValue = 0;
			switch (hero.Itrait_upgrade.trait)
			{
				case LevelUpTrait.brains:
					traitContainer = brains;
					traitValue = hero.brains;
					HideGraphics(garageBrains, false);
					break;
				case LevelUpTrait.agility:
					HideGraphics(garageAgility, false);
					traitContainer = agility;
					traitValue = hero.agility;
					break;
				case LevelUpTrait.strength:
					traitContainer = strength; 
					traitValue = hero.strength;
					HideGraphics(garageStrength, false);
					break;
			}
			traitContainer.SetActive(true);
			traitContainer.transform.FindChild("ToValue/Arrow/FromValue").GetComponent<Text>().text = traitValue.ToString();
			traitContainer.transform.FindChild("ToValue").GetComponent<Text>().text = (traitValue + 1).ToString();

			// Example: a trait of 4 with a maximum of 10 puts this slider at 4 and the white
			// slider at 5.
			Slider traitSlider = traitContainer.transform.FindChild("Slider").GetComponent<Slider>();
			traitSlider.minValue = 0;
			traitSlider.maxValue = gameConfig.Ivariables.max_trait_value;
			traitSlider.value = traitValue;
			whiteSlider = traitContainer.transform.FindChild("SliderW").GetComponent<Slider>();
			whiteSlider.minValue = 0;
			whiteSlider.maxValue = gameConfig.Ivariables.max_trait_value;
			whiteSlider.value = (traitValue + 1);
			whiteSliderFill = whiteSlider.transform.FindChild("Fill Area/Fill").GetComponent<Image>();

			gameObject.Show();
			speedUpRoutine = null;
			StartCoroutine(TimerUpdate());
		}

		public void Hide()
		{
			HideGraphics(garageStrength, true);
			HideGraphics(garageAgility, true);
			HideGraphics(garageBrains, true);

			StopAllCoroutines();
			gameObject.Hide();
		}

		/// <summary>
		/// Sets the alpha of every Graphic under obj to 1 when active is true and to 0 otherwise;
		/// the objects stay enabled and only their color changes.
		/// </summary>
		void HideGraphics(GameObject obj, bool active)
		{
			var rect = obj.transform as RectTransform;
			foreach (Graphic graphic in rect.GetComponentsInChildren<Graphic>())
			{
				var col = graphic.color;
				col.a = active ? 1f : 0;
				graphic.color = col;
			}
		}

		void Awake()
		{
			var rect = transform as RectTransform;
			rect.anchoredPosition = Vector2.zero;
			// The lambda discards the result of TryGemSpeedUp, so a click during a running
			// speed-up does nothing.
			speedup.onClick.AddListener(() => { TryGemSpeedUp(); });
			Hide();			
		}

		/// <summary>
		/// Reads whiteSliderFill, which Show assigns.
		/// </summary>
		void Update()
		{
			var c = whiteSliderFill.color;
			// PingPong makes the alpha rise and fall between 0 and 1 each second; at Time.time 1.3
			// the alpha is 0.7.
			c.a = Mathf.PingPong(Time.time, 1f);
			whiteSliderFill.color = c;
		}

		IEnumerator TimerUpdate()
		{
			while (gameObject.activeSelf)
			{
				// Negative values are clamped to zero. Example: complete_at 1000 and current time
				// 995 leaves 5 seconds.
				long secondsLeft = Math.Max(0, hero.Itrait_upgrade.complete_at - ClientTimeUtils.CurrentSecondsSinceEpoch);
				timer.text = TimeFormat.FormatDuration(secondsLeft);

				if (secondsLeft < 1)
				{
					break;
				}

				yield return new WaitForSeconds(1);
			}

			// The server confirms the finished upgrade.
			StartCoroutine(ConfirmTimerComplete());
		}

		IEnumerator ConfirmTimerComplete()
		{
			var request = GameAPI.Instance.ConfirmHeroUpgrade(new C2S_ConfirmHeroUpgrade
			{
				hero_id = hero.id
			});

			yield return request.Start();

			GameAPIResponse<S2C_ConfirmHeroUpgrade> response = request.Response;
			if (response.Ok)
			{
				var player = response.Value.player;
				ClientTimeUtils.UpdateServerTimeDifference(response.Value.server_time);

				gameEngine.UpdatePlayer(player);

				Hide();
			}
			else
			{
				// Each retry runs as a new coroutine. Hide's StopAllCoroutines is what ends the
				// chain.
				yield return GameAPI.Instance.WaitAfterRequestFailed();
				StartCoroutine(ConfirmTimerComplete());
			}
		}

		void TryGemSpeedUp()
		{
			if (speedUpRoutine == null)
			{
				speedUpRoutine = StartCoroutine(GemSpeedUp());
			}
		}

		IEnumerator GemSpeedUp()
		{
			// Read before the request, so the tracking event reports the trait and price that were
			// sent.
			var trait = hero.Itrait_upgrade.trait;
			int gemPrice = hero.Itrait_upgrade.gem_cost;

			var request = GameAPI.Instance.SpeedUpHeroUpgrade(new C2S_SpeedUpHeroUpgrade
			{
				hero_id = hero.id,
				gems = hero.Itrait_upgrade.gem_cost
			});

			yield return request.Start();

			GameAPIResponse<S2C_SpeedUpHeroUpgrade> response = request.Response;
			if (response.Ok)
			{
				var msg = response.Value;
				ClientTimeUtils.UpdateServerTimeDifference(msg.server_time);

				gameEngine.UpdatePlayer(msg.player);

				IHeroProgress progress = msg.player.Ihero_progress.First(p => p.id == hero.id);
				if (progress != null)
				{
					// Takes the trait level from the server's copy of the hero, so the event
					// records the level after the speed-up.
					int newTraitLevel = trait == LevelUpTrait.strength ? progress.strength :
						trait == LevelUpTrait.agility ? progress.agility : progress.brains;

				    Tracking.Instance.Track("trait_upgrade_speed_up",
				                            "hero_id", hero.id,
				                            "hero_level", hero.level.ToString(),
				                            "trait", trait.ToString(),
				                            "trait_level", newTraitLevel.ToString(),
				                            "price_gems", gemPrice.ToString());
				}

				speedUpRoutine = null;
				Hide();
			}
			else
			{
				yield return GameAPI.Instance.WaitAfterRequestFailed();
				// speedUpRoutine still points at the first coroutine, so clicks stay ignored while
				// retries run.
				StartCoroutine(GemSpeedUp());
			}
		}
	}
}
