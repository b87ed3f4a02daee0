/*
 * Dungeon progress states on the world map. Finished is 4, not 3, so the values are not
 * consecutive.
 */
namespace MivaNia.Messages
{
	public enum WorldMapDungeonState {
		locked = 0,
		unlocked = 1,
		visited = 2,
		finished = 4,
	};
}
