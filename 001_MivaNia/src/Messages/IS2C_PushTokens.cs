/*
 * Reply whose only member is an int named dummy.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_PushTokens
{
    int dummy {get;}
}
}
