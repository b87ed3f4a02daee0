/*
 * Shows a soul-circle screen after the player's circle data changes. Show copies the octagram
 * template, draws it from the old data and starts AnimateChanges. AnimateChanges may first wait on
 * a tutorial, then animates each changed counter and then each new one, strictly one after
 * another, and redraws the octagram from the new data. When no souls are missing for the area, the
 * octagram's hero button opens SoulCirclePopup, and the dialog hides once that popup closes. Hide,
 * reached by Escape, the back button or the popup closing, destroys the octagram copy.
 */
using System.Collections;
using System.Linq;
using DarkTonic.MasterAudio;
using MivaNia.Messages;
using MivaNia.Util;
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.MetaGame
{
	public class SoulCircleDialog : UnitySingleton<SoulCircleDialog>
	{
		public SoulCircleOctagram octagramTemplate;
		public GameObject octagramPlaceholder;
		public bool IsVisible { get; set; }

		public Button backButton;

		SoulCircleOctagram octagram;
		GameObject octagramGo;

		IGameConfig gameConfig;
		ISoulCircleData oldCircleData;
		ISoulCircleData newCircleData;
		IPlayerData playerData;

		ISoulCircleConfig circleConfig;

		SoulCircleChangeSet changeSet;

		GameObject tutorial;
		bool tutorialOpen;

		bool showTutorial;
		bool allSoulsCollected;

		public void Show (IGameConfig gameConfig, IPlayerData playerData, ISoulCircleData oldCircleData, ISoulCircleData newCircleData, int area)
		{
			this.oldCircleData = oldCircleData;
			this.newCircleData = newCircleData;

			this.gameConfig = gameConfig;
			this.playerData = playerData;

			// Takes the first config for this area; First throws if none matches.
			circleConfig = gameConfig.Isoul_circles.Where (c => c.area == area).First ();

			changeSet = SoulCircleChangeSet.From (oldCircleData, newCircleData, circleConfig);

			// Each Show makes its own copy beside the placeholder, and Hide destroys it; Awake
			// keeps the placeholder itself inactive.
			octagramGo = Instantiate (octagramTemplate.gameObject);
			octagramGo.transform.SetParent (octagramPlaceholder.transform.parent);
			octagram = octagramGo.GetComponent <SoulCircleOctagram> ();
			octagramGo.SetActive (true);
			// Drawn from the pre-change data with a null callback, so it starts read-only and the
			// animations step it forward.
			octagram.Setup (playerData, gameConfig, area, oldCircleData, null);

			// The tutorial runs only while the player has completed fewer than 3 dungeons.
			this.showTutorial = playerData.Istats.completed_dungeons < 3;

			IsVisible = true;
			GetComponent<Canvas> ().enabled = true;
			this.gameObject.SetActive (true);
			// Stops every octagram image from catching clicks during the animation; only the
			// "Button" child is turned back on, and only once all souls are collected.
			foreach (Image img in octagramGo.transform.GetComponentsInChildren<Image>()) {
				img.raycastTarget = false;
			}

			tutorial.SetActive (false);

			// Computed once, before animating, for newCircleData's area.
			allSoulsCollected = playerData.SoulsMissing (newCircleData.area, gameConfig) == 0;

			StartCoroutine (AnimateChanges ());
		}

		IEnumerator AnimateChanges ()
		{
			if (showTutorial) {
				tutorialOpen = true;
				tutorial.SetActive (true);

				// Polls each frame until OnDismissTutorial clears tutorialOpen.
				while (tutorialOpen) {
					yield return null;
				}
			}

			foreach (ISoulCounter counter in changeSet.ChangedCounters) {
				// Yielding the returned Coroutine waits for that counter's whole animation before
				// the next one starts.
				yield return octagram.UpdateEnemySoulCount (counter);
			}

			foreach (ISoulCounter counter in changeSet.NewCounters) {
				yield return octagram.UpdateEnemySoulCount (counter);
			}

			if (allSoulsCollected) {
				octagramGo.transform.FindChild ("Button").GetComponent <Image> ().raycastTarget = true;

				// Redraws from the new data; passing a callback makes the octagram interactable,
				// and its hero button then hands the area to ShowHeroPopup.
				octagram.Setup (playerData, gameConfig, circleConfig.area, newCircleData, ((area) => {
					ShowHeroPopup(area);
				}));
			} else {
				octagram.Setup (playerData, gameConfig, circleConfig.area, newCircleData, null);
			}

			var heroLeft = playerData.Ihero_progress.Where(h => h.id == circleConfig.hero_left).First();
			var heroRight = playerData.Ihero_progress.Where(h => h.id == circleConfig.hero_right).First();

			// The level-up sound plays only when the circle is complete and at least one of the
			// two heroes is still locked.
			if (allSoulsCollected) {
				if (heroLeft.locked || heroRight.locked) {
					MasterAudio.PlaySoundAndForget ("HeroLevelUp");
				}
			}
		}

		void ShowHeroPopup(int area)
		{
			var circleConfig = gameConfig.Isoul_circles.Where (c => c.area == area).First ();
			var circleData = playerData.GetCircleData(area);
			UnitySingleton<SoulCirclePopup>.Instance.Show (gameConfig, circleConfig, playerData, circleData);
			// Only the canvas is hidden, so the GameObject stays active and the WaitForPopup
			// coroutine keeps running.
			GetComponent<Canvas> ().enabled = false;
			StartCoroutine (WaitForPopup ());
		}

		IEnumerator WaitForPopup ()
		{
			while (UnitySingleton<SoulCirclePopup>.Instance.IsVisible) {
				yield return new WaitForEndOfFrame ();
			}

			Hide ();
		}


		void Update ()
		{
			if (Input.GetKeyDown (KeyCode.Escape)) {
				Hide ();
			}
		}

		void Hide ()
		{
			// Deactivating the GameObject also stops a running AnimateChanges coroutine.
			gameObject.SetActive (false);
			Destroy (octagramGo);
			IsVisible = false;

			tutorial.SetActive (false);
		}

		void OnBackgroundClicked ()
		{
			Hide ();
		}

		void OnDismissTutorial ()
		{
			tutorial.SetActive (false);
			tutorialOpen = false;
		}

		void Awake ()
		{
			// The tutorial reference and its dismiss handler are set here, and Show relies on
			// them, so Awake must run first.
			tutorial = transform.FindChild ("Tutorial").gameObject;
			transform.FindChild ("Tutorial/BgButton").GetComponent <Button> ().onClick.AddListener (OnDismissTutorial);

			var rt = (RectTransform) UnitySingleton<SoulCircleDialog>.Instance.gameObject.transform;
			rt.anchoredPosition = new Vector2(0, 0);
			// The dialog starts inactive until Show turns it on.
			gameObject.SetActive (false);
			backButton.onClick.AddListener (OnBackgroundClicked);
			octagramPlaceholder.gameObject.SetActive (false);
		}
	}
}
