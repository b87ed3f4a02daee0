/*
 * An id, first name and last name, shaped like IC2S_FacebookLogin.
 */
using Util.CruShared;

namespace MivaNia.Messages
{
public interface IFacebookFriend
{
    string id {get;}
    string first_name {get;}
    string last_name {get;}
}
}
