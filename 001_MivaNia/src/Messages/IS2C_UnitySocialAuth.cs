/*
 * Reply whose only member is an IPlayerData.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_UnitySocialAuth
{
    IPlayerData Iplayer {get;}
}
}
