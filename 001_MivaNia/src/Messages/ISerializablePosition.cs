/*
 * An integer X and Y pair used by the ISerializable snapshots.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ISerializablePosition
{
    int X {get;}
    int Y {get;}
}
}
