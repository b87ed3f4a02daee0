/*
 * Effects a smoke can carry: blindness, confusion or poison, numbered 0 to 2.
 */
namespace MivaNia.Messages
{
	public enum SmokeEffectBit
	{
		Blindness = 0,
		Confusion = 1,
		Poison = 2,
	};
}
