/*
 * Shows a detail panel for one monster race: its localized name and description, up to two
 * weapons, and icons for up to four world-map dungeons containing that race. Each dungeon icon is
 * marked with friends whose last finished dungeon matches it. Show instantiates the dungeon
 * entries and queues their destruction in onHide. Hide runs that queue and clears it, so entries
 * from an earlier Show remain in the icons container until Hide runs.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using MivaNia.Util;
using MivaNia.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.MetaGame
{
	public class SoulCircleInfo : UnitySingleton <SoulCircleInfo>
	{
		public Text name;
		public Text description;
		public ActorIcon actor;

		public GameObject item1;
		public GameObject item2;

		public ItemIcon itemIcon1;
		public ItemIcon itemIcon2;

		public Text itemDesc1;
		public Text itemDesc2;

		public GameObject icons;
		public Button[] dismiss;

		public GameObject dungeonTemplate;

		IGameConfig gameConfig;
		IPlayerData playerData;

		/// <summary>
		/// Cleanup actions queued by Show, run once by Hide and then cleared.
		/// </summary>
		Queue<Action> onHide = new Queue<Action>();

		public bool IsVisible {
			get;
			private set;
		}

		/**
		 * Show detailed monster information.
		 **/
		public void Show (IGameConfig config, IPlayerData player, string race)
		{
			gameConfig = config;
			playerData = player;

			actor.ActorId = race;

			name.text = L10N.GetText (race).ToUpper ();
			description.text = L10N.GetText (race + ".desc");

			// Takes the first monster config with this id; First throws if the race is missing.
			var monster = gameConfig.Imonsters.Where (m => m.id == race).First ();


			// A weapon row is shown only for a non-empty id that does not start with "unarmed";
			// otherwise the row is hidden.
			if (! string.IsNullOrEmpty (monster.weapon1)
             && ! monster.weapon1.StartsWith("unarmed")) {
				itemDesc1.text = L10N.GetText (monster.weapon1);
				itemIcon1.itemId = monster.weapon1;
				item1.SetActive (true);
			} else {
				item1.SetActive (false);
			}


			if (! string.IsNullOrEmpty (monster.weapon2)
             && ! monster.weapon2.StartsWith("unarmed")) {
				itemDesc2.text = L10N.GetText (monster.weapon2);
				itemIcon2.itemId = monster.weapon2;
				item2.SetActive (true);
			} else {
				item2.SetActive (false);
			}

			var worldMap = Main.Instance.GameEngine.WorldMap;
			var dungeons = new List<IWorldMapDungeon> ();
			// Gathers every dungeon, across all areas in world-map order, whose monster list
			// contains the race.
			foreach (var area in worldMap.Iareas) {
				dungeons.AddRange (area.Idungeons.Where (d => d.Imonsters.Where (m => m == race).Any ()));
			}

			/* Set up dungeon icons, up to a maximum of 4. */
			foreach (var dungeon in dungeons.Take(4)) {
				DungeonIcon dungeonIcon;
				// Dungeons with no world-map icon are skipped but still count toward the four
				// taken above.
				if (UnitySingleton<WorldMapUI>.Instance.TryGetIcon (dungeon.area, dungeon.dungeon, out dungeonIcon)) {
					var dungeonDesc = Instantiate (dungeonTemplate);

					// The template's own Image is hidden; a copy of the world map's DungeonIcon is
					// inserted as the first child in its place.
					var imageTransform = dungeonDesc.transform.FindChild ("Image");
					imageTransform.gameObject.SetActive (false);

					dungeonDesc.transform.SetParent (icons.transform);

					var iconObject = Instantiate (dungeonIcon.gameObject);
					iconObject.transform.SetParent (dungeonDesc.transform);
					iconObject.transform.SetAsFirstSibling ();

					// Re-fetched from the copy, so Setup and friend portraits change the copy and
					// leave the world map's icon alone.
					dungeonIcon = iconObject.GetComponent <DungeonIcon> ();

					var area = worldMap.Iareas.Where(a => a.area == dungeon.area).First();
					dungeonIcon.Setup (playerData, gameConfig, area, dungeon, null);

					var friendProgress = UnitySingleton<WorldMapUI>.Instance.GetCachedFriendProgress ();
					if (friendProgress != null) {
						// Each friend whose non-null location names this exact area and dungeon
						// adds one portrait; the fb_id is used when present, otherwise gc_id.
						foreach (var friend in friendProgress.friends.Where(f => 
							f.location != null &&
							f.location.last_dungeon_finished != null &&
							f.location.last_dungeon_finished.area == dungeon.area &&
							f.location.last_dungeon_finished.dungeon == dungeon.dungeon)) {
							dungeonIcon.Social.ShowFriendPortrait (true);
							if (friend.fb_id != null) {
								dungeonIcon.Social.AddFriendPortrait (UserPortraitType.FACEBOOK, friend.fb_id);
							} else {
								dungeonIcon.Social.AddFriendPortrait (UserPortraitType.UNITY_SOCIAL_API, friend.gc_id);
							}
						}
					}

					// Label is area and dungeon joined by a dash, e.g. area 2, dungeon 5 gives
					// "2-5".
					dungeonDesc.transform.FindChild("Number").GetComponent<Text> ().text = dungeon.area + "-" + dungeon.dungeon;

					onHide.Enqueue (
						() => {
							// The closure captures this iteration's entry, so each queued action
							// destroys its own copy.
							Destroy (dungeonDesc);
						}
					);

					dungeonDesc.SetActive (true);
				}
			}

			gameObject.SetActive (true);
			IsVisible = true;
		}

		public void Hide ()
		{
			var rt = (RectTransform) gameObject.transform;
			rt.anchoredPosition = new Vector2(0, 0);

			gameObject.SetActive (false);

			// Destroys every entry queued since the last Hide, then empties the queue so they run
			// only once.
			foreach (var callback in onHide) {
				callback ();
			}
			onHide.Clear ();

			IsVisible = false;
		}

		void Awake ()
		{
			var rt = (RectTransform) gameObject.transform;
			rt.anchoredPosition = new Vector2(0, 0);

			UnitySingleton<SoulCircleInfo>.Instance.gameObject.SetActive (false);
			foreach (var button in dismiss) {
				button.onClick.AddListener (() => {
					Hide ();
				});
			}

			// The template stays inactive, so its copies start inactive and are switched on one by
			// one in Show.
			dungeonTemplate.SetActive (false);
		}

		void Update ()
		{
			if (Input.GetKeyDown (KeyCode.Escape)) {
				Hide ();
			}
		}
	}
}
