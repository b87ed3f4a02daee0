/*
 * One key and value string pair, as listed in IS2C_L10N.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IL10NEntry
{
    string key {get;}
    string value {get;}
}
}
