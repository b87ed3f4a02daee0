/*
 * Carries a single locale string, the same shape as IC2S_LocaleSelected.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_L10N
{
    string locale {get;}
}
}
