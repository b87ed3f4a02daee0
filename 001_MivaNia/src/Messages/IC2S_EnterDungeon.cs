/*
 * Message contract giving the area index, dungeon index and seed for entering a dungeon.
 */
namespace MivaNia.Messages {

	public interface IC2S_EnterDungeon {
		int area_index {get;}
		int dungeon_index {get;}
		string seed { get; }
	}
}
