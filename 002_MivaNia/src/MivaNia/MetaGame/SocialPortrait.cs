/*
 * Shows a user's portrait on a RawImage, fetching Facebook or platform-profile pictures on demand
 * and caching them in a static dictionary shared by every portrait. SetPortrait queues only ids
 * that are not yet cached. The next LateUpdate of any instance sends the queued ids and clears the
 * queues, and each instance then shows the cached texture for its id or else the image's starting
 * texture. Platform profiles return avatar URLs, which the receiving instance downloads one at a
 * time from Update.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

namespace MivaNia.MetaGame
{
    [RequireComponent(typeof(RawImage))]
    public class SocialPortrait : MonoBehaviour
    {
        [System.Diagnostics.Conditional("DEBUG")]
        static void log(string msg)
        {
        }

        RawImage target;

        Texture empty;

        string activeGooglePlayPictureRequest;

        /// <summary>
        /// The id this portrait displays; a null or empty id shows the image's starting texture.
        /// </summary>
        string id = string.Empty;

        Dictionary<string, string> pendingGooglePlayPictureRequests = new Dictionary<string, string>();

        /// <summary>
        /// Shared across all instances, so a picture loaded once is reused by every portrait with
        /// that id.
        /// </summary>
        private static Dictionary<string, Texture> portraits = new Dictionary<string, Texture>();
        /// <summary>
        /// Ids waiting for a request; because these are sets, several portraits of the same user
        /// produce a single request.
        /// </summary>
        private static HashSet<string> gcIds = new HashSet<string>();
        private static HashSet<string> fbIds = new HashSet<string>();

        public void SetPortrait(UserPortraitType portaitType, string userId)
        {
            this.id = userId;
            // Shows the placeholder at once; LateUpdate swaps in the picture once it is cached.
            target.texture = empty;

            // Ids that are empty or already cached are not queued again.
            if (!string.IsNullOrEmpty(userId) && !portraits.ContainsKey(userId))
            {
                if (portaitType == UserPortraitType.FACEBOOK)
                {
                    fbIds.Add(userId);
                }
                else
                {
                    gcIds.Add(userId);
                }
            }
        }

        public void Clear()
        {
            id = null;
        }

        #region Unity messages
        void Awake()
        {
            target = GetComponent<RawImage>();
            // The texture already set on the RawImage serves as the placeholder.
            empty = target.texture;
        }

        // Unity doesn't let us issue network calls from UI events, so defer the loading until now
        void LoadPortraits()
        {
            if(gcIds.Count > 0)
            {
                // All queued platform ids go out in a single LoadUsers call, and the queue is
                // cleared right after so the next frame does not send them again.
                Social.LoadUsers(gcIds.ToArray(), PortraitsLoaded);
                gcIds.Clear();
            }
            if(fbIds.Count > 0)
            {
                foreach(var fbId in fbIds)
                {
                    // Facebook pictures are requested with one call per id, at 128 by 128.
                    FBGraph.LoadPicture(fbId, 128, 128, PortraitLoadedFromFB);
                }
                fbIds.Clear();
            }
        }

        void LateUpdate()
        {
            LoadPortraits();

            if (!string.IsNullOrEmpty(id) && portraits.ContainsKey(id))
            {
                target.texture = portraits[id];
            }
            else
            {
                target.texture = empty;
            }
        }

        void PortraitLoadedFromFB(string fbId, Texture2D texture)
        {
            // Stored under the Facebook id, so any portrait showing that id picks it up in its
            // next LateUpdate.
            portraits[fbId] = texture;
        }

        void PortraitsLoaded(IUserProfile[] profiles)
        {
            if (profiles != null)
            {
                // Each profile is cast to the Google Play profile type; profiles without an avatar
                // URL are skipped and get no picture.
                foreach (GooglePlayGames.PlayGamesUserProfile googlePlayProfile in profiles)
                {
                    if (googlePlayProfile.AvatarURL != null)
                    {
                        // Queued on this instance and keyed by profile id, so a repeated id keeps
                        // only the latest URL.
                        pendingGooglePlayPictureRequests[googlePlayProfile.id] = googlePlayProfile.AvatarURL;
                    }
                }
            }
        }

        IEnumerator LoadGooglePlayProfilePicture(string id, string url)
        {
            // A random eight-digit r parameter makes each request URL different.
            url = string.Format("{0}?r={1}", url, UnityEngine.Random.Range(10000000, 99999999));
            var www = new WWW(url);
            
            yield return www;
            
            var downloaded = www.error == null ? www.texture : null;
            if (www.error != null)
            {
            }
            else if (downloaded != null)
            {
                // The download is copied into a new Texture2D and then destroyed, so only the copy
                // is kept in the cache.
                var tex = new Texture2D(downloaded.width, downloaded.height);
                tex.SetPixels32(downloaded.GetPixels32());
                tex.Apply();
                Destroy(downloaded);
                
                portraits[id] = tex;
            }

            www.Dispose();

            // Cleared on failure as well so the next pending URL can start; a failed id gets no
            // entry in portraits.
            pendingGooglePlayPictureRequests.Remove(id);
            activeGooglePlayPictureRequest = null;
        }
        
        void Update()
        {
            // Only one download runs at a time; activeGooglePlayPictureRequest stays set until the
            // coroutine finishes.
            if (activeGooglePlayPictureRequest == null && pendingGooglePlayPictureRequests.Count > 0)
            {
                var first = pendingGooglePlayPictureRequests.First();
                StartCoroutine(LoadGooglePlayProfilePicture(first.Key, first.Value));
                activeGooglePlayPictureRequest = first.Key;
            }
        }
        #endregion
    }
}
