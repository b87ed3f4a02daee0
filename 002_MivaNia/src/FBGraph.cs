/*
 * Wraps Facebook Graph API calls for a profile picture, the player's own name and the list of
 * friends who have the app installed. Each request call returns its request object at once and
 * fills it later from the API callback, so callers poll Completed and then Ok. Friend loading
 * pages through results by reissuing the same request with the offset taken from the response's
 * next link, until no next link or offset remains.
 */
using UnityEngine;
using System.Collections.Generic;
using MivaNia.Messages;
using Facebook.Unity;
using System.Text.RegularExpressions;
using System;

public static class FBGraph {

    /// <summary>
    /// onComplete runs only when a picture arrives; an error is logged and a missing texture is
    /// ignored, and in both cases the callback never runs.
    /// </summary>
    public static void LoadPicture(string facebookId, int width, int height, Action<string, Texture2D> onComplete) {
        FB.API(GraphUtil.GetPictureQuery(facebookId, width, height, null, false), HttpMethod.GET, (IGraphResult result) => {
            if (result.Error != null) {
                Debug.LogError(result.Error);
                return;
            }
            if (result.Texture == null) {
                return;
            }

            onComplete(facebookId, result.Texture);
        });
    }

    /// <summary>
    /// Returns before any data arrives; Friends grows page by page, and Completed is set only after
    /// the last page or a failure.
    /// </summary>
    public static FriendListRequest QueryFriends() {
        var request = new FriendListRequest {
            Friends = new List<FacebookFriend>(),
            offset = 0,
        };

        QueryFriends(request);
        return request;
    }

    private static void QueryFriends(FriendListRequest request) {
        // friends_limit sets the page size, and the request's offset makes each later page
        // continue where the previous one ended.
        request.QueryString = string.Format("/me/friends?fields=first_name,last_name,id,installed,picture.width(128).height(128)&limit={0}&offset={1}", (int)friends_limit, request.offset);
        FB.API(request.QueryString, HttpMethod.GET, result => ProcessFacebookFriendList(result, request));
    }
    private static long friends_limit= 25;


    private static void ProcessFacebookFriendList(IGraphResult result, FriendListRequest request) {
        if (!ResultOK(result)) {
            request.Fail(result);
            return;
        }
        if (result.ResultDictionary != null && result.ResultDictionary.ContainsKey("data")) {
            var data = result.ResultDictionary["data"] as List<object>;

            // storing the friends in the request in case we need to paginate
            var friendList = new List<FacebookFriend>(request.Friends);

            foreach (Dictionary<string, object> row in data) {
                string facebookId;
                bool installed;
                Utilities.TryGetValue(row, "installed", out installed);
                Utilities.TryGetValue(row, "id", out facebookId);
                // Only rows with a non-empty id whose installed flag is true are kept; all other
                // rows are dropped.
                if (!string.IsNullOrEmpty(facebookId) && installed) {
                    var friend = new FacebookFriend {
                        id = facebookId,
                        first_name = row.GetValueOrDefault<string>("first_name", true),
                        last_name = row.GetValueOrDefault<string>("last_name", true),
                    };

                    friendList.Add(friend);
                }
            }

            request.Friends = friendList;

            if (result.ResultDictionary.ContainsKey("paging")) {
                var paging = result.ResultDictionary["paging"] as Dictionary<string, object>;
                string nextPage;
                int nextOffset = -1;
                Utilities.TryGetValue(paging, "next", out nextPage);
                if (nextPage != null) {
                    // The offset is parsed from the next link: a link containing "offset=25"
                    // matches "offset=25", the second regex pulls "25", and the request is
                    // reissued with offset 25.
                    Match match = Regex.Match(nextPage, @"offset\=([0-9]+)");
                    if (match.Success) {
                        Match digits = Regex.Match(match.Value, @"([0-9]+)");
                        if (digits.Success) {
                            nextOffset = Int32.Parse(digits.Value);
                        }
                    }
                }
                // A next link without an offset leaves nextOffset at -1, which ends paging as a
                // success with the friends gathered so far.
                if (nextOffset > -1) {
                    request.offset = nextOffset;
                    QueryFriends(request);
                }
                else {
                    request.Success();
                }
            }
            else {
                request.Success();
            }
            
        }
        else {
            request.Fail(result);
        }
        
    }

    /// <summary>
    /// A result counts as OK only if it exists, was not cancelled and has an empty error string.
    /// </summary>
    private static bool ResultOK(IResult result) {
        return !(result == null || result.Cancelled || !string.IsNullOrEmpty(result.Error));
    }

    /// <summary>
    /// Base for the request objects: Completed and Ok change only through Success and Fail.
    /// </summary>
    public class FBGraphRequest {
        public bool Completed { get; private set; }
        public bool Ok { get; private set; }
        public string QueryString { get; set; }
        public string ErrorString { get; set; }

        public void Success() {
            Ok = true;
            Completed = true;
        }

        public void Fail(IResult result) {
            Completed = true;
            Ok = false;
            // An empty error text leaves any earlier ErrorString in place.
            if (!string.IsNullOrEmpty(result.Error)) {
                ErrorString = result.Error;
            }
        }

        public override string ToString() {
            return string.Format("[{3}:  Ok={0}, QueryString={1}, ErrorString={2}]", Ok, QueryString, ErrorString, GetType());
        }
    }

    public class PlayerInfoRequest : FBGraphRequest {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        /// <summary>
        /// Returns immediately; Id and the names are filled only when the answer succeeds, just
        /// before Success is called.
        /// </summary>
        public static PlayerInfoRequest LoadPlayerInfo() {
            var request = new PlayerInfoRequest {
                QueryString = "/me?fields=id,first_name,last_name"
            };

            FB.API(request.QueryString, HttpMethod.GET, res => {
                if (!ResultOK(res)) {
                    request.Fail(res);
                    return;
                }

                request.Id = res.ResultDictionary["id"] as string;
                request.FirstName = res.ResultDictionary["first_name"] as string;
                request.LastName = res.ResultDictionary["last_name"] as string;
                request.Success();
            });

            return request;
        }
    }

    public class FriendListRequest : FBGraphRequest {
        public List<FacebookFriend> Friends { get; set; }
        /// <summary>
        /// Graph API offset of the next page to query; it starts at 0.
        /// </summary>
        public int offset { get; set; }
    }
}
