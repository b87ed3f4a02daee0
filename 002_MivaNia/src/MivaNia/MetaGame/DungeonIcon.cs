/*
 * A world-map button for one dungeon. The public Setup stores the player, config, area, dungeon
 * and enter callback, picks the icon set for the area, then refreshes the sprite and the social
 * overlay. A tap opens WorldMapPopup, which is given OnButtonClicked to call. That method enters
 * the dungeon if it is unlocked or locked entry is allowed, and tracks the first-time steps.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using DarkTonic.MasterAudio;

using MivaNia.Engine;
using MivaNia.Messages;
using MivaNia.Network;
using MivaNia.Util;
using MivaNia.Dungeon;

namespace MivaNia.MetaGame {
	[RequireComponent(typeof(Button))]
	[RequireComponent(typeof(Image))]
	public class DungeonIcon : MonoBehaviour {

		public GameObject socialIconsPrefab;

		IWorldMapDungeon dungeon;
		IWorldMapArea area;

		DungeonIconSet iconSet;
		DungeonIconSocial socialIcons;
		DungeonLeaderboard leaderboard;

		Action<IWorldMapDungeon> onEnterAction;

		IGameConfig gameConfig;
		IPlayerData playerData;

		public DungeonIconSocial Social { get { return this.socialIcons; } }

		public void Setup(
			IPlayerData player,
			IGameConfig config,
			IWorldMapArea area,
			IWorldMapDungeon dungeon,
			Action<IWorldMapDungeon> onEnter) {
			
			gameConfig = config;
			playerData = player;
			onEnterAction = onEnter;

			this.dungeon = dungeon;
			this.area = area;
			// The icon set is chosen by area number and is needed by the private Setup and
			// OnIconTapped.
			iconSet = WorldMapUI.Instance.GetIconSet(area.area);

			Setup();
		}

		public void SetLeaderboard(DungeonLeaderboard lb) {
			leaderboard = lb;
		}

		public void HideIfNotSetup() {
			// A null dungeon means Setup was never called for this icon.
			if (dungeon == null) {
				this.gameObject.Hide();
			}
		}

		void Awake() {
			this.GetComponent<Button>().onClick.AddListener(this.OnIconTapped);
		}

		void Setup() {
			this.GetComponent<Image>().sprite = iconSet.GetDungeonIcon(dungeon);
			// The overlay is created from the prefab once and reused when Setup is called again.
			if (socialIcons == null) {
				this.socialIcons = Instantiate(socialIconsPrefab).GetComponent<DungeonIconSocial>();
				RectTransform t = (RectTransform)socialIcons.transform;
				t.SetParent(this.transform);
				t.localScale = Vector3.one;
				t.anchoredPosition = Vector3.zero;
			}
			
			// Every indicator is cleared first, so a repeated Setup leaves none stale from the
			// previous state.
			socialIcons.ShowFriendPortrait(false);
			socialIcons.ShowGoldDrop(false, null);
			socialIcons.ShowSalesman(false);
			socialIcons.ShowTent(false);
			socialIcons.ShowTombstone(false);
			// Souls show only for an unlocked dungeon with a non-ghost race that is partly
			// collected. For example, 3 of 5 souls shows the indicator, while 0 or 5 of 5 does
			// not.
			var displaySouls = dungeon.state != WorldMapDungeonState.locked &&
						dungeon.Imonsters.Where(race => race != "ghost" &&
									playerData.SoulsCollected(race, gameConfig) > 0 && !playerData.AllSoulsCollected(race, gameConfig)).Any();
			socialIcons.ShowSoulIndicator(displaySouls);			
			// Inhabitants take priority: the tombstone appears only when there are ghosts and no
			// inhabitants.
			if (dungeon.Iinhabitants.Any()) {
				socialIcons.ShowTent(true);
			} else if (dungeon.Ighosts.Any()) {
				socialIcons.ShowTombstone(true);
			}
		}


		void OnIconTapped() {

			if (area.area == 1 && dungeon.dungeon == 1) {
				Tracking.Instance.FTUE("worldmap_tap_dungeon1");
			}

			// Passing onEnterAction != null tells the popup whether entering is possible from this
			// icon.
			WorldMapPopup.Instance.Open(playerData, gameConfig, area, dungeon, iconSet.GetDungeonIcon(dungeon), leaderboard,
			                            onEnterAction != null, this.OnButtonClicked);
			MasterAudio.PlaySoundAndForget("UITap", 1.0f);
		}

		void OnButtonClicked() {
			// Locked dungeons can be entered only when WorldMapUI.CanEnterLockedDungeons is set.
			if (WorldMapUI.CanEnterLockedDungeons
			    || dungeon.state != WorldMapDungeonState.locked) {
			    // Tracking
			    if (area.area == 1)
			    {
				    // DU1 -> Beginners forest
				    if (dungeon.dungeon == 1)
				    {
					    Tracking.Instance.FTUE("worldmap_enter_dungeon1");
				    }
				    // DU2 -> Gobbo infested ruins
				    else if (dungeon.dungeon == 2)
				    {
					    Tracking.Instance.FTUE("worldmap_enter_dungeon2");
				    }
			    }
				// Enters through the caller's callback, then records this dungeon as the last
				// visited.
				onEnterAction(dungeon);
				WorldMapUI.CacheLastVisitedDungeon(dungeon);
			}
		}
	}
}
