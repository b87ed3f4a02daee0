using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NUnit.Framework;
using TorvaRio.Math;
using MivaNia.Messages;
using MivaNia.Engine;
using MivaNia.MetaGame;
using MivaNia.Dungeon;

namespace MivaNia.Test
{
	/// <summary>
	/// Dungeon runs driven through GameEngine: the garage enters the dungeon, the test hands in the
	/// description as the client does with the server's, and the hero acts through SetNextAction.
	/// </summary>
	[TestFixture]
	public class DungeonRunTests
	{
		GameConfig config;
		PlayerData player;
		IGameEngine engine;
		MivaNia.Dungeon.Dungeon dungeon;

		Stage Stage { get { return dungeon.CurrentStage; } }
		Hero Hero { get { return dungeon.Hero; } }
		Monster Monster(string race) { return Stage.Actors.OfType<Monster>().First(m => m.RaceId == race && m.HP > 0); }

		T Wait<T>() where T : class
		{
			return engine.WaitUntilEvent(typeof(T)) as T;
		}

		/// <summary>
		/// Starts an engine, enters the dungeon from the garage, hands in the stages and lets the
		/// first turn begin.
		/// </summary>
		void Enter(Action<HeroProgress> edit, params StageDescription[] stages)
		{
			config = TestDungeons.Config();
			player = TestDungeons.Player(config);
			if (edit != null)
				edit(player.hero_progress[0]);
			engine = TestHelpers.StartNewEngine();
			engine.UpdateConfig(config);
			engine.UpdatePlayer(player);
			Wait<HeroGarageStartEvent>().Engine.EnterDungeon(TestDungeons.WorldMapDungeon());
			dungeon = Wait<DungeonEnteredEvent>().dungeon;
			Assert.AreEqual(1, Wait<DungeonWaitForDescriptionEvent>().dungeonIndex);
			dungeon.SetDungeonDescription(TestDungeons.Dungeon(stages));
			Assert.AreSame(Wait<StageEnteredEvent>().stage, Stage);
			Step();
		}

		/// <summary>
		/// Polls until the run goes quiet (two empty polls in a row) and returns what it raised.
		/// </summary>
		List<IGameEvent> Step()
		{
			var seen = new List<IGameEvent>();
			for (int idle = 0, i = 0; idle < 2; i++)
			{
				Assert.Less(i, 10000, "The run never went quiet.");
				IGameEvent ev = engine.PollEvent();
				idle = ev == null ? idle + 1 : 0;
				if (ev != null)
					seen.Add(ev);
			}
			return seen;
		}

		List<IGameEvent> Act(ActionBase action)
		{
			Hero.SetNextAction(action);
			return Step();
		}

		List<IGameEvent> Move(Direction dir, int times = 1)
		{
			var seen = new List<IGameEvent>();
			for (int i = 0; i < times; i++)
				seen.AddRange(Act(new MoveAction(dir)));
			return seen;
		}

		/// <summary>
		/// Hands the exit to the engine as the client does after C2S_ExitDungeon, and checks that
		/// the next garage receives it.
		/// </summary>
		DungeonExitedEvent Leave()
		{
			var exit = Wait<DungeonExitedEvent>();
			engine.DungeonExited(exit, new S2C_ExitDungeon());
			Assert.AreSame(exit, Wait<HeroGarageStartEvent>().DungeonExitObject.exitEvent);
			return exit;
		}

		static readonly string[] corridor = { "#####", "#h.x#", "#####" };

		[Test]
		public void MoveStepsOnFloorButNotIntoWall()
		{
			Enter(null, TestDungeons.Stage(corridor));

			var moved = Move(Direction.E).OfType<StageActorMovedEvent>().Single();
			Assert.AreEqual(new IntVec2(1, 1), moved.prevPos);
			Assert.AreEqual(new IntVec2(2, 1), Hero.Position);
			Assert.AreEqual(49, Hero.Energy);

			Assert.IsEmpty(Move(Direction.N).OfType<StageActorMovedEvent>());
			Assert.AreEqual(new IntVec2(2, 1), Hero.Position);
			Assert.AreEqual(49, Hero.Energy);
		}

