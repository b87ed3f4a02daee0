/*
 * Runs one dungeon visit as an event loop that yields IGameEvent values. The constructor builds
 * the hero from player data, and Restore rebuilds a visit from an ISerializableDungeon snapshot.
 * Loop waits until SetDungeonDescription supplies the description, builds each Stage, and yields
 * that stage's events on every tick. ExitStage, EnterNextStage, ExitEarly and ExitDungeon are
 * called from outside; they award XP, add to the dungeon totals and queue events. Loop emits
 * DungeonExitedEvent once CurrentStage becomes null. The explicit ISerializableDungeon members
 * expose the state that Restore reads back.
 */
using System.Linq;
using MivaNia.Messages;
using MivaNia.Engine;
using TorvaRio.Debug;
using System.Collections.Generic;
using System.Reflection;

namespace MivaNia.Dungeon
{
	public class Dungeon : MivaNia.Util.EventLoop<IGameEvent>, ISerializableDungeon
	{
		/// <summary>
		/// Lazily filled cache behind the log property, shared by every instance.
		/// </summary>
		static ILogger _log;
		/// <summary>
		/// The area and dungeon picked on the world map; it supplies the indices in events and the
		/// ghost list that SelectGhost reads.
		/// </summary>
		IWorldMapDungeon selectedDungeon;

		/// <summary>
		/// Null on a fresh visit until SetDungeonDescription runs; Loop polls it to know when the
		/// first stage can be built.
		/// </summary>
		IDungeonDescription dungeonDesc;

		public int CurrentStageIndex { get; private set; }

		/// <summary>
		/// ExitStage sets this to null on death and ExitDungeon sets it to null unconditionally;
		/// Loop treats null as the end of the visit.
		/// </summary>
		public Stage CurrentStage { get; private set; }

		public int AreaIndex { get { return selectedDungeon.area; } }

		public int DungeonIndex { get { return selectedDungeon.dungeon; } }

		public IDungeonDescription DungeonDesc {
			get { return dungeonDesc; }
		}
		public Hero Hero { get { return hero; } }

		Hero hero;
		/// <summary>
		/// Race ids of killed actors, added to by ExitStage; EnterNextStage counts them and the
		/// dungeon-complete scene turns each one into a monster.
		/// </summary>
		List<string> monstersKilled;
		/// <summary>
		/// Set only by ExitEarly, so the exit event reports survived as false even when the hero
		/// still has HP.
		/// </summary>
		bool exitEarly;
		/// <summary>
		/// Buffer reused on every Loop tick; it is cleared before each Stage.Update so events are
		/// not yielded twice.
		/// </summary>
		List<EventBase> events = new List<EventBase>();

		public IEnumerable<string> ActorsKilled { get { return monstersKilled; } }

		public int GoldCollected {get; private set;}

		public int TilesExplored {get; private set;}

		public int TotalMonsterCount {get; private set;}

		public int TotalGoldCount {get; private set;}

		public int ExplorableTileCount {get; private set;}

		/// <summary>
		/// Reads the description, so it needs SetDungeonDescription or Restore to have run first.
		/// </summary>
		public IStageDescription StageDesc { get { return dungeonDesc.Istages.ElementAt(CurrentStageIndex); } }

		public IGameConfig GameConfig { get {return gameConfig; } }

		public IPlayerData PlayerData {get; private set;}


		IGameConfig gameConfig;
		/// <summary>
		/// Holds the stage layouts used by the stage-complete and dungeon-complete interlude
		/// scenes.
		/// </summary>
		UiStages uiStages;

		/// <summary>
		/// Taken once on entry so DungeonExitedEvent can report values from before and after the
		/// visit.
		/// </summary>
		public int HeroGoldBeforeDungeon {get; private set;}
		public int HeroXPBeforeDungeon {get; private set;}
		public int HeroLevelBeforeDungeon {get; private set;}

