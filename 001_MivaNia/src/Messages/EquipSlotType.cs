/*
 * Equipment slot kinds are numbered from 1, so the default value 0 names no member.
 */
namespace MivaNia.Messages {
	public enum EquipSlotType {
		weapon = 1,
		armor = 2,
		backpack = 3,
		magic = 4,
	}
}
