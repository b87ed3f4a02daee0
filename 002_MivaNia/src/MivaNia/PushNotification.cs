/*
 * Gets this device's push token from Firebase Messaging and sends it to the game server.
 * RefreshToken starts a coroutine that polls the token task and then posts it, with the token type
 * set from whether the platform is iPhone.
 */
using System.Collections;
using System.Threading.Tasks;
using Firebase.Messaging;
using MivaNia.Messages;
using MivaNia.Network;
using MivaNia.Util;
using TorvaRio.Debug;
using UnityEngine;

namespace MivaNia
{

    public class PushNotification : UnitySingleton<PushNotification>
    {
        public void RefreshToken()
        {
            StartCoroutine(SendToken());
        }

        /// <summary>
        /// Waits for this device's push token from the notification service and sends it with the
        /// platform's token type.
        /// </summary>
        private IEnumerator SendToken()
        {
            Task<string> tokenTask = FirebaseMessaging.GetTokenAsync();
            // Polling once per frame keeps the continuation inside the coroutine on Unity's main
            // thread.
            while (!tokenTask.IsCompleted)
                yield return null;
            // A faulted or canceled task sends nothing, and nothing is retried until RefreshToken
            // is called again.
            if (tokenTask.Status == TaskStatus.RanToCompletion)
                yield return MakePushTokenRequest(new C2S_PushTokens {
                    token = tokenTask.Result,
                    token_type = Application.platform == RuntimePlatform.IPhonePlayer ? PushTokenType.apple : PushTokenType.google
                });
        }

        private IEnumerator MakePushTokenRequest(C2S_PushTokens msg)
        {
            var request = GameAPI.Instance.PushTokens(msg);
            yield return request.Start();
        }
    }
}