		[Test]
		public void PropAgainstWallIsHitUntilItsHPRunOut()
		{
			Enter(null, TestDungeons.Stage("#####", "#xhb#", "#####"));

			// Strength 50 against the barrel's 100 HP: the first hit leaves it standing.
			Assert.AreEqual(50, Move(Direction.E).OfType<StageActorHitPropEvent>().Single().damage);
			Assert.AreEqual(50, Stage.GetItemsAt(new IntVec2(3, 1)).Single().HP);
			Assert.IsNotEmpty(Move(Direction.E).OfType<StageActorBreakPropEvent>());
			Assert.IsEmpty(Stage.GetItemsAt(new IntVec2(3, 1)));
		}

		[Test]
		public void DoorsOpenUnlockWithKeyAndPick()
		{
			Enter(null, TestDungeons.Stage("##########", "#hk+.L.Lx#", "##########"));
			Func<int, byte> tile = x => Stage.Map.Get(new IntVec2(x, 1));

			Item key = Move(Direction.E).OfType<StageActorFoundItemsEvent>().Single().pickableItems.Single();
			Act(new PickUpItemAction(key.Id, ItemBagType.Items, 2));
			Assert.IsTrue(Hero.HasKey());

			// A closed door is opened by walking into it, without stepping in.
			Assert.AreEqual(new IntVec2(3, 1), Move(Direction.E).OfType<StageActorOpenedDoorEvent>().Single().doorPos);
			Assert.AreEqual(Tile.DOOR_OPEN, tile(3));
			Assert.AreEqual(DoorState.Open, Stage.GetDoorAt(new IntVec2(3, 1)).State);
			Assert.AreEqual(new IntVec2(2, 1), Hero.Position);

			// The key unlocks the first locked door and is used up.
			Assert.IsTrue(Move(Direction.E, 3).OfType<StageActorUnlockedDoorEvent>().Single().didHaveKey);
			Assert.AreEqual(Tile.DOOR_CLOSED, tile(5));
			Assert.IsFalse(Hero.HasKey());

			// Without a key the second one is picked, 10 of 20 per try.
			var picked = Move(Direction.E, 4).OfType<StageActorPickedLockEvent>().Single();
			Assert.AreEqual(new[] { 0, 10, 20 }, new[] { picked.prevValue, picked.newValue, picked.goal });
			Assert.AreEqual(Tile.DOOR_LOCKED, tile(7));
			var events = Move(Direction.E);
			Assert.AreEqual(20, events.OfType<StageActorPickedLockEvent>().Single().newValue);
			Assert.IsFalse(events.OfType<StageActorUnlockedDoorEvent>().Single().didHaveKey);
			Assert.AreEqual(Tile.DOOR_CLOSED, tile(7));
			Assert.AreEqual(DoorState.Unlocked, Stage.GetDoorAt(new IntVec2(7, 1)).State);
		}

		[Test]
		public void WalkingIntoMonsterKillsIt()
		{
			Enter(null, TestDungeons.Stage("#####", "#hrx#", "#####"));
			Monster rat = Monster("rat");

			var events = Move(Direction.E);
			Assert.AreEqual(AttackResult.Hit, events.OfType<StageActorAttackedEvent>().Single().result);
			var died = events.OfType<StageActorDiedEvent>().Single();
			Assert.AreSame(rat, died.actor);
			Assert.AreSame(Hero, died.killedBy);
			Assert.AreEqual(10, died.xpBonus);
			Assert.AreEqual(10, Hero.XP);
			CollectionAssert.AreEqual(new[] { "rat" }, Hero.ActorsKilled);

			Move(Direction.E);
			Assert.AreEqual(new IntVec2(2, 1), Hero.Position);
		}

