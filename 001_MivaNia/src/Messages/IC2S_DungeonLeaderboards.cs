/*
 * Message contract listing the dungeon locations whose leaderboards are requested.
 */
using System.Collections.Generic;

namespace MivaNia.Messages {

	public interface IC2S_DungeonLeaderboards {
		IEnumerable<IDungeonLocation> Ilocations {get;}
	}
}
