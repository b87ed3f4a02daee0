/*
 * Contract for the game engine. It exposes player, config and world map data and takes updated
 * data. It also takes notices that the title screen or story animation has finished and that a
 * dungeon was exited, and Start begins it.
 */
using MivaNia.Messages;
using MivaNia.Dungeon;

namespace MivaNia.Engine {

    public interface IGameEngine: IGameEventLoop {
		IPlayerData PlayerData {get;}
		IGameConfig Config {get;}
        IWorldMapData WorldMap {get;}

		void UpdateConfig(IGameConfig config);
        void UpdatePlayer(IPlayerData player);
		void UpdateWorldMapData(IWorldMapData worldMap);
        void UpdateSaveGame(ISerializableDungeon saveGame);
		void SetTitleScreenFinished();
		void SetStoryAnimationFinished();
		void DungeonExited(DungeonExitedEvent exitEvent, S2C_ExitDungeon exitResponse);
        void Start();
    }
}
