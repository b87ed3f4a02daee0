/*
 * A shape with int width and height and a long Mask.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ISerializableShape
{
    int Width {get;}
    int Height {get;}
    long Mask {get;}
}
}
