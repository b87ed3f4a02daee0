/*
 * Declares a single member, an int named dummy, like IC2S_FriendProgress.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_Revive
{
    int dummy {get;}
}
}