		[Test]
		public void ItemsAreUsedOnSelfOnActorAndOnArea()
		{
			Enter(null, TestDungeons.Stage("###T###", "#....r#", "#.....#", "#hpr.x#", "#######"));
			Monster rat = Monster("rat"), farRat = Stage.Actors.OfType<Monster>().Last();

			// Self: the energy potion on the floor.
			Item potion = Move(Direction.E).OfType<StageActorFoundItemsEvent>().Single().pickableItems.Single();
			Assert.IsTrue(Act(new UseItemFromStageOnSelfAction(potion)).OfType<StageActorUsedItemFromStageEvent>().Single().wasRemovedFromStage);
			Assert.AreEqual(99, Hero.Energy);
			Assert.IsNull(Stage.GetItem(potion.Id));

			// Actor: the poison flask dropped on the rat next door poisons it, and it dies of it.
			var events = Act(new DropItemAction(ItemBagType.Items, 0, rat.Position));
			Assert.AreSame(rat, events.OfType<StageActorUsedItemEvent>().Single().tgtActor);
			Assert.AreEqual(ActorDeathType.Poison, events.OfType<StageActorDiedEvent>().Single().deathType);
			Assert.IsTrue(Hero.Items.IsSlotEmpty(0));

			// A bomb cannot be dropped on a wall: nothing happens and it stays in the bag.
			var wall = new IntVec2(2, 0);
			Assert.IsFalse(DropItemAction.CanDropItem(Stage, Hero, Hero.Items.Get(1).Config, wall));
			Assert.IsEmpty(Act(new DropItemAction(ItemBagType.Items, 1, wall)).OfType<StageActorDroppedItemEvent>());
			Assert.AreEqual("bomb1", Hero.Items.Get(1).Id);
			Assert.AreEqual(98, Hero.Energy);

			// Area: thrown on the far rat, in the torch light, it blows it up.
			events = Act(new DropItemAction(ItemBagType.Items, 1, farRat.Position));
			CollectionAssert.AreEqual(new[] { farRat }, events.OfType<StageBombExplodedEvent>().Single().targetActors);
			Assert.AreEqual(ActorDeathType.Bomb, events.OfType<StageActorDiedEvent>().Single().deathType);
			Assert.IsTrue(Hero.Items.IsSlotEmpty(1));
		}

		[Test]
		public void FireballKillsItsTargetOnce()
		{
			Enter(h => h.equipped_items.Add(new EquippedItemConfig { item = config.items.Find(i => i.id == "fireball1"), slot_type = EquipSlotType.magic, slot_index = 0 }),
				TestDungeons.Stage("#####", "#hrx#", "#####"));
			Monster rat = Monster("rat");

			var events = Act(new UseItemOnActorAction(ItemBagType.Spells, 0, Hero.ItemBags[ItemBagType.Spells].Get(0), rat));
			Assert.AreSame(rat, events.OfType<StageActorDiedEvent>().Single().actor);
			Assert.AreEqual(10, Hero.XP);
			CollectionAssert.AreEqual(new[] { "rat" }, Hero.ActorsKilled);
		}

		[Test]
		public void ShotHitsAndPoisonsMonsterThatThenComesCloser()
		{
			Enter(null, TestDungeons.Stage("###T###", "#.....#", "#h..o.#", "#....x#", "#######"));
			Monster orc = Monster("orc");

			var events = Act(new ShootAction(orc));
			var shot = events.OfType<StageActorShotEvent>().Single();
			Assert.AreEqual(AttackResult.Hit, shot.result);
			Assert.AreEqual(52, shot.damage);
			Assert.AreEqual("bow1", shot.rangedWeaponId);
			Assert.AreEqual(19, Hero.RangedAmmo);
			Assert.IsTrue(orc.IsPoisoned());
			Assert.AreEqual(100 - 52 - 1, orc.HP);
			// The orc, now attacking, walks up to the hero.
			Assert.IsNotEmpty(events.OfType<StageActorMovedEvent>().Where(e => e.actor == orc));
			Assert.AreEqual(new IntVec2(3, 2), orc.Position);
		}

