namespace MivaNia.Network {
	/// <summary>
	/// One request GameAPI sends over its socket: the framed message, then either the inflated
	/// reply or a failure.
	/// </summary>
	public interface IWebSocketRequest {
		byte[] GetPayload();
		void Fail();
		void Success(byte[] bytes);
	}
}
