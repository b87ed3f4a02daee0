using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using NUnit.Framework;
using TorvaRio.Math;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MivaNia.Dungeon;
using MivaNia.Messages;
using MivaNia.MetaGame;

namespace MivaNia.Client.Tests
{
	/// <summary>
	/// The dungeon jobs as a player drives them: swipes, taps, drags and the dialogs' buttons on
	/// the dungeon screens, the shared library's dungeon behind them and the stand-in server.
	/// </summary>
	[TestFixture]
	public class DungeonTests
	{
		DungeonScene scene;

		Stage Stage { get { return scene.Stage; } }
		Hero Hero { get { return scene.Hero; } }
		Dock Dock { get { return scene.View.dock; } }
		Dialogs Dialogs { get { return scene.View.dialogs; } }

		[TearDown]
		public void TearDown()
		{
			DungeonScene done = scene;
			scene = null;
			if (done != null)
				done.Dispose();
		}

		static Dictionary<char, string> Items(params string[] pairs)
		{
			return pairs.ToDictionary(p => p[0], p => p.Substring(2));
		}

		[Test]
		public void EntersFromWorldMapAndMovesBySwipeButNotIntoWall()
		{
			scene = DungeonScene.Enter(null, DungeonScene.Map("#######", "#h...x#", "#######"));
			// The description came from the server, which took a life for the run.
			Assert.AreEqual(1, scene.LoggedRequests("C2S_EnterDungeon"));
			Assert.AreEqual(4, scene.Player.lives);
			Assert.AreEqual(new IntVec2(1, 1), Hero.Position);
			Assert.AreEqual(Hero.Position, Vector2Tile(scene.Anim(Hero).transform.localPosition));

			scene.Swipe(Direction.E);
			Assert.AreEqual(new IntVec2(2, 1), Hero.Position);
			Assert.AreEqual(49, Hero.Energy);
			Assert.AreEqual("49", Dock.energyText.text);

			scene.Swipe(Direction.N);
			Assert.AreEqual(new IntVec2(2, 1), Hero.Position, "walked into the wall");
			Assert.AreEqual(49, Hero.Energy);

			// Held, the swipe goes on stepping until it is let go.
			scene.Swipe(Direction.E, 40);
			Assert.AreEqual(new IntVec2(5, 1), Hero.Position);
			Assert.IsTrue(scene.View.goDownButton.gameObject.activeSelf, "the exit is reached");
		}

		[Test]
		public void DoorsOpenUnlockWithPickedUpKeyAndArePicked()
		{
			scene = DungeonScene.Enter(null, DungeonScene.Map(Items("k key1"), "##########", "#hk+.L.Lx#", "##########"));
			Func<int, Door> door = x => Stage.GetDoorAt(new IntVec2(x, 1));

			// The key is found on the next tile; a tap on the hero lists it, and it is dragged
			// into the backpack.
			scene.Swipe(Direction.E);
			Assert.IsTrue(Dialogs.itemsFoundIndicator.IsOpen);
			scene.Tap(Hero.Position);
			Assert.IsTrue(Dialogs.itemsFound.IsOpen);
			scene.DragToSlot(FoundItem(0), Dock.inventory.items[2]);
			Assert.IsTrue(Hero.HasKey());
			Assert.IsFalse(Dialogs.itemsFound.IsOpen);

			// The closed door opens when walked into.
			scene.Swipe(Direction.E);
			Assert.AreEqual(DoorState.Open, door(3).State);
			Assert.AreEqual(new IntVec2(2, 1), Hero.Position);

			// The key unlocks the first locked door and is used up; its lock goes away.
			scene.Swipe(Direction.E);
			scene.Swipe(Direction.E);
			DoorAnimator locked = DoorView(5);
			Assert.IsTrue(locked.lockRenderer.gameObject.activeSelf);
			scene.Swipe(Direction.E);
			Assert.AreEqual(DoorState.Unlocked, door(5).State);
			Assert.IsFalse(locked.lockRenderer.gameObject.activeSelf);
			Assert.IsFalse(Hero.HasKey());

			// Without a key the second lock is picked, a little each try, with the meter shown.
			for (int i = 0; i < 3; i++)
				scene.Swipe(Direction.E);
			Assert.AreEqual(new IntVec2(6, 1), Hero.Position);
			scene.Swipe(Direction.E);
			Assert.AreEqual(DoorState.Locked, door(7).State);
			Assert.IsTrue(DoorView(7).lockPickMeter.gameObject.activeSelf);
			for (int i = 0; i < 10 && door(7).State == DoorState.Locked; i++)
				scene.Swipe(Direction.E);
			Assert.AreEqual(DoorState.Unlocked, door(7).State);
		}

