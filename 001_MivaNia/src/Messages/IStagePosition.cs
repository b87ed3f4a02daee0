/*
 * A lowercase x and y pair, distinct from ISerializablePosition's X and Y.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IStagePosition
{
    int x {get;}
    int y {get;}
}
}
