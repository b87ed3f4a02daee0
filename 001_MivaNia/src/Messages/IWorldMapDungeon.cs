using System.Collections.Generic;

namespace MivaNia.Messages {
	/// <summary>
	/// Defines the information that shows up on a world-map screen. This can be changed and used to override config data.
	/// </summary>
	public interface IWorldMapDungeon{

		/// <summary>
		/// What is the bounds of the area
		/// </summary>
		int area {get;}

		/// <summary>
		/// What dungeon in the hero dungeon config is this.
		/// </summary>
		int dungeon {get;}

		/// <summary>
		/// Is this dungeon locked? Boss, queue, or gate dungeons are always locked. 
		/// </summary>
		WorldMapDungeonState state {get;}

		/// <summary>
		/// Was the dungeon designated a gate dungeon. This is a 100% chance of having a mandatory over that the players party must unlock. Showing up later with higher levels and newer heroes in their queue improves their chances.
		/// </summary>
		bool gate_dungeon {get;}

		/// <summary>
		/// Was the dungeon designated a boss dungeon. This is a 100% chance of having a mandatory boss dungeon that must be fought after finishing all roam dungeons in an area.
		/// </summary>
		bool boss_dungeon {get;}

		/// <summary>
		/// A list of ghosts that exist in this dungeon.
		/// </summary>
		IEnumerable<IGhostData> Ighosts {get;}

		/// <summary>
		/// A list of inhabitants that exist in this dungeon.
		/// </summary>
		IEnumerable<IGhostData> Iinhabitants {get;}

		/// <summary>
		/// Does this dungeon have a key master.
		/// </summary>
		bool key_master {get;}

		/// <summary>
		/// Does this dungeon have a salesman.
		/// </summary>
		bool salesman {get;}

		/// <summary>
		/// What % of the dungeon is completed 0-100
		/// </summary>
		int completion_percentage {get;}

		/// <summary>
		/// How many stages are in this dungeon.
		/// </summary>
		int stages {get;}

		/// <summary>
		/// A list of monsters that might appear in a stage.
		/// </summary>
		IEnumerable<string> Imonsters {get;}

		/// <summary>
		/// How many times have you attempted a dungeon.
		/// </summary>
		int attempts {get;}

		/// <summary>
		/// How many crowns do you have in this dungeon?
		/// </summary>
		int crowns {get;}
	}
	
}
