using System.Collections.Generic;

namespace MivaNia.Messages {
	/// <summary>
	/// Map is composed of areas which are a group of 5 dungeons and able to door between one another.
	/// </summary>
	public interface IWorldMapArea{
		
		/// <summary>
		/// Which area is this in the world map data
		/// </summary>
		int area {get;}

		/// <summary>
		/// What 5 dungeons are going to be in this area? If this is the first dungeon, the first one is assumed to be free to start. In the future each area will require N crowns to unlock the next.
		/// </summary>
		IEnumerable<IWorldMapDungeon> Idungeons {get;}

		/// <summary>
		/// How many crowns are needed before progressing the before dungeon.
		/// </summary>
		IEnumerable<IWorldMapCrownRequirement> Icrown_requirements {get;}
	}
	
}