		[Test]
		public void TorchIsGrabbedAndReturned()
		{
			Enter(null, TestDungeons.Stage("##T##", "#.hx#", "#####"));
			var torchPos = new IntVec2(2, 2);
			Direction dir;

			Assert.IsTrue(Stage.CanGrabTorchFrom(Hero.Position, out dir));
			Assert.AreEqual(Direction.N, dir);
			var events = Act(new GrabTorchAction(torchPos, ItemBagType.Weapons, 1));
			Assert.AreEqual(torchPos, events.OfType<StageActorGrabbedTorchEvent>().Single().torchPos);
			Assert.AreEqual("dagger1", events.OfType<StageActorDroppedItemEvent>().Single().item.ItemId);
			Assert.AreEqual(Tile.EmptyTorchS, Stage.Map.Get(torchPos));
			Assert.IsTrue(Hero.HasTorch());

			Assert.IsTrue(Stage.CanReturnTorchFrom(Hero.Position, out dir));
			Assert.AreEqual(torchPos, Act(new DropItemAction(ItemBagType.Weapons, 1, torchPos)).OfType<StageActorReturnedTorchEvent>().Single().torchPos);
			Assert.AreEqual(Tile.TorchS, Stage.Map.Get(torchPos));
			Assert.IsFalse(Hero.HasTorch());
		}

		[Test]
		public void CampingRestoresEnergyAndStops()
		{
			Enter(h => h.energy = 1, TestDungeons.Stage(corridor));

			// Running out of energy starts camping, and an exhausted hero cannot act.
			Assert.IsNotEmpty(Move(Direction.E).OfType<ActorStartedCampingEvent>());
			Assert.AreEqual(0, Hero.Energy);
			Assert.IsEmpty(Move(Direction.W).OfType<StageActorMovedEvent>());

			// 30 s of camping give 3 energy.
			Hero.LastEnergyReplenishedAt -= 30;
			Assert.AreEqual(0, Step().OfType<ActorEnergyReplenishedEvent>().Single().prevEnergy);
			Assert.AreEqual(3, Hero.Energy);

			Assert.IsFalse(Act(new StopCampingAction()).OfType<ActorStoppedCampingEvent>().Single().didSpeedUp);
			Assert.AreEqual(0, Hero.CampingStartedAt);

			// Speeding up a new camp fills the energy for gems: 97 missing units of 10 s at 100 s a gem.
			Stage.StartCamping();
			Assert.IsNotEmpty(Step().OfType<ActorStartedCampingEvent>());
			Stage.FillUpEnergy();
			var stopped = Step().OfType<ActorStoppedCampingEvent>().Single();
			Assert.IsTrue(stopped.didSpeedUp);
			Assert.AreEqual(10, stopped.speedUpGemPrice);
			Assert.AreEqual(40, Hero.Gems);
			Assert.AreEqual(Hero.MaxEnergy, Hero.Energy);
		}

		[Test]
		public void RunGoesFromGarageThroughStagesBackToGarage()
		{
			Enter(null, TestDungeons.Stage(corridor), TestDungeons.Stage(corridor));
			Stage first = Stage;

			Move(Direction.E, 2);
			Assert.IsTrue(Stage.CanFinish);
			Stage.Finish();
			dungeon.ExitStage();
			var done = Step().OfType<ShowStageCompletedScreenEvent>().Single();
			Assert.AreEqual(new[] { 1, 2, 10 }, new[] { done.completedStageIndex, done.dungeonStageCount, done.finishedXp });
			Assert.AreEqual(done.finishedXp + done.goldXp + done.exploreXp + done.monsterXp, Hero.XP);

			dungeon.EnterStageCompleteStage();
			Assert.AreEqual(StageType.StageComplete, Step().OfType<StageEnteredEvent>().Single().type);
			dungeon.EnterNextStage();
			var entered = Step().OfType<StageEnteredEvent>().Single();
			Assert.AreEqual(2, entered.stageIndex);
			Assert.AreSame(Stage, entered.stage);
			Assert.AreNotSame(first, Stage);

			// The cheat jumps to the exit of the last stage.
			Act(new CheatCompleteAction());
			Assert.IsTrue(Stage.CanFinish);
			Stage.Finish();
			dungeon.ExitStage();
			dungeon.EnterNextStage();
			Assert.AreEqual(20, Step().OfType<ShowDungeonCompletedScreenEvent>().Single().finishedXp);
			dungeon.EnterDungeonCompleteStage();
			Assert.AreEqual(StageType.DungeonComplete, Step().OfType<StageEnteredEvent>().Single().type);

			dungeon.ExitDungeon();
			var exit = Leave();
			Assert.IsTrue(exit.survived);
			Assert.AreEqual(Hero.XP, exit.xp);
			Assert.AreEqual(2, exit.stageIndex);
		}

