/*
 * Carries a single locale string, the same shape as IC2S_L10N.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_LocaleSelected
{
    string locale {get;}
}
}
