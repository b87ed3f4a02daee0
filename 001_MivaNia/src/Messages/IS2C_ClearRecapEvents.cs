using Util.CruShared;

namespace MivaNia.Messages
{
/// <summary>
/// Reply to clearing the recap events; carries no fields.
/// </summary>
public interface IS2C_ClearRecapEvents
{
}
}
