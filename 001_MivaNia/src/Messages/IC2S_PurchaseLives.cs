using Util.CruShared;

namespace MivaNia.Messages
{
/// <summary>
/// Asks the server to sell lives for gems; carries no fields.
/// </summary>
public interface IC2S_PurchaseLives
{
}
}
