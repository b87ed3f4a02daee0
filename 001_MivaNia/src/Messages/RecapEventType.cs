namespace MivaNia.Messages
{
	/// <summary>
	/// Starts at 1; a zero value matches no event and should be treated as unknown.
	/// </summary>
	public enum RecapEventType
	{
		receive_energy = 1, // gained energy, money, or items by people who donate
		friend_passed = 2, // friend still alive w/ party
		ghost_killed = 3, // killed a monster friend
		ally_available = 4
	};
}
