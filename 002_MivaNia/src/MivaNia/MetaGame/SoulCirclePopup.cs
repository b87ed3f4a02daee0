/*
 * Shows a popup for one soul circle that offers a choice between two heroes, and sends the unlock
 * request for the chosen one. Show must run first. It caches the circle's config and data and both
 * heroes' progress, counts the missing souls, derives the gem price from that count, and fills the
 * labels, icons and stat sliders. SelectLeft and SelectRight pass the cached progress to
 * UnlockHero. UnlockHero starts a coroutine that calls the server and, on success, updates the
 * player, closes this popup and the circle screen, and starts the hero unlock in the garage.
 */
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using MivaNia.Util;
using MivaNia.Engine;
using MivaNia.Messages;
using MivaNia.Network;

namespace MivaNia.MetaGame
{
	public class SoulCirclePopup : UnitySingleton<SoulCirclePopup>
	{
		public ActorIcon leftHeroIconOn;
		public ActorIcon leftHeroIconOff;
		public Text leftHeroName;
		public Image leftHeroSkill;
		public Text leftHeroSkillName;
		public ActorIcon rightHeroIconOn;
		public ActorIcon rightHeroIconOff;
		public Text rightHeroName;
		public Image rightHeroSkill;
		public Text rightHeroSkillName;
		public Text selectLeftText;
		public Text selectRightText;
		public Text strength;
		public Slider strengthSlider;
		public Text strenghtValue;
		public Text agility;
		public Slider agilitySlider;
		public Text agilityValue;
		public Text brains;
		public Text brainsValue;
		public Slider brainsSlider;
		public Text unlockPriceRight;
		public Text unlockPriceLeft;
		public RectTransform unlockRight;
		public RectTransform unlockLeft;
		public RectTransform heroLeft;
		public RectTransform heroRight;
		public Button unlockLeftButton;
		public Button unlockRightButton;
		public GameObject soulUnlockDesc;
		public Text soulsMissingAmount;
		public Color gemsMissingColor;
		/// <summary>
		/// Read from unlockPriceLeft's colour in Awake, before Show recolours the price labels, so
		/// it keeps the colour set up on the label.
		/// </summary>
		Color gemsAvailableColor;

		public Text title;

		ISoulCircleConfig circleConfig;
		ISoulCircleData circleData;

		public bool IsVisible { get; private set; }

		/// <summary>
		/// Zero means every soul of the circle is collected, which soulsCollected records.
		/// </summary>
		int soulsMissing;
		bool soulsCollected;
		/// <summary>
		/// Gems for the missing souls: 3 missing at an unlock_price of 50 gives 150, and no missing
		/// souls gives 0.
		/// </summary>
		int gemUnlockPrice;

