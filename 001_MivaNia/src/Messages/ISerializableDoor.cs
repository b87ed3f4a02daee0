/*
 * Door snapshot: position, DoorState and pick count.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ISerializableDoor
{
    ISerializablePosition IPosition {get;}
    DoorState State {get;}
    int PickCount {get;}
}
}
