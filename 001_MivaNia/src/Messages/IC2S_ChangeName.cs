/*
 * Message contract carrying the requested new name.
 */
namespace MivaNia.Messages {

	public interface IC2S_ChangeName {
		string name {get;}
	}
}
