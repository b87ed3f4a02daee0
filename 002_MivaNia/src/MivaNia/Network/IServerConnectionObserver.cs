using MivaNia.Messages;

namespace MivaNia.Network {
	/// <summary>
	/// Told of each successful auth, the first and every one after a reconnect.
	/// </summary>
	public interface IServerConnectionObserver {
		void OnAuthComplete(S2C_Auth authResponse);
	}
}