		[Test]
		public void FightsWithBladeBowAndSpellAndShowsMonsterState()
		{
			scene = DungeonScene.Enter(null, DungeonScene.Map("###T###", "#.....#", "#hr.o.#", "#....x#", "#######"));
			Monster rat = scene.Monster("rat"), orc = scene.Monster("orc");

			// Melee: walking into the rat kills it, and its sprite goes once it has died.
			scene.Swipe(Direction.E);
			Assert.LessOrEqual(rat.HP, 0);
			Assert.AreEqual(new IntVec2(1, 2), Hero.Position);
			scene.Frames(40);
			Assert.IsFalse(scene.Anim(rat).gameObject.activeSelf, "dead rat shown");
			Assert.AreEqual("The rat dies.", scene.View.gameViewConsole.itemPrefab.GetComponent<ConsoleItem>().text.text);

			// Shoot: the orc is marked as in range; a tap on it shows its info with a shoot button.
			ActorAnimator orcView = scene.Anim(orc);
			int hp = orc.HP;
			Assert.IsTrue(orcView.inRangeIndicator.activeSelf);
			scene.Tap(orc.Position);
			Assert.IsTrue(Dialogs.actorInfo.IsOpen);
			Assert.IsTrue(Dialogs.actorInfo.shootButton.gameObject.activeSelf);
			Dialogs.actorInfo.shootButton.onClick.Invoke();
			scene.Frames(12);
			Assert.IsFalse(Dialogs.actorInfo.IsOpen);
			Assert.AreEqual(9, Hero.RangedAmmo);
			Assert.Less(orc.HP, hp);
			Assert.AreEqual(AttackResult.Hit, scene.Events.OfType<StageActorShotEvent>().Single().result);
			// The orc attacks, and its sprite shows it.
			Assert.AreEqual(MonsterActionState.Attack, orc.MonsterState.ActionState);
			Assert.IsTrue(orcView.activeIndicator.activeSelf);

			// Spell: the fireball is dragged from the spells onto the orc.
			hp = orc.HP;
			scene.DragFromSlot(Dock.spells, 0, orc.Position);
			var cast = scene.Events.OfType<StageActorCastSpellOnActorEvent>().Single();
			Assert.AreSame(orc, cast.target);
			Assert.Greater(Hero.SpellCooldown, 0);
			if (cast.result == SpellCastResult.Success)
				Assert.Less(orc.HP, hp);
		}

