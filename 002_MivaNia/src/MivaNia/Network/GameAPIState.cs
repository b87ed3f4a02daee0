namespace MivaNia.Network {
	/// <summary>
	/// GameAPI's connection state. CLOSED comes first, so a new GameAPI stays closed until
	/// StartConnect.
	/// </summary>
	public enum GameAPIState {
		CLOSED,
		CONNECT_START,
		CONNECT_WAIT,
		CONNECTED_WEBSOCKET_OPEN,
		CONNECTED_WORKING,
		CONNECTED_AUTH_DONE,
		CLOSING
	}
}
