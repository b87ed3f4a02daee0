namespace MivaNia.Engine {
	/// <summary>
	/// Marker for dispatcher handlers: the dispatcher finds public HandleEvent(T) overloads by
	/// reflection.
	/// </summary>
	public interface IGameEventHandler {
	}

	public interface IGameEventHandler<T> : IGameEventHandler {
		void HandleEvent(T ev);
	}
}
