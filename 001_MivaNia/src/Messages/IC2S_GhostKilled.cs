/*
 * Carries one string, the identifier of a ghost.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_GhostKilled
{
    string ghost_id {get;}
}
}
