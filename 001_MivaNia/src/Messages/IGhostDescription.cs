/*
 * Places one IGhostData at an IStagePosition inside a stage.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IGhostDescription
{
    IStagePosition Iposition {get;}
    IGhostData Ighost {get;}
}
}
