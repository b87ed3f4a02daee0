/*
 * Draws one area's soul circle: a boss slot, seven enemy slots that each show collected against
 * required souls with a chain that drains as souls fill, and two hero portraits. The public Setup
 * stores player, config and circle data and then calls the private Setup. The private Setup
 * re-reads both heroes' lock states and redraws every slot; it also runs again when localizations
 * change. UpdateEnemySoulCount animates one counter a soul at a time, waiting on the slot's
 * SoulAnimationRunning flag. A non-null callback makes the slots and the hero button clickable:
 * slots open SoulCircleInfo, and the hero button passes the area to the callback.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using MivaNia.Messages;
using System.Linq;
using UnityEngine.UI;
using MivaNia.Util;
using System;
using System.Collections;
using DarkTonic.MasterAudio;

namespace MivaNia.MetaGame
{
	public class SoulCircleOctagram : MonoBehaviour, IL10NChangedHandler
	{
		public SoulCircleEnemy boss;
		public SoulCircleEnemy[] enemySlots;

		public Image heroButtonImage;
		public Image heroSlotImage;
		public Button heroButton;

		public ActorIcon leftHeroOn;
		public ActorIcon leftHeroOff;
		public ActorIcon rightHeroOn;
		public ActorIcon rightHeroOff;

		public Text completedPercentage;

		public Animator heroFlash;
		public GameObject heroEffect;

		IPlayerData playerData;
		ISoulCircleData circleData;
		IGameConfig gameConfig;

		ISoulCircleConfig circleConfig;
		Action<int> onButtonPressed;

		IHeroProgress heroLeft;
		IHeroProgress heroRight;

		bool interactable = false;

		void IL10NChangedHandler.LocalizationsChanged ()
		{
			// Redraws only after the public Setup has supplied data and while the object is
			// active; before that, playerData is null.
			if (isActiveAndEnabled && playerData != null) {
				Setup ();
			}
		}

		public void Setup (IPlayerData playerData, IGameConfig config, int area, ISoulCircleData circleData, Action<int> onButtonPressed)
		{
			// A null callback means read-only: slot buttons and the hero button are disabled.
			this.interactable = onButtonPressed != null;
			this.circleData = circleData;
			this.playerData = playerData;
			this.gameConfig = config;
			// The config is looked up by circleData.area.
			this.circleConfig = gameConfig.Isoul_circles.Where (c => c.area == circleData.area).First ();
			this.onButtonPressed = onButtonPressed;


			completedPercentage.text = playerData.CompletionPercentage (circleConfig).ToString ();

			// Flash animators start off; AnimateSoulCount turns them on for one soul at a time.
			boss.flash.enabled = false;
			foreach (var slot in enemySlots) {
				slot.flash.enabled = false;
			}
			heroFlash.enabled = false;
			Setup ();
		}


		public Coroutine UpdateEnemySoulCount (ISoulCounter counter)
		{
			return StartCoroutine (AnimateSoulCount (counter));
		}

		IEnumerator AnimateSoulCount (ISoulCounter counter)
		{
			yield return null;	// Running this coroutine a frame later.
			var slot = FindEnemySlot (counter.race_id);
			// A race that is neither the boss nor the name of any slot is not animated.
			if (slot == null) {
				yield break;
			}

			// Counting starts from what the slot currently shows, not from the old snapshot. For
			// example, with 2 shown, 5 collected and 4 required, the loop draws 2, 3 and 4, each
			// with a flash and a wait, and the final call draws 5.
			var oldCount = slot.collected;
			var requiredSouls = RequiredSouls (counter.race_id);

			// A slot already at or over its requirement skips the per-soul steps and jumps
			// straight to the final count.
			if (oldCount < circleConfig.SoulsRequired (counter.race_id)) {
				for (var count = oldCount; count < counter.souls_collected; count++) {
					slot.SoulAnimationRunning = true;
					slot.flash.enabled = true;
					heroFlash.enabled = true;
					SetupSlot (slot, counter.race_id, count, requiredSouls);
					MasterAudio.PlaySoundAndForget ("UIListItem", 1f, 1f, 0f, "Row1");

					// Waits until the slot's EndCallback clears the flag.
					while (slot.SoulAnimationRunning) {
						yield return null;
					}

					slot.flash.enabled = false;
					heroFlash.enabled = false;
				}
			}

			SetupSlot (slot, counter.race_id, counter.souls_collected, requiredSouls);
		}

		SoulCircleEnemy FindEnemySlot (string race_id)
		{
			// The boss is matched by config id; other slots are matched by GameObject name, which
			// SetupSlot sets to the race, so lookups work only after Setup has named the slots.
			if (race_id == circleConfig.boss) {
				return boss;
			}

			return enemySlots.Where (s => s.gameObject.name == race_id).FirstOrDefault();
		}

		void OnHeroButtonClick ()
		{
			// Clickable only when the private Setup made the button interactable, which needs a
			// callback to have been given.
			onButtonPressed(circleData.area);
		}




		void Awake ()
		{
			heroButton.onClick.AddListener (OnHeroButtonClick);
		}

		void Setup ()
		{
			heroLeft = playerData.Ihero_progress.Where (h => h.id == circleConfig.hero_left).First ();
			heroRight = playerData.Ihero_progress.Where (h => h.id == circleConfig.hero_right).First ();
		
			// Interactable needs at least one locked hero, and is then forced off when no callback
			// was given.
			heroButton.interactable = heroLeft.locked || heroRight.locked;
			if (!interactable) {
				heroButton.interactable = false;
				heroSlotImage.gameObject.SetActive (true);
				heroButtonImage.enabled = false;
			} else {
				heroSlotImage.gameObject.SetActive (false);
				heroButtonImage.enabled = true;
			}

			// When no souls are missing, both heroes and the effect show lit; otherwise a hero
			// that is already not locked is still shown lit.
			var unlocked = playerData.SoulsMissing (circleData.area, this.gameConfig) == 0;
			heroEffect.SetActive (unlocked);

			leftHeroOn.ActorId = heroLeft.id;
			leftHeroOff.ActorId = heroLeft.id;

			rightHeroOn.ActorId = heroRight.id;
			rightHeroOff.ActorId = heroRight.id;

			leftHeroOff.gameObject.SetActive(!unlocked);
			leftHeroOn.gameObject.SetActive(unlocked);

			rightHeroOff.gameObject.SetActive(!unlocked);
			rightHeroOn.gameObject.SetActive(unlocked);

			if (!unlocked) {
				if (!heroLeft.locked) {
					leftHeroOff.gameObject.SetActive (false);
					leftHeroOn.gameObject.SetActive (true);
				}

				if (!heroRight.locked) {
					rightHeroOff.gameObject.SetActive (false);
					rightHeroOn.gameObject.SetActive (true);
				}
			}

			// The boss needs exactly 1 soul; enemy slots 0 to 6 take race and count from monster1
			// to monster7, so enemySlots needs at least seven entries.
			SetupSlot (boss, circleConfig.boss, circleData.SoulsCollected(circleConfig.boss), 1);
			SetupSlot (0, circleConfig.monster1_race, circleConfig.monster1_count);
			SetupSlot (1, circleConfig.monster2_race, circleConfig.monster2_count);
			SetupSlot (2, circleConfig.monster3_race, circleConfig.monster3_count);
			SetupSlot (3, circleConfig.monster4_race, circleConfig.monster4_count);
			SetupSlot (4, circleConfig.monster5_race, circleConfig.monster5_count);
			SetupSlot (5, circleConfig.monster6_race, circleConfig.monster6_count);
			SetupSlot (6, circleConfig.monster7_race, circleConfig.monster7_count);
		}

		void SetupSlot (int idx, string race, int required)
		{
			SetupSlot (enemySlots [idx], race, circleData.SoulsCollected(race), required);
		}

		void SetupSlot (SoulCircleEnemy slot, string race, int collected, int required)
		{
			slot.gameObject.name = race;
			slot.collected = collected;
			foreach (var img in slot.slotGlow) {
				img.gameObject.SetActive (false);
			}

			// A slot is drawn open if it has any soul or if either hero is already unlocked;
			// otherwise it is drawn with its chain and icon off.
			if (collected > 0 || !heroLeft.locked || !heroRight.locked) {
				// Slot is (partially) unlocked.

				var missing = Math.Max (0, required - collected);
				// Fill is the missing fraction rounded to one decimal and 0 once complete; e.g. 1
				// of 3 gives 1 - 0.333 = 0.667, which rounds to 0.7.
				var fillAmount = missing == 0 ? 0 : (float) Math.Round (Math.Max (0.0f, 1.0f - collected / (float) required), 1);
				bool heroLocked = heroLeft.locked || heroRight.locked;

				slot.chainOff.gameObject.SetActive (false);
				slot.chainOn.gameObject.SetActive (true);
				// Chains show their fill only while a hero is still locked; with both heroes
				// unlocked they are empty.
				slot.chainOn.fillAmount = heroLocked ? fillAmount : 0;
				slot.chainUpdate.fillAmount = heroLocked ? fillAmount : 0;

				slot.slotButton.gameObject.SetActive (interactable);
				slot.slotOpen.gameObject.SetActive (!interactable);

				foreach (var img in slot.slotGlow) {
					// Glow shows only on a complete slot while a hero is still locked.
					img.gameObject.SetActive (missing == 0 && heroLocked);
				}

				if (slot.SoulAnimationRunning && missing == 0 && heroLocked) {
					MasterAudio.PlaySoundAndForget ("UINewStuff");
				}

				slot.slotOff.gameObject.SetActive (false);
							
				slot.actorIconOn.ActorId = race;

				slot.actorIconOn.gameObject.SetActive (true);
				slot.actorIconOff.gameObject.SetActive (false);

				slot.button.interactable = interactable;
				// SetupSlot runs again on each redraw and each animation step, so old listeners
				// are cleared first to avoid stacking clicks.
				slot.button.onClick.RemoveAllListeners ();
				slot.button.onClick.AddListener (() => OnSlotClicked (race));
			} else {
				slot.chainOn.gameObject.SetActive (false);
				slot.chainOff.gameObject.SetActive (true);

				slot.actorIconOff.ActorId = race;

				slot.actorIconOff.gameObject.SetActive (true);
				slot.actorIconOn.gameObject.SetActive (false);

				slot.slotButton.gameObject.SetActive (false);
				slot.slotOpen.gameObject.SetActive (false);
				slot.slotOff.gameObject.SetActive (true);
			}

			// The count text comes from the localization key soul_circle.n_n, with collected and
			// required as its arguments.
			slot.soulAmount.text = string.Format(L10N.GetText ("soul_circle.n_n", collected, required));
		}

		int RequiredSouls (String race)
		{
			return circleConfig.SoulsRequired (race);
		}

		void OnSlotClicked (string race)
		{
			UnitySingleton<SoulCircleInfo>.Instance.Show (gameConfig, playerData, race);
		}
	}
}
