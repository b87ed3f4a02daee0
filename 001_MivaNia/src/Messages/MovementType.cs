namespace MivaNia.Messages
{
	/// <summary>
	/// Values are read from config, so members keep their numbers.
	/// </summary>
	public enum MovementType
	{
		walk = 0,
		walktrain = 1, // no special abilities
		fly = 2, // only operates over en/dis-abled monsters
	};
}
