namespace MivaNia.Network {
	/// <summary>
	/// The game's connection to its server, as Main starts it.
	/// </summary>
	public interface IServerConnection {
		bool IsConnected { get; }
		void SetConfigCache(IClientConfigCache cache);
		void SetObserver(IServerConnectionObserver obs);
		void StartConnect();
	}
}
