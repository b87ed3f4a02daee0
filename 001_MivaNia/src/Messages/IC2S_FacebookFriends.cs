/*
 * Exposes a sequence of IFacebookFriend records, each an id and names.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_FacebookFriends
{
    IEnumerable<IFacebookFriend> Ifriends {get;}
}
}
