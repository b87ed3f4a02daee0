/*
 * Message contract naming the hero whose energy refill is checked.
 */
namespace MivaNia.Messages {

	public interface IC2S_CheckEnergyRefill {
		string hero_id {get;}
	}
}
