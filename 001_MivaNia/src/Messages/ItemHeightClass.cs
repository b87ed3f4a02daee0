namespace MivaNia.Messages
{
	/// <summary>
	/// Values are stored in config data, so members must keep their numbers.
	/// </summary>
	public enum ItemHeightClass
	{
		none = 0,
		half = 1, // applies to clothing and items and positioning display
		full = 2, // applies to clothing and items
	};
}
