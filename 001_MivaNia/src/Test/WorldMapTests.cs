/*
 * Tests the move from the hero garage to the world map. After the normal startup events, leaving
 * the garage should bring up the world map, and entering a dungeon should emit a selection event
 * and then an exit event.
 */
using System.Collections.Generic;
using NUnit.Framework;
using MivaNia.Util;
using MivaNia.Messages;
using MivaNia.Engine;
using MivaNia.MetaGame;

namespace MivaNia.Test
{
    [TestFixture]
    public class WorldMapTests
    {
        [SetUp]
        public void Setup()
        {
            TorvaRio.Debug.Dbg.InitConsoleOutputLogger();
        }

        [Test]
        public void GotoWorldMap()
        {
            IGameEngine engine = TestHelpers.StartNewEngine();

            Assert.IsInstanceOf<GameLoadingEvent>(TestHelpers.WaitNextEvent(engine));

            GameConfig config = TestGameConfig.Get();
            engine.UpdateConfig(config);
            engine.UpdatePlayer(TestHelpers.NewPlayer(config));

            Assert.IsInstanceOf<GameConfigUpdatedEvent>(TestHelpers.WaitNextEvent(engine));
            Assert.IsInstanceOf<GamePlayerDataUpdatedEvent>(TestHelpers.WaitNextEvent(engine));
            Assert.IsInstanceOf<GameStartEvent>(TestHelpers.WaitNextEvent(engine));

            HeroGarageStartEvent garageStart = (HeroGarageStartEvent)TestHelpers.WaitNextEvent(engine);

            // Exiting the garage leads the game engine to start the world map; WaitUntilEvent
            // skips any events in between.
            garageStart.Engine.Exit();

            IGameEvent evt = TestHelpers.WaitUntilEvent(engine, typeof(WorldMapStartEvent));
            var startWorldMap = (WorldMapStartEvent)evt;
            IWorldMapEngine mapEngine = startWorldMap.Engine;

            // EnterDungeon queues the selection and ends the map loop, so both events follow in
            // that order.
            mapEngine.EnterDungeon(new WorldMapDungeon{ area = 1, dungeon = 1 });

            Assert.IsInstanceOf<WorldMapDungeonSelected>(TestHelpers.WaitNextEvent(engine));
            Assert.IsInstanceOf<WorldMapExitEvent>(TestHelpers.WaitNextEvent(engine));
        }

        private WorldMapData GetWorldMap()
        {
            return new WorldMapData{
                areas = new List<WorldMapArea>{}
            };
        }
    }
}
