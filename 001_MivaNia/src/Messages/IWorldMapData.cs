using System.Collections.Generic;

namespace MivaNia.Messages {
	/// <summary>
	/// Defines which dungeons to display as islands as well as their requirements to unlock.
	/// </summary>
	public interface IWorldMapData{
		
		/// <summary>
		/// Areas are grouping of 5 dungeons.
		/// </summary>
		IEnumerable<IWorldMapArea> Iareas {get;}

		/// <summary>
		/// World map has a chance for gold to drop on their own when certain areas are unlocked.
		/// </summary>
		IEnumerable<IGoldDropData> Igold_drops {get;}
	}
	
}
