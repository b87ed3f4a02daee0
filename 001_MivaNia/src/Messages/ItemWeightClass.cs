/*
 * Item weight classes, from none at 0 up to heavy at 3.
 */
namespace MivaNia.Messages
{
	public enum ItemWeightClass
	{
		none = 0,
		low = 1,
		medium = 2,
		heavy = 3,
		
	};
}
