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

            Assert.IsNotNull(TestHelpers.WaitNextEvent(engine) is GameLoadingEvent);

            GameConfig config = TestGameConfig.Get();
            engine.UpdateConfig(config);
            engine.UpdatePlayer(TestHelpers.NewPlayer(config));

            Assert.IsNotNull(TestHelpers.WaitNextEvent(engine) is GameConfigUpdatedEvent);
            Assert.IsNotNull(TestHelpers.WaitNextEvent(engine) is GamePlayerDataUpdatedEvent);
            Assert.IsNotNull(TestHelpers.WaitNextEvent(engine) is GameStartEvent);

            // The cast throws if the next event is not the garage start, so the exact order is
            // enforced here.
            HeroGarageStartEvent garageStart = (HeroGarageStartEvent)TestHelpers.WaitNextEvent(engine);

            // Leaving the garage hands control to the world map, which sends its start event.
            garageStart.Engine.Exit();

            IGameEvent evt = TestHelpers.WaitUntilEvent(engine, typeof(WorldMapStartEvent));
            var startWorldMap = (WorldMapStartEvent)evt;
            IWorldMapEngine mapEngine = startWorldMap.Engine;

            // Area and dungeon numbers start at 1.
            mapEngine.EnterDungeon(new WorldMapDungeon{ area = 1, dungeon = 1 });

            // Entering a dungeon yields a dungeon-selected event, then an exit event.
            Assert.IsNotNull(TestHelpers.WaitNextEvent(engine) is WorldMapDungeonSelected);
            Assert.IsNotNull(TestHelpers.WaitNextEvent(engine) is WorldMapExitEvent);
        }

        private WorldMapData GetWorldMap()
        {
            return new WorldMapData{
                areas = new List<WorldMapArea>{}
            };
        }
    }
}
