/*
 * Carries one string id of the achievement to unlock.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_UnlockAchievement
{
    string id {get;}
}
}
