/*
 * Rebuilds the Android local notifications from the current player state. Resuming the app,
 * UpdateAll and a player data update event only set shouldUpdate; the next Update clears all
 * notifications and then schedules fresh ones, so several triggers in one frame cause a single
 * rebuild. Scheduling needs localizations, Main and its GameEngine; if any is missing, the clear
 * still happens but nothing new is scheduled. Notifications exist for a pending trait upgrade, for
 * a hero at zero energy and for zero lives.
 */
using System;

using UnityEngine;

using MivaNia.Messages;
using MivaNia.Engine;

using Area730.Notifications;


namespace MivaNia.Util {
	public class LocalNotifications : MonoBehaviour, IGameEventHandler {
		
		public static LocalNotifications Instance {get; private set;}
		
		#region Notification IDs
		
		/// <summary>
		/// There is one id per notification kind, so every hero shares ID_TRAIT_UPGRADE_READY and
		/// ID_ENERGY_FULL.
		/// </summary>
		const int ID_TRAIT_UPGRADE_READY = 1;
		const int ID_LIVES_FULL = 2;
		const int ID_ENERGY_FULL = 3;
		
		#endregion
		
		bool shouldUpdate = false;
		
		void Awake () {
			Instance = this;
		}

		void OnApplicationPause (bool isPaused) {
			// Only resuming, not pausing, requests a rebuild.
			if (isPaused == false)
				shouldUpdate = true;
		}

		void Update () {
			if (shouldUpdate) {

				shouldUpdate = false;

				// The clear comes before scheduling so entries for states that no longer hold do
				// not remain.
				ClearNotifications ();
				UpdateNotifications ();
			}
		}

		void UpdateNotifications () {
			
			if (L10N.Instance.LocalizationsAvailable == false) return;
			if (Main.Instance == null) return;
			if (Main.Instance.GameEngine == null) return;
			
			var config = Main.Instance.GameConfig;
			var playerData = Main.Instance.GameEngine.PlayerData;
			var vars = config.Ivariables;

			foreach (var hero in playerData.Ihero_progress) {

				var heroName = L10N.GetText (hero.id);

				if (hero.Itrait_upgrade != null) {
					
					// The delay is the seconds left until complete_at, converted to milliseconds;
					// for example, 90 s left gives 90000 ms, and a time already past clamps to 0
					// and is skipped below.
					var delay = Math.Max(0L, hero.Itrait_upgrade.complete_at - ClientTimeUtils.CurrentSecondsSinceEpoch) * 1000L; // ms
					
					if (delay > 0) {
						
						var trait = hero.Itrait_upgrade.trait;
						var traitKey = string.Format ("levelup.trait.{0}", trait);
						var traitName = L10N.GetText (traitKey);
						
						Schedule (ID_TRAIT_UPGRADE_READY, L10N.GetText ("local.notification.trait_upgrade.title", heroName, traitName), L10N.GetText("local.notification.trait_upgrade.body", heroName, traitName), delay, 1);
					}
				}
				
				if (hero.energy == 0) {
					// Reached only at zero energy, so this is initial_energy times seconds per
					// unit in milliseconds; for example, 5 units at 60 s gives 300000 ms.
					var diff = (vars.initial_energy - hero.energy) * vars.energy_replenishment_seconds_per_unit * 1000; // ms
					if (diff > 0)
						Schedule (ID_ENERGY_FULL, L10N.GetText ("local.notification.energy_full.title", heroName), L10N.GetText("local.notification.energy_full.body", heroName), diff, 1);
				}

			}

			if (playerData.lives == 0) {
				var toFill = vars.max_lives - playerData.lives;
				// Since lives is 0 here, toFill equals max_lives; for example, 5 lives at 600 s
				// each gives 3000000 ms.
				var diff = vars.life_regen_time_seconds * toFill * 1000; // ms
			
				Schedule (ID_LIVES_FULL, L10N.GetText ("local.notification.lives_full.title"), L10N.GetText("local.notification.lives_full.body"), diff, 1);
			}
		}

		void ClearNotifications () {
			ClearAndroidNotifications ();
		}

		void Schedule (int id, string title, string body, long delayMs, int badgeCount) {
			// Scheduling goes only to the Android path.
			ScheduleAndroid (id, title, body, delayMs);
		}
		
		void ClearAndroidNotifications () {

			AndroidNotifications.clearAll ();
			AndroidNotifications.cancelAll ();
		}
		
		void ScheduleAndroid (int id, string title, string body, long delayMs) {

			var builder = new NotificationBuilder (id, title, body);
			// The builder takes the delay in milliseconds, matching the values computed above.
			builder.setDelay (delayMs);

			AndroidNotifications.scheduleNotification (builder.build ());
		}

		public void UpdateAll () {
			shouldUpdate = true;
		}

		public void HandleEvent (GamePlayerDataUpdatedEvent eventData) {
			shouldUpdate = true;
		}


	}
}
