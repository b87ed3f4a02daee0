/*
 * Reply whose only member is a result string, like IS2C_StartCamping.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_StopCamping
{
    string result {get;}
}
}
