namespace MivaNia.Network {
	/// <summary>
	/// Which server GameAPI connects to; Custom takes GameAPI.customServerAddress.
	/// </summary>
	public enum EnvType {
		Local,
		Dev,
		Beta,
		Prod,
		Custom
	}
}
