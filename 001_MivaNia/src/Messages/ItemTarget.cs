/*
 * Names what an item is aimed at: nothing, one actor or an area.
 */
namespace MivaNia.Messages
{
	public enum ItemTarget
	{
		none = 0,
		actor = 1,
		area = 2,
	};
}
