using System.Collections;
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
        }

        /// <summary>
        /// Sends the push token message to the server; the coroutine ends when the request
        /// completes.
        /// </summary>
        private IEnumerator MakePushTokenRequest(C2S_PushTokens msg)
        {
            var request = GameAPI.Instance.PushTokens(msg);
            yield return request.Start();
        }
    }
}
