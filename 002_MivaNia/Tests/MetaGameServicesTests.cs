/*
 * Tests the client services that run beside the screens: recap, achievements, local notifications,
 * localized texts, exception reporting and corner-tap cheats. Each test starts its own scene,
 * because some need options at start or a second scene. The social platform is global, so SetUp
 * saves it and TearDown restores it before disposing the scene, which fails the test on any
 * frame-loop exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Area730.Notifications;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using MivaNia.Messages;
using MivaNia.MetaGame;
using MivaNia.Util;

namespace MivaNia.Client.Tests
{
	/// <summary>
	/// The client services beside the screens: recap, achievements, local notifications, texts and
	/// locale, error reporting and the garage's cheats, against the stand-in server.
	/// </summary>
	[TestFixture]
	public class MetaGameServicesTests
	{
		MetaGameScene scene;
		ISocialPlatform platform;

		[SetUp]
		public void SetUp() { platform = Social.Active; }

		[TearDown]
		public void TearDown()
		{
			Social.Active = platform;
			scene.Dispose();
		}

		/// <summary>
		/// A social platform the player is signed in to, which takes every achievement reported.
		/// </summary>
		class SignedInPlatform : ISocialPlatform, ILocalUser
		{
			/// <summary>
			/// Collects every achievement ID reported; each callback is answered at once with
			/// success, so reporting completes within the same call.
			/// </summary>
			public List<string> Reported = new List<string>();
			public ILocalUser localUser { get { return this; } }
			public string userName { get { return "Player"; } }
			public string id { get { return "gc-1"; } }
			public bool authenticated { get { return true; } }
			public IUserProfile[] friends { get { return new IUserProfile[0]; } }
			public void Authenticate(Action<bool> callback) { callback(true); }
			public void LoadFriends(Action<bool> callback) { callback(true); }
			public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { callback(new IUserProfile[0]); }
			public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Reported.Add(achievementID); callback(true); }
		}

		[Test]
		public void RecapShowsWhatHappenedWhileAwayUntilDismissed()
		{
			scene = MetaGameScene.Start(fakeRecapEvents: true);
			RecapScreen recap = RecapScreen.Instance;
			Assert.IsTrue(recap.gameObject.activeSelf);
			Assert.AreEqual("While you were away", recap.title.text);
			// Reads every text under the entries' parent; the subset check lets other texts be
			// present beside the three expected rows.
			var rows = recap.entryTemplate.transform.parent.GetComponentsInChildren<Text>().Select(t => t.text).ToList();
			CollectionAssert.IsSubsetOf(new[] { "A friend gave you energy.", "A friend passed you.", "A friend defeated your ghost." }, rows);

			// Dismissing sends the clear request to the server and hides the screen.
			scene.Click(recap.dismiss[0]);
			scene.Settle();
			StringAssert.Contains("S2C_ClearRecapEvents", scene.ServerLog);
			Assert.IsFalse(recap.gameObject.activeSelf);
		}

		[Test]
		public void AchievementsAreReportedOnceSignedIn()
		{
			scene = MetaGameScene.Start();
			scene.PlayedADungeon("hero1", 100);
			// Without a signed-in platform, the same run unlocks nothing.
			Assert.IsFalse(scene.Player.Iunlocked_achievements.Any());

			// A new scene on a new server repeats the run with the signed-in platform; the
			// achievement is then both reported and stored, and the platform user's id becomes the
			// player's gc_id.
			scene.Dispose();
			var signedIn = new SignedInPlatform();
			Social.Active = signedIn;
			scene = MetaGameScene.Start();
			scene.PlayedADungeon("hero1", 100);

			CollectionAssert.Contains(signedIn.Reported, "YOUR_FORGOT_POTIONS_ACHIEVEMENT_ID");
			CollectionAssert.Contains(scene.Player.Iunlocked_achievements.ToList(), "YOUR_FORGOT_POTIONS_ACHIEVEMENT_ID");
			Assert.AreEqual("gc-1", scene.Player.Isocial.gc_id);
		}

		[Test]
		public void RemindersAreScheduledForATraitUpgradeAndForLives()
		{
			scene = MetaGameScene.Start();
			scene.Cheat(new C2S_Cheat { hero_id = "hero1", xp = 100, lives = -5 });
			scene.Click(scene.Garage.upgradeTraitButton);
			scene.Click(scene.Garage.upgradeSelection.brainsButton);
			scene.Click(scene.Garage.upgradeSelection.confirmDialog.confirm);
			scene.Settle();

			Notification training = AndroidNotifications.Scheduled.First(n => n.Id == 1);
			Assert.AreEqual("Knight finished training Brains.", training.Body);
			// The delay is in milliseconds, so the training reminder is due in 55 to 60 seconds.
			Assert.That(training.DelayMs, Is.InRange(55000, 60000));
			// The cheat emptied the lives, so a second reminder, id 2, announces them full.
			Notification lives = AndroidNotifications.Scheduled.First(n => n.Id == 2);
			Assert.AreEqual("Lives full", lives.Title);
		}

		[Test]
		public void TextsComeInTheSelectedLocaleAndFollowItsChanges()
		{
			scene = MetaGameScene.Start();
			Assert.AreEqual("en", L10N.GetCurrentLocale());
			StringAssert.Contains("C2S_LocaleSelected", scene.ServerLog);
			// The argument is formatted into the text; an unknown key comes back as itself.
			Assert.AreEqual("Unlocks at level 3", L10N.GetText("shop.dialog.locked", 3));
			Assert.AreEqual("no.such.key", L10N.GetText("no.such.key"));
			var label = UnityHost.LoadScene<SetTextFromL10N>(arrange: t => t.key = "herogarage.title").GetComponent<Text>();
			Assert.AreEqual("Hero Garage", label.text);

			// The label is spoiled and the English localization's hash changed, so the config
			// update must fetch the texts again and rewrite the label.
			label.text = "stale";
			var config = (GameConfig)scene.Main.GameConfig;
			config.localizations.First(l => l.locale == "en").hash = "changed";
			scene.Main.GameEngine.UpdateConfig(config);
			scene.Settle();
			// Splitting on the request marker gives one piece more than its count: two fetches,
			// one at start and one after the change.
			Assert.AreEqual(2, scene.ServerLog.Split(new[] { "<- C2S_L10N" }, StringSplitOptions.None).Length - 1);
			Assert.AreEqual("Hero Garage", label.text);
		}

		[Test]
		public void ClientExceptionsAreReportedToTheServer()
		{
			scene = MetaGameScene.Start();
			Debug.LogException(new InvalidOperationException("boom"));

			Assert.IsTrue(scene.RunUntil(() => scene.ServerLog.Contains("client error: InvalidOperationException: boom")));
			// The exception was logged on purpose, so it is cleared before Dispose checks the set.
			scene.Exceptions.Clear();
		}

		[Test]
		public void CornerTapsCheatGoldAndResetTheProgress()
		{
			scene = MetaGameScene.Start();
			// Four taps in the left corner add 1000 gold: 50 becomes 1050.
			Tap(0, 0, 0, 0);
			scene.Settle();
			Assert.AreEqual(1050, scene.Player.gold);

			// This left and right pattern resets the progress: gold is back to the new player's 50
			// and the story flag is gone from PlayerPrefs.
			Tap(0, 0, 1, 1, 0, 1, 0, 1);
			scene.Settle();
			Assert.AreEqual(50, scene.Player.gold);
			Assert.IsFalse(PlayerPrefs.HasKey(Main.CreatePlayerPrefsKey("story")));
		}

		/// <summary>
		/// Taps in the screen's top corners, left (0) or right (1), one a frame.
		/// </summary>
		static void Tap(params int[] corners)
		{
			foreach (int corner in corners) {
				// Unity's screen y grows upward, so height - 10 is 10 pixels below the top;
				// running a frame after each press keeps the taps apart.
				Input.PressMouseButton(new Vector3(corner == 0 ? 10 : Screen.width - 10, Screen.height - 10));
				UnityHost.RunFrame();
			}
		}
	}
}
