/*
 * Map dimensions, start and end positions, and tiles as a raw byte array.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ISerializableMap
{
    int Width {get;}
    int Height {get;}
    ISerializablePosition IStart {get;}
    ISerializablePosition IEnd {get;}
    byte[] Tiles {get;}
}
}