		/// <summary>
		/// The player must hold progress for the selected hero's id, and the config must hold a
		/// level entry equal to that progress level; otherwise the lookups below fail.
		/// </summary>
		public Dungeon(IGameConfig gameConfig, IPlayerData player, IHeroConfig selectedHero, IWorldMapDungeon selectedDungeon)
		{
			var progress = player.Ihero_progress.Where(h => h.id == selectedHero.id).FirstOrDefault();
			PlayerData = player;
			monstersKilled = new List<string>();
			GoldCollected = 0;
			TilesExplored = 0;
			exitEarly = false;
			this.selectedDungeon = selectedDungeon;
			var level = gameConfig.Ilevels.Where(l => l.level == progress.level).First();
			hero = new Hero(gameConfig, selectedHero, player.name, progress, 
					level.hp, player.gems, player.gold, progress.energy, gameConfig.Ivariables.initial_energy, player.completed_tutorials);
			// A player with no recorded revives gets a first revive that costs no gems, because
			// RevivePlayer charges NextReviveCost.
			if (player.Istats.revives == 0) {
				this.Hero.NextReviveCost = 0;
			}
			this.Hero.TotalRefillCount = player.Istats.energy_refills;

			// Left null on purpose so Loop takes the path that waits for the description.
			dungeonDesc = null;
			this.gameConfig = gameConfig;

			HeroGoldBeforeDungeon = player.gold;
			HeroXPBeforeDungeon = progress.xp;
			HeroLevelBeforeDungeon = progress.level;

			uiStages = new UiStages();
		}

		/// <summary>
		/// Used only by Restore, which assigns every field itself.
		/// </summary>
		Dungeon(){}
		static ILogger log { get { return _log ?? (_log = Dbg.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name)); } }

		/// <summary>
		/// The hero is restored before the stage because Stage.Restore receives it. The description
		/// is already present, so Loop skips the wait and re-announces the saved stage.
		/// </summary>
		public static Dungeon Restore(IGameConfig gameConfig, ISerializableDungeon src, IPlayerData playerData) {
			var dungeon = new Dungeon();
			dungeon.PlayerData = playerData;

			dungeon.hero = Hero.Restore(gameConfig, src.IHero);
			dungeon.CurrentStageIndex = src.CurrentStageIndex;
			dungeon.CurrentStage = Stage.Restore(gameConfig, src.ICurrentStage, dungeon.hero, src.IDescription.Istages.Count());
			dungeon.selectedDungeon = src.ISelectedDungeon;
			dungeon.dungeonDesc = src.IDescription;
			dungeon.monstersKilled = new List<string>(src.IMonstersKilled);

			dungeon.GoldCollected = src.GoldCollected;
			dungeon.TilesExplored = src.TilesExplored;
			dungeon.TotalMonsterCount = src.TotalMonsterCount;
			dungeon.TotalGoldCount = src.TotalGoldCount;
			dungeon.ExplorableTileCount = src.ExplorableTileCount;

			dungeon.gameConfig = gameConfig;
			dungeon.uiStages = new UiStages();

			dungeon.HeroGoldBeforeDungeon = src.HeroGoldBeforeDungeon;
			dungeon.HeroXPBeforeDungeon = src.HeroXPBeforeDungeon;
			dungeon.HeroLevelBeforeDungeon = src.HeroLevelBeforeDungeon;

			return dungeon;
		}

		/// <summary>
		/// Null entries carry no event and end the current step, so the caller resumes the loop on
		/// a later tick.
		/// </summary>
		protected override System.Collections.Generic.IEnumerator<IGameEvent> Loop()
		{
			if(dungeonDesc == null) {
				yield return new DungeonEnteredEvent {dungeon = this};
				log.Info ("Wait for DungeonDescription.");
				yield return new DungeonWaitForDescriptionEvent{ dungeonIndex = selectedDungeon.dungeon, areaIndex = selectedDungeon.area};
				// Polls once per step until SetDungeonDescription assigns the description.
				while(dungeonDesc == null) {
					yield return null;
				}
				log.Info ("DungeonDescription received.");

				CurrentStageIndex = 0;
				CurrentStage = new Stage(gameConfig, 0, dungeonDesc.Istages.Count(), dungeonDesc.Istages.First(), hero, SelectGhost(), false);
				log.Info ("Enter stage 1.");
				// stageIndex in events is one-based, so CurrentStageIndex 0 is reported as 1.
				yield return new StageEnteredEvent { dungeon = this, stage = CurrentStage, areaIndex= selectedDungeon.area, dungeonIndex = selectedDungeon.dungeon, stageIndex =  CurrentStageIndex + 1};

			}
			else {
				yield return new DungeonEnteredEvent {dungeon = this};
				yield return new StageEnteredEvent { dungeon = this, stage = CurrentStage, areaIndex= selectedDungeon.area, dungeonIndex = selectedDungeon.dungeon, stageIndex =  CurrentStageIndex + 1};
			}
				
			// Keeps ticking the stage until ExitStage on death or ExitDungeon clears CurrentStage.
			while(CurrentStage != null) {
				events.Clear();
				CurrentStage.Update(events);
				foreach(var ev in events) yield return ev;
				yield return null;
			}
			var finished = new DungeonExitedEvent ();
			finished.survived = hero.HP > 0 && !exitEarly;
			finished.energy = hero.Energy;
			finished.xp = hero.XP;
			finished.gems = hero.Gems;
			finished.gold = hero.Gold;
			finished.equippedItems = hero.GetEquippedItems();
			finished.areaIndex = selectedDungeon.area;
			finished.dungeonIndex = selectedDungeon.dungeon;
			// Reports the raw zero-based CurrentStageIndex, not the +1 form used by
			// StageEnteredEvent.
			finished.stageIndex = CurrentStageIndex;
			finished.hero = hero.RaceId;
			finished.completedTutorials = hero.CompletedTutorials;
			finished.goldBeforeDungeon = HeroGoldBeforeDungeon;
			finished.xpBeforeDungeon = HeroXPBeforeDungeon;
			finished.levelBeforeDungeon = HeroLevelBeforeDungeon;
			finished.monstersKilled = monstersKilled;
			finished.soulCircles = PlayerData.Isoul_circles.ToList();
			finished.heroHasChest = hero.HasChest;
			log.Info ("Dungeon finished.");
			yield return finished;
			// The loop never returns after the exit event and yields only nulls from then on.
			while(true)
				yield return null;
		}

