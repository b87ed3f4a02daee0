/*
 * Reply with a long time field, as in IC2S_Ping, plus a long server_time.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IS2C_Ping
{
    long time {get;}
    long server_time {get;}
}
}
