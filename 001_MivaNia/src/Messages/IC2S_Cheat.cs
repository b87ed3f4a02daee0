/*
 * Message contract carrying cheat values for gold, lives, gems, experience, soul counters, soul
 * circle and crowns, plus a hero id.
 */
using System.Collections.Generic;

namespace MivaNia.Messages {
	public interface IC2S_Cheat {
		int gold {get; }
		int lives {get; }
		int gems {get; }
		string hero_id {get; }
		int xp {get; }
		IEnumerable<ISoulCounter> Isoul_counters { get; }
		int soul_circle {get; }
		int crown_area {get; }
		int crown_dungeon {get; }
	}
}
