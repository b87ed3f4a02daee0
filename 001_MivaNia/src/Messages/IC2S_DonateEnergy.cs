/*
 * Message contract naming the camper id for an energy donation.
 */
namespace MivaNia.Messages {
	public interface IC2S_DonateEnergy {
		string camper_id {get;}
	}
}
