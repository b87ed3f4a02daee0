/*
 * Pairs a token string with the PushTokenType it belongs to.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_PushTokens
{
    string token {get;}
    PushTokenType token_type {get;}
}
}