		[Test]
		public void PicksUpDropsAndUsesItemsOnSelfActorAndArea()
		{
			scene = DungeonScene.Enter(null, DungeonScene.Map(Items("p potion1"), "###T###", "#....o#", "#hp.r.#", "#....x#", "#######"));
			Monster rat = scene.Monster("rat"), orc = scene.Monster("orc");
			var here = new IntVec2(2, 2);

			// A potion found on the floor, listed by a tap on the hero, will not go into a
			// weapon slot but goes into the backpack.
			scene.Swipe(Direction.E);
			scene.Tap(here);
			scene.DragToSlot(FoundItem(0), Dock.weapons.items[0]);
			Assert.IsTrue(Hero.Items.IsSlotEmpty(2));
			Assert.AreEqual(1, Stage.GetItemsAt(here).Count());
			scene.DragToSlot(FoundItem(0), Dock.inventory.items[2]);
			Assert.AreEqual("potion1", Hero.Items.Get(2).Id);
			Assert.IsEmpty(Stage.GetItemsAt(here));

			// Dragged onto the wall, it lands on the last free tile before it.
			scene.DragFromSlot(Dock.inventory, 2, new IntVec2(2, 4));
			Assert.IsTrue(Hero.Items.IsSlotEmpty(2));
			Assert.AreEqual("potion1", Stage.GetItemsAt(new IntVec2(2, 3)).Single().ItemId);

			// Self: the wounded hero drinks the other potion by dragging it onto himself.
			Hero.HP = 5;
			scene.DragFromSlot(Dock.inventory, 0, here);
			Assert.AreEqual(15, Hero.HP);
			Assert.IsTrue(Hero.Items.IsSlotEmpty(0));

			// Actor: the poison dragged onto the orc poisons it.
			scene.DragFromSlot(Dock.inventory, 3, orc.Position);
			Assert.IsTrue(orc.IsPoisoned());
			Assert.IsTrue(scene.Anim(orc).poisonedIndicator.activeSelf);

			// Area: the bomb dragged onto the rat blows it up.
			scene.DragFromSlot(Dock.inventory, 1, rat.Position);
			CollectionAssert.Contains(scene.Events.OfType<StageBombExplodedEvent>().Single().targetActors, rat);
			Assert.LessOrEqual(rat.HP, 0);
			Assert.IsTrue(Hero.Items.IsSlotEmpty(1));
		}

		[Test]
		public void GrabsTorchAndShowsMapAndCompass()
		{
			scene = DungeonScene.Enter(player => {
				var items = DungeonScene.HeroOf(player)["equipped_items"].AsArray();
				items.Add(JsonNode.Parse(@"{ ""item"": { ""id"": ""compass1"" }, ""slot_type"": ""backpack"", ""slot_index"": 2 }"));
				items.Add(JsonNode.Parse(@"{ ""item"": { ""id"": ""map1"" }, ""slot_type"": ""backpack"", ""slot_index"": 3 }"));
			}, DungeonScene.Map("#T####", "#h...#", "#...x#", "######"));

			// Carried, the compass points at the exit and the map has its button.
			Assert.IsTrue(scene.View.topHud.compass.gameObject.activeSelf);
			Assert.AreEqual(360 + Mathf.Atan2(-1, 3) * Mathf.Rad2Deg, scene.View.topHud.compass.compassArrow.eulerAngles.z, 0.01);
			scene.View.topHud.mapButton.onClick.Invoke();
			Assert.IsTrue(Dialogs.mapPopup.IsOpen);
			Assert.Greater(Dialogs.mapPopup.mapRect.childCount, 0);
			Dialogs.mapPopup.bgButton.onClick.Invoke();

			// The torch on the wall beside the hero gets a grab button; its dialog's torch is
			// dragged into the first weapon slot, where it replaces the bow.
			Assert.IsTrue(scene.View.torchButtons.IsGrabActive);
			Assert.IsFalse(Hero.HasTorch());
			scene.View.torchButtons.grabNorth.onClick.Invoke();
			Assert.IsTrue(Dialogs.torchFound.IsOpen);
			scene.DragToSlot(Dialogs.torchFound.item, Dock.weapons.items[0]);
			Assert.IsTrue(Hero.HasTorch());
			Assert.AreEqual("torch1", Hero.Weapons.Get(0).Id);
			Assert.AreEqual("bow1", Stage.GetItemsAt(Hero.Position).Single().ItemId);
			Assert.AreEqual(Tile.EmptyTorchS, Stage.Map.Get(new IntVec2(1, 3)));
			Assert.IsTrue(scene.Anim(Hero).heldTorch.activeSelf);
			Assert.IsFalse(scene.View.torchButtons.IsGrabActive);
		}

