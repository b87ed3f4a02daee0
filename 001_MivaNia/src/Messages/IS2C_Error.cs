/*
 * Reply whose only member is a reported boolean flag.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_Error
{
    bool reported {get;}
}
}
