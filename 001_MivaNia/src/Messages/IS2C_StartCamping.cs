/*
 * Reply whose only member is a result string.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_StartCamping
{
    string result {get;}
}
}
