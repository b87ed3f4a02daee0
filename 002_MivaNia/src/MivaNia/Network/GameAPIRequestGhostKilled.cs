/*
 * Performs one C2S_GhostKilled request through GameAPI's queue. Setup packs it, Start queues it
 * and waits, and Success unpacks an S2C_GhostKilled while Fail marks the response as not Ok.
 */
using System.Collections;
using UnityEngine;
using MivaNia.Messages;

namespace MivaNia.Network {
	public class GameAPIRequestGhostKilled : IWebSocketRequest {
		private GameAPIResponse<S2C_GhostKilled> response = new GameAPIResponse<S2C_GhostKilled>();
		private byte[] postData;
		private bool completed = false;

		byte[] IWebSocketRequest.GetPayload() {
			return postData;
		}

		void IWebSocketRequest.Fail() {
			// Value is left as it was, so read it only when Ok is true.
			response.Ok = false;
			completed = true;
		}

		void IWebSocketRequest.Success(byte[] bytes) {
			response.Value = (S2C_GhostKilled)WireProtocol.Unpack(bytes);
			response.Ok = true;
			completed = true;
		}

		public GameAPIResponse<S2C_GhostKilled> Response { get { return response; } }

		public void Setup(C2S_GhostKilled request) {
			postData = WireProtocol.Pack(request);
		}

		public Coroutine Start() {
			return GameAPI.Instance.StartCoroutine(Loop());
		}

		private IEnumerator Loop() {
			GameAPI.Instance.Queue(this);

			while (!completed) {
				yield return null;
			}
		}
	}
}
