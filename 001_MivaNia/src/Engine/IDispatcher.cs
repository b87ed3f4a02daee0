/*
 * Contract for registering event handlers and trying to dispatch game events to them.
 */
using System.Runtime.CompilerServices;


namespace MivaNia.Engine {
	public interface IDispatcher {
		bool TryDispatch(IGameEvent ev);
		void Register(IGameEventHandler handler);
		void Deregister(IGameEventHandler handler);
	}
}