		[Test]
		public void CampsWhenOutOfEnergyAndBuysItBackWithGems()
		{
			scene = DungeonScene.Enter(player => {
				DungeonScene.HeroOf(player)["energy"] = 1;
				// The camping tutorial is still to come, so the refill is not the free first one.
				player["completed_tutorials"] = (1 << (int)Tutorial.camping) - 1;
			}, DungeonScene.Map("#####", "#h.x#", "#####"));

			// The last energy goes on a step; the hero camps in the tent, and the server hears of it.
			scene.Swipe(Direction.E);
			Assert.AreEqual(0, Hero.Energy);
			Assert.Greater(Hero.CampingStartedAt, 0);
			Assert.IsTrue(scene.View.tentObject.gameObject.activeSelf);
			Assert.IsTrue(scene.View.topHudWhenCamping.gameObject.activeSelf);
			Assert.AreEqual("20", scene.View.topHudWhenCamping.gemsText.text);
			Assert.IsTrue(Dialogs.campingIndicator.IsOpen);
			Assert.IsTrue(scene.RunUntil(() => scene.LoggedRequests("C2S_StartCamping") == 1, 5));

			// The speed-up fills the energy for gems and wakes the hero, also one idle for longer than
			// camping's initial delay (half a minute), as after a while in the tent.
			Hero.LastActionPerformedAt -= 60;
			Dialogs.campingIndicator.speedUpButton.onClick.Invoke();
			scene.Frames(12);
			Assert.AreEqual(Hero.MaxEnergy, Hero.Energy);
			Assert.AreEqual(10, Hero.Gems);
			Assert.AreEqual(0, Hero.CampingStartedAt);
			Assert.IsFalse(scene.View.tentObject.gameObject.activeSelf);
			Assert.IsFalse(scene.View.topHudWhenCamping.gameObject.activeSelf);
			Assert.IsTrue(scene.RunUntil(() => scene.LoggedRequests("C2S_StopCamping") == 1, 5));
			scene.Swipe(Direction.E);
			Assert.AreEqual(new IntVec2(3, 1), Hero.Position);
		}

		[Test]
		public void CompletesStageAndGoesOnToTheNext()
		{
			scene = DungeonScene.Enter(null, DungeonScene.Map("#####", "#h.x#", "#####"), DungeonScene.Map("######", "#.h.x#", "######"));
			Stage first = Stage;
			scene.Swipe(Direction.E);
			scene.Swipe(Direction.E);

			scene.GoDown();
			var done = scene.Events.OfType<ShowStageCompletedScreenEvent>().Single();
			Assert.AreEqual(new[] { 1, 2 }, new[] { done.completedStageIndex, done.dungeonStageCount });
			Assert.AreEqual(done.finishedXp + done.goldXp + done.exploreXp + done.monsterXp, Hero.XP);
			Assert.IsTrue(scene.RunUntil(() => Stage != null && Stage.DepthInDungeon == 2, 5));
			Assert.AreNotSame(first, Stage);
			Assert.AreEqual(new IntVec2(2, 1), Hero.Position);
			Assert.IsTrue(scene.View.canvas.enabled);
			scene.Swipe(Direction.E);
			Assert.AreEqual(new IntVec2(3, 1), Hero.Position);
		}

