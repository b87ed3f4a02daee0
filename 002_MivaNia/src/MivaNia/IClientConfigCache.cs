using MivaNia.Messages;

namespace MivaNia {
	/// <summary>
	/// Holds the last game config received, so its hash can go with the next auth.
	/// </summary>
	public interface IClientConfigCache {
		/// <summary>
		/// Null while no config is cached.
		/// </summary>
		IGameConfig GetCachedGameConfig();
	}
}
