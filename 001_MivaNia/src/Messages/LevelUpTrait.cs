/*
 * Trait choices for a level up. Numbering starts at 1, so the default value 0 names no trait.
 */
namespace MivaNia.Messages
{
	public enum LevelUpTrait
	{
		strength = 1,
		agility = 2,
		brains = 3,
	};
}
