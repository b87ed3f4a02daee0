namespace MivaNia.Engine {
	/// <summary>
	/// Marker for everything an event loop yields and the dispatcher routes.
	/// </summary>
	public interface IGameEvent {
	}
}
