/*
 * Runs the world map screen as an event loop. When the loop runs, it first emits a start event
 * carrying the game engine's world map. It then idles until the UI calls EnterDungeon or GoBack,
 * and finally emits an exit event naming the chosen dungeon. The exit flag and selected dungeon
 * are the state shared between those UI calls and the loop.
 */
using MivaNia.Engine;
using MivaNia.Util;
using MivaNia.Messages;
using System.Collections.Generic;

namespace MivaNia.MetaGame
{
    public class WorldMapEngine : EventLoop<IGameEvent>, IWorldMapEngine, IGameEventLoop
    {
        private readonly IGameEngine gameEngine;
        private IWorldMapDungeon selectedDungeon;

        private bool exit;

        public WorldMapEngine(GameEngine gameEngine)
        {
            this.gameEngine = gameEngine;

            StartEventLoop();
        }

        IWorldMapDungeon IWorldMapEngine.SelectedDungeon
        {
            get { return this.selectedDungeon; }
        }

        void IWorldMapEngine.EnterDungeon(IWorldMapDungeon dungeon)
        {
            selectedDungeon = dungeon;
            QueueEvent(new WorldMapDungeonSelected
            {
                Engine = this,
                Dungeon = dungeon
            });
            // Set after queuing, so the selection event is already waiting when the loop sees the
            // flag; the world map test expects it before WorldMapExitEvent.
            this.exit = true;
        }

        void IWorldMapEngine.GoBack()
        {
            this.selectedDungeon = null;
            this.exit = true;
        }

        protected override IEnumerator<IGameEvent> Loop()
        {
            yield return new WorldMapStartEvent
            {
                Engine = this,
                MapData = this.gameEngine.WorldMap
            };

            // Yielding null on each pass emits no event, so pollers see nothing until the exit
            // flag is set.
            while( this.exit == false ) {
                yield return null;
            }

            yield return new WorldMapExitEvent
            {
                Engine = this,
                Dungeon = this.selectedDungeon,
            };
        }

        bool IGameEventLoop.HasCompleted { get { return HasCompleted; } }

        IGameEvent IGameEventLoop.PollEvent()
        {
            return PollEvent();
        }
    }
}
