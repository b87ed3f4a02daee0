/*
 * Reply with a locale, its hash and a sequence of key and value entries.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_L10N
{
    string locale {get;}
    string hash {get;}
    IEnumerable<IL10NEntry> Idata {get;}
}
}
