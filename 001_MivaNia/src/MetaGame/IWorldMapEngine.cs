/*
 * Game loop for the world map screen: it holds the selected dungeon and can enter a dungeon or go
 * back.
 */
using MivaNia.Engine;
using MivaNia.Messages;

namespace MivaNia.MetaGame
{
	public interface IWorldMapEngine : IGameEventLoop
	{
		IWorldMapDungeon SelectedDungeon { get; }
		void EnterDungeon(IWorldMapDungeon dungeon);

		void GoBack();
	}
}
