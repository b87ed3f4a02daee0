/*
 * Event types posted by the world map loop; each carries the engine so handlers can call back into
 * it, and the exit event's Dungeon is null after GoBack.
 */
using MivaNia.Engine;
using MivaNia.Messages;

namespace MivaNia.MetaGame
{
    public class WorldMapEvent : IGameEvent
    {
        public IWorldMapEngine Engine { get; set; }
    }

    public class WorldMapStartEvent : WorldMapEvent
    {
        public IWorldMapData MapData { get; set; }
    }

    public class WorldMapDungeonSelected : WorldMapEvent
    {
        public IWorldMapDungeon Dungeon { get; set; }
    }

    public class WorldMapExitEvent : WorldMapEvent
    {
        public IWorldMapDungeon Dungeon { get; set; }
    }
}
