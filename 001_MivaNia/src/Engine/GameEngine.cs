using System.Collections.Generic;
using MivaNia.Dungeon;
using MivaNia.MetaGame;
using MivaNia.Util;
using MivaNia.Messages;
using TorvaRio;
using TorvaRio.Debug;
using TorvaRio.UniMath;
using TorvaRio.UnityUtils;
using MivaNia.Network;

namespace MivaNia.Engine
{
	/// <summary>
	/// Holds the result of leaving a dungeon. The main loop waits for it to become non-null and
	/// then hands it to the next hero garage.
	/// </summary>
	public class DungeonExitObject
	{
		public DungeonExitObject() { }
		public DungeonExitedEvent exitEvent { get; set; }
		public S2C_ExitDungeon exitResponse { get; set; }
	}

	/// <summary>
	/// This is the main section where all client side develop goes,
	/// any game wide event must be fired from here.
	/// 
	/// For example when player changes to a differnt race, the map view will trigger this
	/// event to tell everybody about this change so that Hero Garage will be able to handle it
	/// as well and respond to this change.
	/// 
	/// Only a couple gloabl variables such as playerdata
	/// 
	/// </summary>
	public class GameEngine : EventLoop<IGameEvent>, IGameEngine, IGameEventLoop
	{
		private IPlayerData playerData;
		private IGameConfig gameConfig;
		private IWorldMapData worldMap;
		private ISerializableDungeon saveGame;

		private DungeonExitObject dungeonExitObject;

		private bool titleScreenFinished = false;
		private bool storyAnimationFinished = false;

		public GameEngine()
		{
		}

		// IGameEngine
		IPlayerData IGameEngine.PlayerData { get { return playerData; } }
		IGameConfig IGameEngine.Config { get { return gameConfig; } }
		IWorldMapData IGameEngine.WorldMap { get { return worldMap; } }

		/// <summary>
		/// Each update stores the value right away and queues an event, so handlers see the change
		/// on a later poll.
		/// </summary>
		void IGameEngine.UpdatePlayer(IPlayerData player)
		{
			playerData = player;
			QueueEvent(new GamePlayerDataUpdatedEvent() { Player = player });
		}
		void IGameEngine.UpdateConfig(IGameConfig config)
		{
			gameConfig = config;
			QueueEvent(new GameConfigUpdatedEvent() { Config = config });
		}
		void IGameEngine.UpdateWorldMapData(IWorldMapData worldMap)
		{
			this.worldMap = worldMap;
			QueueEvent(new GameWorldMapUpdated() { WorldMap = worldMap });
		}
		void IGameEngine.UpdateSaveGame(ISerializableDungeon saveGame)
		{
			this.saveGame = saveGame;
		}
		void IGameEngine.Start()
		{
			StartEventLoop();
		}
		/// <summary>
		/// Setting this ends the wait loop of the running dungeon run.
		/// </summary>
		void IGameEngine.DungeonExited(DungeonExitedEvent exitEvent, S2C_ExitDungeon exitResponse)
		{
			dungeonExitObject = new DungeonExitObject() { exitEvent = exitEvent, exitResponse = exitResponse };
		}
		void IGameEngine.SetTitleScreenFinished()
		{
			titleScreenFinished = true;
		}
		void IGameEngine.SetStoryAnimationFinished()
		{
			storyAnimationFinished = true;
		}

		/// <summary>
		/// Runs as a coroutine. Each yielded event goes out to handlers, and a null yield only
		/// waits one step. The config must arrive before the player data is checked, and both must
		/// be set before GameStartEvent.
		/// </summary>
		protected override System.Collections.Generic.IEnumerator<IGameEvent> Loop()
		{
			yield return new GameLoadingEvent(); // tells Game.cs to load default game config here

			while (gameConfig == null) {
				yield return null;
			}

			// wait for the player data is loaded
			while (playerData == null) {
				yield return null;
			}

			yield return new GameStartEvent() { Player = playerData, Engine = this };

			bool didCancelWorldMap = false;

			bool fadeInHeroGarage = true;

			// A save game resumes the dungeon directly, skipping the story animation and the
			// garage fade-in. The save is cleared so it is restored only once.
			if (saveGame != null)
			{
				// Cleared before the run so a result left from earlier cannot end this run at
				// once.
				dungeonExitObject = null;
				Dungeon.Dungeon dungeon = Dungeon.Dungeon.Restore(gameConfig, saveGame, playerData);
				saveGame = null;
				fadeInHeroGarage = false;

				while (!titleScreenFinished)
				{
					yield return null;
				}

				dungeon.StartEventLoop();
				while (dungeonExitObject == null)
				{
					yield return dungeon.PollEvent();
				}
			}
			else
			{
				while (!titleScreenFinished)
				{
					yield return null;
				}
				if (!storyAnimationFinished)
				{
					// play story animation event before garage
					yield return new StoryAnimationEvent();
					while (!storyAnimationFinished)
					{
						yield return null;
					}
				}
			}

			while (true) {

				// A dungeon result is passed to the garage only once, because it is cleared right
				// after.
				HeroGarageEngine heroGarage = new HeroGarageEngine(this, didCancelWorldMap, fadeInHeroGarage, dungeonExitObject);
				
				fadeInHeroGarage = false;
				dungeonExitObject = null;

				HeroGarageExitEvent metaGameExitEvent = null;

				while (heroGarage.HasCompleted == false) {
					IGameEvent ev = heroGarage.PollEvent();

					if (ev is HeroGarageExitEvent)
					{
						metaGameExitEvent = (HeroGarageExitEvent) ev;
					}
					yield return ev;
				}

				// This assumes the garage yielded a HeroGarageExitEvent before completing,
				// otherwise metaGameExitEvent is null here.
				IWorldMapDungeon selectedDungeon = metaGameExitEvent.EnterDungeon;

				// With no dungeon chosen in the garage, the world map opens. If the map also ends
				// with no selection, the next garage is told the map was cancelled.
				if (selectedDungeon == null)
				{
					IWorldMapEngine worldMap = new WorldMapEngine(this);

					while (worldMap.HasCompleted == false)
					{
						yield return worldMap.PollEvent();
					}
					// wait for the player to select near by dungeon
					selectedDungeon = worldMap.SelectedDungeon;
				}

				if (selectedDungeon != null)
				{
					dungeonExitObject = null;
					Dungeon.Dungeon dungeon = new Dungeon.Dungeon(gameConfig, playerData, metaGameExitEvent.SelectedHero, selectedDungeon);
					dungeon.StartEventLoop();

					while (dungeonExitObject == null)
					{
						yield return dungeon.PollEvent();
					}
					didCancelWorldMap = false;
				}
				else
				{
					didCancelWorldMap = true;
				}
				yield return null;
			}
		}

		bool IGameEventLoop.HasCompleted { get { return HasCompleted; } }
		IGameEvent IGameEventLoop.PollEvent() { return PollEvent(); }

	}
}
