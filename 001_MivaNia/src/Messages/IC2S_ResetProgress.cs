/*
 * Carries a single boolean flag, declared as reset_all_heros.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_ResetProgress
{
    bool reset_all_heros {get;}
}
}
