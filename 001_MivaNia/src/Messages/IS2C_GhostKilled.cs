using Util.CruShared;

namespace MivaNia.Messages
{
/// <summary>
/// Reply to a ghost kill report; carries no fields.
/// </summary>
public interface IS2C_GhostKilled
{
}
}
