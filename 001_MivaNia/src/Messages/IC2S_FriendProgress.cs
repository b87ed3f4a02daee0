/*
 * Declares a single member, an int named dummy.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_FriendProgress
{
    int dummy {get;}
}
}
