/*
 * Contract for polling game events one at a time and checking completion.
 */
using System.Collections.Concurrent;

namespace MivaNia.Engine {
	public interface IGameEventLoop {
		bool HasCompleted { get; }
		IGameEvent PollEvent();
	}
}
