/*
 * Pairs a locale with a hash string; IS2C_L10N carries both fields as well.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IL10NConfig
{
    string locale {get;}
    string hash {get;}
}
}
