/*
 * Sends every exception that Unity logs to the game server as an error message with its stack
 * trace, each report running in its own coroutine.
 */
using System.Collections;
using MivaNia.Messages;
using MivaNia.Network;
using MivaNia.Util;
using UnityEngine;

namespace MivaNia
{

    public class ClientErrorReporter : MonoBehaviour
    {
        private void Start()
        {
            Application.logMessageReceived += OnLogException;
        }

        private IEnumerator ReportError(string message, string stackTrace)
        {
            var request = GameAPI.Instance.Error(new C2S_Error { error = message, stack_trace = stackTrace });
            yield return request.Start();
        }

        private void OnLogException(string message, string stackTrace, LogType logType)
        {
            // Only LogType.Exception is reported, so errors, asserts and warnings logged without
            // an exception are never sent.
            if (logType == LogType.Exception)
            {
                StartCoroutine(ReportError(message, stackTrace));
            }
        }
    }
}