		[Test]
		public void DeadHeroIsRevivedAndFinallyLeaves()
		{
			Enter(null, TestDungeons.Stage(corridor));

			var died = Act(new CheatDieAction()).OfType<StageActorDiedEvent>().Single();
			Assert.AreEqual(ActorDeathType.Suicide, died.deathType);
			Assert.AreSame(Hero, died.actor);

			// The first revive is free and makes the next cost 5; the hero comes back in a rage.
			dungeon.RevivePlayer();
			Assert.IsNotEmpty(Step().OfType<HeroRevivedEvent>());
			Assert.AreEqual(Hero.MaxHP, Hero.HP);
			Assert.AreEqual(50, Hero.Gems);
			Assert.AreEqual(5, Hero.NextReviveCost);
			Assert.IsTrue(Hero.AnyBuff(b => b.RevivalRage));
			Assert.IsNotEmpty(Move(Direction.E).OfType<StageActorMovedEvent>());

			Act(new CheatDieAction());
			dungeon.RevivePlayer();
			Step();
			Assert.AreEqual(45, Hero.Gems);
			Assert.AreEqual(10, Hero.NextReviveCost);

			// Giving up after another death ends the run.
			Act(new CheatDieAction());
			dungeon.ExitStage();
			Assert.IsFalse(Leave().survived);
		}

		[Test]
		public void SavedRunIsRestoredThroughEngine()
		{
			Enter(null, TestDungeons.Stage("######", "#ho..#", "#...x#", "######"));
			Monster orc = Monster("orc");
			// The hero stabs the orc, which strikes back.
			Move(Direction.E);
			Hero.HoldToMoveTutorialCounter = 3;
			Assert.IsTrue(orc.MonsterState.AttackBlindDidTargetActor);

			var stream = new MemoryStream();
			SerializableDungeon.Serialize(stream, dungeon);
			Hero hero = Hero;
			engine = TestHelpers.StartNewEngine();
			engine.UpdateSaveGame(SerializableDungeon.Deserialize(stream.ToArray()));
			engine.UpdateConfig(config);
			engine.UpdatePlayer(player);
			dungeon = Wait<DungeonEnteredEvent>().dungeon;
			Assert.AreSame(Wait<StageEnteredEvent>().stage, Stage);

			Assert.AreEqual(new[] { hero.Position.x, hero.Position.y, hero.HP, hero.Energy, hero.XP, hero.RangedAmmo, 3 },
				new[] { Hero.Position.x, Hero.Position.y, Hero.HP, Hero.Energy, Hero.XP, Hero.RangedAmmo, Hero.HoldToMoveTutorialCounter });
			Monster copy = Monster("orc");
			Assert.AreEqual(orc.HP, copy.HP);
			Assert.IsTrue(copy.IsPoisoned());
			MonsterState was = orc.MonsterState, now = copy.MonsterState;
			Assert.AreEqual(MonsterActionState.Attack, now.ActionState);
			Assert.AreEqual(was.AttackTargetActorId, now.AttackTargetActorId);
			Assert.AreEqual(was.LastAttackedByActorId, now.LastAttackedByActorId);
			Assert.AreEqual(hero.Position, now.LastAttackedFromPosition);
			Assert.IsTrue(now.AttackBlindDidTargetActor);

			// The restored run goes on and can be left.
			Assert.IsNotEmpty(Move(Direction.S).OfType<StageActorMovedEvent>());
			dungeon.ExitEarly();
			Assert.IsFalse(Leave().survived);
		}
	}
}
