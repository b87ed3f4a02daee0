using Util.CruShared;

namespace MivaNia.Messages
{
/// <summary>
/// Reply to a locale selection; carries no fields.
/// </summary>
public interface IS2C_LocaleSelected
{
}
}
