/*
 * Carries one long time value; IS2C_Ping declares the same field.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_Ping
{
    long time {get;}
}
}