		[Test]
		public void CompletesDungeonAndTakesRewardsBackToGarage()
		{
			// Dungeon 1-2, past the first, in an area whose soul circle takes rats; the hero is 10 xp
			// short of level 2, which brings new items to the shop.
			scene = DungeonScene.Enter(2, player => {
				DungeonScene.HeroOf(player)["xp"] = 90;
				player["soul_circles"] = JsonNode.Parse(@"[ { ""area"": 1, ""counters"": [] } ]");
			}, DungeonScene.Map(Items("g gold1"), "######", "#hrgx#", "######"));
			scene.Swipe(Direction.E);
			scene.Swipe(Direction.E);
			scene.Swipe(Direction.E);
			scene.Swipe(Direction.E);
			Assert.AreEqual(new IntVec2(4, 1), Hero.Position);
			Assert.Greater(Hero.Gold, 50);

			scene.GoDown();
			Assert.IsTrue(scene.RunUntil(() => scene.View.dungeonCompleteScreen.gameObject.activeSelf, 5));
			var shown = scene.Events.OfType<ShowDungeonCompletedScreenEvent>().Single();
			Assert.AreEqual(3, DungeonUtil.CountCrowns(shown));
			Assert.IsTrue(scene.View.dungeonCompleteScreen.crowns.All(c => c.activeSelf));
			Assert.AreEqual("100%", scene.View.dungeonCompleteScreen.percentageText.text);
			// Once the screen has opened, a tap leaves the dungeon.
			DungeonCompleteView screen = scene.View.dungeonCompleteScreen;
			Assert.IsTrue(scene.RunUntil(() => { if (screen.gameObject.activeSelf) screen.Esc(); return scene.ExitResponse != null; }, 5), "no exit answer");

			// The server has the run's result: the dungeon finished with its crowns, the hero's xp
			// and the gold; the engine takes the answer back to the garage, and the run's save is gone.
			var exit = scene.Events.OfType<DungeonExitedEvent>().Single();
			Assert.IsTrue(exit.survived);
			Assert.AreEqual(1, scene.LoggedRequests("C2S_ExitDungeon"));
			PlayerData player = scene.ExitResponse.player;
			var progress = player.world_progress.Single(d => d.area == 1 && d.dungeon == 2);
			Assert.AreEqual(WorldMapDungeonState.finished, progress.state);
			Assert.AreEqual(3, progress.crowns);
			Assert.AreEqual(exit.xp, player.hero_progress[0].xp);
			Assert.AreEqual(exit.gold, player.gold);
			Assert.AreEqual(5, player.lives);
			Assert.IsTrue(scene.RunUntil(() => scene.Events.OfType<MivaNia.MetaGame.HeroGarageStartEvent>().Any(e => e.DungeonExitObject != null), 5));
			Assert.IsFalse(PlayerPrefs.HasKey(Main.SaveGameKey));

			// The garage shows the rat's soul in the circle, the rewards counting up to the level-up,
			// and the new items of level 2; then the server's gold and level.
			Assert.IsTrue(scene.RunUntil(() => SoulCircleDialog.Instance.IsVisible), "no soul circle");
			scene.Click(SoulCircleDialog.Instance.backButton);
			MetaGameUI ui = scene.UI;
			Assert.IsTrue(scene.RunUntil(() => ui.dungeonRewardsDialog.IsRunning));
			Assert.IsTrue(scene.RunUntil(() => ui.levelUp.gameObject.activeSelf), "no level-up");
			Assert.AreEqual("2", ui.levelUp.level.text);
			// The dialog stays up a few seconds before a tap closes it.
			UnityHost.RunFrames(240);
			Tap(ui.levelUp);
			Assert.IsTrue(ui.newItems.gameObject.activeSelf);
			UnityHost.RunFrames(40);
			scene.Click(ui.newItems.dismissButtons[0]);
			Assert.IsTrue(scene.RunUntil(() => !ui.inputBlocker.activeSelf));
			Assert.AreEqual("2", scene.Garage.levelValue.text);
			Assert.AreEqual(player.gold.ToString(), ui.statusBar.transform.Find("Gold/Amount").GetComponent<Text>().text);
		}

