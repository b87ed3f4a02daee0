/*
 * Hero skills. none comes first, so it is the enum's default value.
 */
namespace MivaNia.Messages {
    public enum HeroSkill {
        none,
		lockpicking,
		thieving,
		melee,
		tracking,
		hovering,
		digging,
		ranged,
		immunity,
		magic,
		nightvision,
		hunting,
		duality,
		vampirism,
		brawling,
    }
}
