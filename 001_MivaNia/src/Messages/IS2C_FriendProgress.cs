/*
 * Reply listing friends as IPublicPlayerInfo, each with its location data.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_FriendProgress
{
    IEnumerable<IPublicPlayerInfo> Ifriends {get;}
}
}
