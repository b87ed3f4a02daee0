/*
 * Door states: open, unlocked but closed, or locked.
 */
namespace MivaNia.Messages {
	public enum DoorState {
		Open,
		Unlocked,
		Locked,
	}

}
