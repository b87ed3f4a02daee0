/*
 * Holds an id, a user name and a sequence of friend id strings.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_UnitySocialAuth
{
    string id {get;}
    string user_name {get;}
    IEnumerable<string> Ifriends {get;}
}
}
