/*
 * Message contract reporting an error text and its stack trace.
 */
using TorvaRio.Debug;

namespace MivaNia.Messages {

	public interface IC2S_Error {
		string error {get;}
		string stack_trace {get;}
	}
}