		/// <summary>
		/// Assigning the description is what releases Loop from its wait.
		/// </summary>
		public void SetDungeonDescription(DungeonDescription desc)
		{
			dungeonDesc = desc;
		}

		/// <summary>
		/// Computes this stage's XP, adds the stage figures to the dungeon totals, and queues
		/// events based on the hero's state.
		/// </summary>
		public void ExitStage() {
			var actorsKilledCount = hero.ActorsKilled.Count();
			var monsterCount = CurrentStage.TotalMonsterCount;
			var goldCollected = hero.GoldCollected;
			var goldCount = CurrentStage.TotalGoldCount;
			int exploredTiles, exploreableTilesInStage;
			CurrentStage.Visibility.CountSeenTiles(out exploredTiles, out exploreableTilesInStage);

			// Each bonus is a base value times the area number. For example, a base of 10 in area
			// 2 gives 20. A bonus is paid when the count reaches its total, so a stage with 0 gold
			// still earns the gold bonus, since 0 < 0 is false.
			var xpForStageCompleted = gameConfig.Ivariables.stage_completion_base_xp * dungeonDesc.area;
			var xpForCollectingAllGold = goldCollected < goldCount ? 0 : gameConfig.Ivariables.all_gold_collected_base_xp * dungeonDesc.area;
			var xpForExploringAllTiles = exploredTiles < exploreableTilesInStage ? 0 : gameConfig.Ivariables.stage_completely_explored_base_xp * dungeonDesc.area;
			var xpForKillingAllMonsters = actorsKilledCount < monsterCount ? 0 : gameConfig.Ivariables.all_monsters_killed_base_xp * dungeonDesc.area;
			var xpForCompletingAStage = xpForStageCompleted + xpForCollectingAllGold + xpForExploringAllTiles + xpForKillingAllMonsters;

			// Monsters could have killed the player on the last turn of the stage,
			// in that case no XP added.
			if (hero.HP > 0)
				hero.AddXP(xpForCompletingAStage);

			// These running totals feed the dungeon-wide bonuses in EnterNextStage.
			monstersKilled.AddRange(hero.ActorsKilled);
			GoldCollected += goldCollected;
			TilesExplored += exploredTiles;
			TotalMonsterCount += monsterCount;
			TotalGoldCount += goldCount;
			ExplorableTileCount += exploreableTilesInStage;
			// Death ends the visit by nulling the stage. If the hero is alive and the stage is not
			// finished, as with ExitEarly, no event is queued here.
			if (CurrentStage.Hero.HP <= 0) {
				QueueEvent(new StageExitedEvent{});
				CurrentStage = null;
			} else if(CurrentStage.IsFinished) {
				QueueEvent(new StageExitedEvent{});
				// completedStageIndex is one-based, the same as StageEnteredEvent.
				QueueEvent(new ShowStageCompletedScreenEvent{dungeon = this,
					completedStageIndex = CurrentStageIndex + 1,
					dungeonStageCount = dungeonDesc.Istages.Count(),
					monstersKilled = actorsKilledCount, monsterCount = monsterCount,
					goldCollected = goldCollected, goldCount = goldCount,
					tilesExplored = exploredTiles, tileCount = exploreableTilesInStage,
					finishedXp = xpForStageCompleted, goldXp = xpForCollectingAllGold, exploreXp = xpForExploringAllTiles,
					monsterXp = xpForKillingAllMonsters});
			}
		}