		public void Show(IGameConfig config, ISoulCircleConfig circleConfig, IPlayerData playerData, ISoulCircleData circleData)
		{
			this.circleConfig = circleConfig;
			this.circleData = circleData;
			// First throws if nothing matches, so both hero ids must exist in the player's
			// progress and in the config.
			progressLeft = playerData.Ihero_progress.Where(h => h.id == circleConfig.hero_left).First();
			progressRight = playerData.Ihero_progress.Where(h => h.id == circleConfig.hero_right).First();
			var leftHero = config.Iheros.Where(h => h.id == circleConfig.hero_left).First();
			var rightHero = config.Iheros.Where(h => h.id == circleConfig.hero_right).First();

			title.text = L10N.GetText("soul_circle.popup.title");
			heroLeft.gameObject.SetActive(progressLeft.locked);
			heroRight.gameObject.SetActive(progressRight.locked);

			soulsMissing = playerData.SoulsMissing(circleData.area, config);
			soulsCollected = soulsMissing == 0;

			unlockLeft.gameObject.SetActive(false);
			unlockRight.gameObject.SetActive(false);
			// The grandparent of the unlock controls shows only once all souls are collected;
			// otherwise the description with the missing count shows instead.
			unlockLeft.parent.parent.gameObject.SetActive(soulsCollected);
			unlockRight.parent.parent.gameObject.SetActive(soulsCollected);
			soulUnlockDesc.SetActive(!soulsCollected);
			soulsMissingAmount.text = soulsMissing.ToString();
			// Re-enabled here because UnlockHero disables both buttons and only a finished request
			// turns them back on.
			unlockLeftButton.interactable = true;
			unlockRightButton.interactable = true;

			gemUnlockPrice = soulsMissing * circleConfig.unlock_price;
			unlockPriceRight.text = gemUnlockPrice.ToString();
			unlockPriceLeft.text = gemUnlockPrice.ToString();
			// The price shows in the missing colour when the player's gems are below it, for
			// example 100 gems against 150.
			unlockPriceLeft.color = playerData.gems >= gemUnlockPrice ? gemsAvailableColor : gemsMissingColor;
			unlockPriceRight.color = playerData.gems >= gemUnlockPrice ? gemsAvailableColor : gemsMissingColor;

			leftHeroIconOn.gameObject.SetActive(soulsCollected);
			leftHeroIconOff.gameObject.SetActive(!soulsCollected);
			rightHeroIconOn.gameObject.SetActive(soulsCollected);
			rightHeroIconOff.gameObject.SetActive(!soulsCollected);

			leftHeroIconOn.ActorId = leftHero.id;
			leftHeroIconOff.ActorId = leftHero.id;

			leftHeroName.text = L10N.GetText(leftHero.id);
			leftHeroSkillName.text = L10N.GetText(leftHero.id + ".skill");
			leftHeroSkill.sprite = UnitySingleton<Icons>.Instance.GetSkillIcon(leftHero.skill);

			rightHeroIconOn.ActorId = rightHero.id;
			rightHeroIconOff.ActorId = rightHero.id;

			rightHeroName.text = L10N.GetText(rightHero.id);
			rightHeroSkillName.text = L10N.GetText(rightHero.id + ".skill");
			rightHeroSkill.sprite = UnitySingleton<Icons>.Instance.GetSkillIcon(rightHero.skill);

			selectLeftText.text = L10N.GetText("soul_circle.popup.select");
			selectRightText.text = L10N.GetText("soul_circle.popup.select");
			selectLeftText.gameObject.SetActive(soulsCollected);
			selectRightText.gameObject.SetActive(soulsCollected);

			strength.text = L10N.GetText("herogarage.stats.strength");
			agility.text = L10N.GetText("herogarage.stats.agility");
			brains.text = L10N.GetText("herogarage.stats.brains");

			// All three sliders run from 0 to the configured maximum trait value and show the left
			// hero's stats.
			strengthSlider.maxValue = config.Ivariables.max_trait_value;
			strengthSlider.minValue = 0;
			strengthSlider.value = leftHero.strength;
			strenghtValue.text = leftHero.strength.ToString();
			agilitySlider.maxValue = config.Ivariables.max_trait_value;
			agilitySlider.minValue = 0;
			agilitySlider.value = leftHero.agility;
			agilityValue.text = leftHero.agility.ToString();

			brainsSlider.maxValue = config.Ivariables.max_trait_value;
			brainsSlider.minValue = 0;
			brainsSlider.value = leftHero.brains;
			brainsValue.text = leftHero.brains.ToString();

			gameObject.SetActive(true);
			IsVisible = true;
		}

		public void SelectLeft()
		{
			UnlockHero(progressLeft);
		}

		public void SelectRight()
		{
			UnlockHero(progressRight);
		}

		/// <summary>
		/// Set by Show and read by SelectLeft and SelectRight, so they stay null until Show has
		/// run.
		/// </summary>
		IHeroProgress progressLeft;
		IHeroProgress progressRight;

		void UnlockHero(IHeroProgress progress)
		{
			// Both buttons stay disabled until RequestUnlockHero finishes, so a second tap can't
			// send another request.
			unlockLeftButton.interactable = false;
			unlockRightButton.interactable = false;

			// A locked hero with souls still missing costs the gem price; in every other case the
			// request carries a price of zero.
			if (progress.locked && !soulsCollected)
				StartCoroutine(RequestUnlockHero(new C2S_UnlockHero {
					gem_price = gemUnlockPrice,
					hero_id = progress.id
				}));
			else
				StartCoroutine(RequestUnlockHero(new C2S_UnlockHero {
					gem_price = 0,
					hero_id = progress.id
				}));
		}

		public void Hide()
		{
			gameObject.SetActive(false);
			IsVisible = false;
		}

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
				Hide();
		}

		void Awake()
		{
			// Puts the popup at its anchor and hides it, so it appears only through Show.
			RectTransform rect = gameObject.transform as RectTransform;
			rect.anchoredPosition = new Vector2(0, 0);
			SoulCirclePopup.Instance.gameObject.SetActive(false);

			gemsAvailableColor = unlockPriceLeft.color;
		}

		IEnumerator RequestUnlockHero(C2S_UnlockHero msg)
		{
			var req = GameAPI.Instance.UnlockHero(msg);
			yield return req.Start();

			// On failure the popup stays open and only the buttons are re-enabled.
			var res = req.Response;
			if(res.Ok) {
				Main.Instance.GameEngine.UpdatePlayer(res.Value.player);
				this.Hide();
				SoulCircleUI.Instance.Hide();
				HeroGarageUI.Instance.StartUnlock(msg.hero_id);
			}
			unlockLeftButton.interactable = true;
			unlockRightButton.interactable = true;
		}
	}
}
