/*
 * Holds three strings: an id plus a first and last name.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IC2S_FacebookLogin
{
    string id {get;}
    string first_name {get;}
    string last_name {get;}
}
}
