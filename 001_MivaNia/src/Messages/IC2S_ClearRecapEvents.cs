using Util.CruShared;

namespace MivaNia.Messages
{
/// <summary>
/// Asks the server to clear the player's recap events; carries no fields.
/// </summary>
public interface IC2S_ClearRecapEvents
{
}
}
