/*
 * Message contract carrying the gold drop data being claimed.
 */
namespace MivaNia.Messages {

	public interface IC2S_ClaimGoldDrop {
		IGoldDropData Idrop {get;}
	}
}