		[Test]
		public void AChestBroughtHomeIsShownOpenedAndClosedInTheGarage()
		{
			scene = DungeonScene.Enter(null, DungeonScene.Map(Items("c chest1"), "#####", "#hcx#", "#####"));
			scene.Swipe(Direction.E);
			scene.Swipe(Direction.E);
			Assert.IsTrue(Hero.HasChest);
			scene.GoDown();
			DungeonCompleteView screen = scene.View.dungeonCompleteScreen;
			Assert.IsTrue(scene.RunUntil(() => { if (screen.gameObject.activeSelf) screen.Esc(); return scene.ExitResponse != null; }), "no exit answer");

			// The chest falls in; a tap opens it, which tells of its new item, and a tap closes it.
			var chest = scene.UI.chestDialog;
			Assert.IsTrue(scene.RunUntil(() => chest.gameObject.activeSelf), "no chest");
			Assert.AreEqual(scene.ExitResponse.received_chest_item, chest.itemIcon.itemId);
			Tap(chest);
			Assert.IsTrue(scene.RunUntil(() => chest.itemIsNewDialog.activeSelf), "not opened");
			Tap(chest);
			Assert.IsFalse(chest.gameObject.activeSelf);

			// The rewards follow; once they are dismissed the garage takes input again.
			var rewards = scene.UI.dungeonRewardsDialog;
			Assert.IsTrue(scene.RunUntil(() => rewards.gameObject.activeSelf), "no rewards");
			Assert.IsTrue(scene.RunUntil(() => { Tap(rewards); return !scene.UI.inputBlocker.activeSelf; }), "garage blocked");
		}

		static void Tap(Component target)
		{
			((IPointerClickHandler)target).OnPointerClick(new PointerEventData(EventSystem.current));
		}

		[TestCase(true)]
		[TestCase(false)]
		public void DeadHeroIsRevivedOrGivesUp(bool revive)
		{
			scene = DungeonScene.Enter(player => DungeonScene.HeroOf(player)["agility"] = 0, DungeonScene.Map("###T####", "#....o.#", "#hb...x#", "#......#", "########"));
			DeathScreen deathScreen = scene.View.deathScreen;

			// The brute next door strikes the waiting hero down, while the orc comes nearer.
			for (int i = 0; i < 10 && Hero.HP > 0; i++) {
				Dock.skipTurnButton.onClick.Invoke();
				scene.Frames(12);
			}
			Assert.LessOrEqual(Hero.HP, 0);
			Assert.IsTrue(Dialogs.deathOverlay.gameObject.activeSelf);
			Assert.IsTrue(PlayerPrefs.HasKey(Main.SaveGameKey), "the death is saved at once");

			// A tap on the overlay, after its short guard, brings the death screen.
			scene.Frames(70);
			Dialogs.deathOverlay.bgButton.onClick.Invoke();
			Assert.IsTrue(deathScreen.gameObject.activeSelf);
			Assert.IsFalse(scene.View.gameObject.activeSelf);
			Assert.AreEqual("brute", deathScreen.deathReasonText.text);
			Assert.AreEqual("0", deathScreen.reviveCostText.text);

			if (revive) {
				// The first revive is free; the server hears of it, and once the revive animation
				// ends the hero is back in a rage.
				deathScreen.reviveButton.onClick.Invoke();
				Assert.IsTrue(scene.RunUntil(() => deathScreen.animator.anim.GetCurrentAnimatorStateInfo(0).IsName("Revive"), 5), "no revive");
				// The clip is well within the screen's 5 s timeout.
				scene.Frames(100);
				Assert.AreEqual(1, scene.LoggedRequests("C2S_Revive"));
				Assert.IsFalse(deathScreen.gameObject.activeSelf);
				Assert.IsTrue(scene.View.gameObject.activeSelf);
				Assert.AreEqual(Hero.MaxHP, Hero.HP);
				Assert.AreEqual(5, Hero.NextReviveCost);
				Assert.IsTrue(scene.Anim(Hero).rageIndicator.activeSelf);
				Assert.IsFalse(Dialogs.deathOverlay.gameObject.activeSelf);
				// The orc, whose turn came after the brute's, has stepped on: every actor is drawn
				// on its tile.
				foreach (Actor actor in Stage.Actors)
					Assert.AreEqual(actor.Position, Vector2Tile(scene.Anim(actor).transform.localPosition), actor.Id);
			} else {
				// Giving up ends the run; the server is told it was not survived.
				deathScreen.giveUpButton.onClick.Invoke();
				Assert.IsTrue(scene.RunUntil(() => scene.ExitResponse != null, 5), "no exit answer");
				Assert.IsFalse(scene.Events.OfType<DungeonExitedEvent>().Single().survived);
				Assert.AreEqual(4, scene.ExitResponse.player.lives);
				Assert.IsFalse(PlayerPrefs.HasKey(Main.SaveGameKey));
			}
		}