		/// <summary>
		/// Past the last stage this branch pays the dungeon bonuses but leaves CurrentStage as it
		/// is, so Loop keeps running until ExitDungeon clears it.
		/// </summary>
		public void EnterNextStage() {
			QueueEvent(new StageExitedEvent {});
			CurrentStageIndex += 1;
			if ( CurrentStageIndex < dungeonDesc.Istages.Count()) {
				log.Info("Enter stage {0}.", CurrentStageIndex + 1);
				CurrentStage = new Stage(gameConfig, CurrentStageIndex, dungeonDesc.Istages.Count(), dungeonDesc.Istages.ElementAt(CurrentStageIndex), hero, SelectGhost(), false);
				QueueEvent(new StageEnteredEvent { dungeon = this, 
					stage = CurrentStage, areaIndex = dungeonDesc.area, 
					dungeonIndex = dungeonDesc.dungeon, stageIndex = CurrentStageIndex + 1, type = StageType.Normal});
			} else {
				int totalMonsterCount = TotalMonsterCount;
				int killedMonsters = monstersKilled.Count();
				int goldCollected = GoldCollected;
				int totalGoldCount = TotalGoldCount;
				int tileCount = ExplorableTileCount;
				int tilesExplored = TilesExplored;

				// This base value is not multiplied by the area, unlike the three bonuses below.
				var xpForDungeonCompleted = gameConfig.Ivariables.dungeon_completion_base_xp;
				var xpForAllMonstersKilled = killedMonsters < totalMonsterCount ? 0 : gameConfig.Ivariables.all_dungeon_monsters_killed_base_xp * dungeonDesc.area;
				var xpForGoldCollected = goldCollected < totalGoldCount ? 0 : gameConfig.Ivariables.all_dungeon_gold_collected_base_xp * dungeonDesc.area;
				var xpForCompletelyExplored = tilesExplored < tileCount ? 0 : gameConfig.Ivariables.dungeon_completely_explored_base_xp * dungeonDesc.area;
				var xpForSecrets = 0;
				hero.AddXP(xpForDungeonCompleted + xpForAllMonstersKilled + xpForGoldCollected + xpForCompletelyExplored + xpForSecrets);

				// Stays 0 when the player has no world progress entry for this dungeon.
				int prevCrowns = 0;
				foreach(var worldMapDungeon in PlayerData.Iworld_progress) {
					if (worldMapDungeon.area == dungeonDesc.area && worldMapDungeon.dungeon == dungeonDesc.dungeon ) {
						prevCrowns = worldMapDungeon.crowns;
						break;
					}
				}
					
				QueueEvent(new ShowDungeonCompletedScreenEvent{dungeon = this, dungeonIndex = dungeonDesc.dungeon, finishedXp = xpForDungeonCompleted, 
					monstersKilled = killedMonsters, monsterCount = totalMonsterCount, monsterXp = xpForAllMonstersKilled,
					goldCollected = goldCollected, goldCount = totalGoldCount, goldXp = xpForGoldCollected,
					tilesExplored = tilesExplored, tileCount = tileCount, exploredXp = xpForCompletelyExplored,
					secretsXp = xpForSecrets, prevCrownAmount = prevCrowns});
			}
		}

		/// <summary>
		/// Only the first ghost is considered. Its stage is |hash of id| mod the stage count; for
		/// example, a hash of 7 with 3 stages gives index 1, the second stage. It returns null on
		/// every other stage.
		/// </summary>
		IGhostData SelectGhost() {
			if (selectedDungeon.Ighosts.Any()) {
				var ghost = selectedDungeon.Ighosts.First();
				var stageAppearsAt = System.Math.Abs(ghost.id.GetHashCode()) % dungeonDesc.Istages.Count();
				log.Info("Ghost would be at stage {0}, currentStageIndex = {1}", stageAppearsAt, CurrentStageIndex);
				if (CurrentStageIndex == stageAppearsAt)
					return ghost;
			}
			return null;
		}

