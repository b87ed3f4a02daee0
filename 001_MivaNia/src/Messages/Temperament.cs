/*
 * Monster temperaments, numbered from pacifist at 0 up to berserker at 4.
 */
namespace MivaNia.Messages
{
	public enum Temperament
	{
		pacifist = 0,
		defensive = 1,
		neutral = 2,
		aggressive = 3,
		berserker = 4,
	};
}
