/*
 * Carries one string, player_id, and has no other member.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_UpdatePlayer
{
    string player_id {get;}
}
}
