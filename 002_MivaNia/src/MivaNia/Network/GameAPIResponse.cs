/*
 * Pairs a success flag with the typed payload of a game API response.
 */
using MivaNia.Messages;
using UnityEngine.SceneManagement;
using UnityEngine;
using MivaNia.Util;

namespace MivaNia.Network
{
    public class GameAPIResponse<TResponse> where TResponse : class
    {
        public bool Ok { get; set; }
        public TResponse Value;
    }
}
