/*
 * Ammunition kinds in the Messages namespace, with lowercase member names.
 */
namespace MivaNia.Messages {
	public enum AmmoType {
		ammo1,
		arrow1,
		arrow2,
		syrup,
		fireball,
		poison_dagger,
		booger,
	}
}