		[Test]
		public void LeavesEarlyThroughTheDungeonMenu()
		{
			scene = DungeonScene.Enter(null, DungeonScene.Map("#####", "#h.x#", "#####"));
			DungeonMenu menu = scene.View.menu;
			scene.View.topHud.floorButton.onClick.Invoke();
			Assert.IsTrue(menu.gameObject.activeSelf);
			// Going on closes the menu; the second time the exit is confirmed.
			menu.continueButton.onClick.Invoke();
			Assert.IsFalse(menu.gameObject.activeSelf);
			scene.Swipe(Direction.E);
			Assert.AreEqual(new IntVec2(2, 1), Hero.Position);
			scene.View.topHud.floorButton.onClick.Invoke();
			menu.exitButton.onClick.Invoke();
			Assert.IsTrue(menu.exitDialog.gameObject.activeSelf);
			scene.Frames(1);
			Assert.AreEqual("Leaving now ends the run.", menu.exitDialog.warning.text);
			menu.exitDialog.exitButton.onClick.Invoke();
			Assert.IsFalse(menu.gameObject.activeSelf);
			Assert.IsTrue(scene.RunUntil(() => scene.ExitResponse != null, 5), "no exit answer");
			Assert.IsFalse(scene.Events.OfType<DungeonExitedEvent>().Single().survived);
			Assert.AreEqual(1, scene.LoggedRequests("C2S_ExitDungeon"));
		}

		[Test]
		public void GhostOfAnotherPlayerHauntsTheStageAndItsKillIsReported()
		{
			// Ghosts appear anywhere off the map's edge, so the hero starts on the edge.
			scene = DungeonScene.Enter(null, DungeonScene.Map("####", "h..#", "##x#", "####"));
			// This device's hero does not come out: the run ends through the dungeon menu.
			scene.View.topHud.floorButton.onClick.Invoke();
			scene.View.menu.exitButton.onClick.Invoke();
			scene.View.menu.exitDialog.exitButton.onClick.Invoke();
			Assert.IsTrue(scene.RunUntil(() => scene.ExitResponse != null, 5), "no exit answer");

			// Another device's map shows the tombstone, and its run meets the ghost.
			scene.AnotherDeviceEnters();
			MivaNia.MetaGame.DungeonIcon icon;
			Assert.IsTrue(scene.WorldMap.TryGetIcon(1, 1, out icon) && icon.Social.tombstone.gameObject.activeSelf);
			Ghost ghost = Stage.Actors.OfType<Ghost>().Single();
			Assert.AreEqual("hero1-ghost", ghost.RaceId);
			Assert.IsTrue(scene.Anim(ghost).gameObject.activeSelf);

			for (int i = 0; i < 8 && ghost.HP > 0; i++)
				scene.Swipe(ghost.Position.x > Hero.Position.x ? Direction.E : Direction.S);
			Assert.LessOrEqual(ghost.HP, 0);
			Assert.IsTrue(scene.RunUntil(() => scene.LoggedRequests("C2S_GhostKilled") == 1, 5));
		}

		ItemsFoundDialogItem FoundItem(int row)
		{
			return Dialogs.itemsFound.transform.Find("Box/ScrollArea/Panel").GetChild(row).Find("Button").GetComponent<ItemsFoundDialogItem>();
		}

		DoorAnimator DoorView(int x)
		{
			return scene.View.doorsRoot.GetComponentsInChildren<DoorAnimator>().Single(d => Mathf.FloorToInt(d.transform.localPosition.x) == x);
		}

		static IntVec2 Vector2Tile(Vector3 p)
		{
			return new IntVec2(Mathf.FloorToInt(p.x), Mathf.FloorToInt(p.y));
		}
	}
}
