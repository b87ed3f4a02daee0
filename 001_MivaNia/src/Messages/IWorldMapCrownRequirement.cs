namespace MivaNia.Messages {
	/// <summary>
	/// Each dungeon requires a set amount of crowns in total to before you can progress to the next one. You can still pay gems to progress.
	/// </summary>
	public interface IWorldMapCrownRequirement{
		
		/// <summary>
		/// Which dungeon this requirement applies before.
		/// </summary>
		int before_dungeon {get;}

		/// <summary>
		/// How many crowns are needed before progressing the before dungeon.
		/// </summary>
		int crowns {get;}
	}
	
}
