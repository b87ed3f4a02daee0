/*
 * Monster roaming styles. The room and path kinds each also come in tank and sit forms.
 */
namespace MivaNia.Messages
{
	public enum MonsterRoamType
	{
		room = 0,
		path = 1,
		tankroom = 2,
		tankpath = 3,
		sitroom = 4,
		sitpath = 5,
		random = 6,
		dark = 7,
	};
}