		/// <summary>
		/// Gems are charged at the current cost before the cost rises. The new cost is the first
		/// entry in revive_costs greater than the current one: with costs [5,10,20] and a current
		/// cost of 5 it becomes 10. If no entry is greater, the cost stays the same.
		/// </summary>
		public void RevivePlayer() {
			hero.HP = hero.MaxHP;
			hero.AddEnergy(hero.MaxEnergy);
			hero.ConsumeGems(hero.NextReviveCost);
			hero.ReviveCount += 1;
			var costs = gameConfig.Ivariables.Irevive_costs.ToArray();
			for(int i = 0; i < costs.Length; i++)
				if (costs[i] > hero.NextReviveCost) {
					hero.NextReviveCost = costs[i];
					break;
				}
			hero.ResetSpellCooldown();
			hero.RemoveHarmfulBuffs();
			hero.AddBuff(new Buff(gameConfig.Ivariables.revival_rage_duration, revivalRage: true));
			QueueEvent(new HeroRevivedEvent());
		}

		/// <summary>
		/// The flag is set first so the exit event reports the visit as not survived. ExitStage
		/// then tallies the stage, and ExitDungeon ends the loop.
		/// </summary>
		public void ExitEarly() {
			exitEarly = true;
			ExitStage();
			ExitDungeon();
		}
		public void ExitDungeon() {
			QueueEvent(new StageExitedEvent{});
			CurrentStage = null;
		}


		/// <summary>
		/// Once the index has passed the last stage, the hero starts at 30% of the width instead of
		/// 70%. For example, a width of 20 gives x = 6 rather than 14.
		/// </summary>
		public void EnterStageCompleteStage() {
			if (CurrentStageIndex >= dungeonDesc.Istages.Count())
				uiStages.stageCompleteStageDesc.start_pos.x = (int)(uiStages.stageCompleteStageDesc.width * 0.3f);
			QueueEvent(new StageEnteredEvent { dungeon = this, stage = new Stage(gameConfig, -1, 0, uiStages.stageCompleteStageDesc, hero, null, true), 
				areaIndex = dungeonDesc.area, dungeonIndex = dungeonDesc.dungeon, stageIndex = -1, type = StageType.StageComplete});
			// Restored to 70% after the stage is built, so the 30% placement applies only to the
			// call above.
			uiStages.stageCompleteStageDesc.start_pos.x = (int)(uiStages.stageCompleteStageDesc.width * 0.7f);
		}

		/// <summary>
		/// One entry per kill, so duplicates are kept. Each entry sits at (1,1) and carries no
		/// loot.
		/// </summary>
		List<MonsterDescription> createKilledMonsterDescs() {
			var killedMonsterDescs = new List<MonsterDescription>();

			foreach (var raceId in monstersKilled) {
				killedMonsterDescs.Add(new MonsterDescription { position = new StagePosition{x = 1, y = 1}, race_id = raceId, loot_items = new List<string>(0) });
			}
			return killedMonsterDescs;
		}

		public void EnterDungeonCompleteStage() {
			uiStages.dungeonCompleteStageDesc.monsters = createKilledMonsterDescs();
			QueueEvent(new StageEnteredEvent { dungeon = this, stage = new Stage(gameConfig, -1, 0, uiStages.dungeonCompleteStageDesc, hero, SelectGhost(), true), 
				areaIndex = dungeonDesc.area, dungeonIndex = dungeonDesc.dungeon, stageIndex = -1, type = StageType.DungeonComplete});
		}


		/// <summary>
		/// Explicit implementations that expose the fields a snapshot needs; Restore reads the same
		/// members back.
		/// </summary>
		IDungeonDescription ISerializableDungeon.IDescription { get { return dungeonDesc; } }
		IWorldMapDungeon ISerializableDungeon.ISelectedDungeon { get { return selectedDungeon; } }
		int ISerializableDungeon.CurrentStageIndex { get { return CurrentStageIndex; } }
		ISerializableStage ISerializableDungeon.ICurrentStage { get { return CurrentStage; } }
		ISerializableActor ISerializableDungeon.IHero { get { return hero; } }
		IEnumerable<string> ISerializableDungeon.IMonstersKilled { get { return monstersKilled; } }
		int ISerializableDungeon.GoldCollected { get { return GoldCollected; } }
		int ISerializableDungeon.TilesExplored { get { return TilesExplored; } }
		int ISerializableDungeon.HeroGoldBeforeDungeon { get { return HeroGoldBeforeDungeon; } }
		int ISerializableDungeon.HeroXPBeforeDungeon { get { return HeroXPBeforeDungeon; } }
		int ISerializableDungeon.HeroLevelBeforeDungeon { get { return HeroLevelBeforeDungeon; } }
		int ISerializableDungeon.TotalMonsterCount { get { return TotalMonsterCount; } }
		int ISerializableDungeon.TotalGoldCount { get { return TotalGoldCount; } }
		int ISerializableDungeon.ExplorableTileCount { get { return ExplorableTileCount; } }
	}
}
