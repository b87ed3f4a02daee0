/*
 * Social data: a gc id, name and friend list, plus an fb id, friend list and first and last name.
 */
using System.Collections.Generic;
using System.Collections;
using Util.CruShared;

namespace MivaNia.Messages
{
public interface ISocialNetworkInfo
{
    string gc_id {get;}
    string gc_name {get;}
    IEnumerable<ISocialNetworkFriend> Igc_friends {get;}
    string fb_id {get;}
    IEnumerable<ISocialNetworkFriend> Ifb_friends {get;}
    string fb_first_name {get;}
    string fb_last_name {get;}
}
}
