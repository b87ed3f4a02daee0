/*
 * Packages C2S_ExitDungeon for GameAPI's queue. Setup packs the payload, and Start queues the
 * object and polls until the interface callbacks fill the S2C_ExitDungeon response or mark it
 * failed.
 */
using System.Collections;
using UnityEngine;
using MivaNia.Messages;

namespace MivaNia.Network {
	public class GameAPIRequestExitDungeon : IWebSocketRequest {
		private GameAPIResponse<S2C_ExitDungeon> response = new GameAPIResponse<S2C_ExitDungeon>();
		private byte[] postData;
		private bool completed = false;

		byte[] IWebSocketRequest.GetPayload() {
			return postData;
		}

		void IWebSocketRequest.Fail() {
			response.Ok = false;
			completed = true;
		}

		void IWebSocketRequest.Success(byte[] bytes) {
			response.Value = (S2C_ExitDungeon)WireProtocol.Unpack(bytes);
			response.Ok = true;
			completed = true;
		}

		public GameAPIResponse<S2C_ExitDungeon> Response { get { return response; } }

		public void Setup(C2S_ExitDungeon request) {
			postData = WireProtocol.Pack(request);
		}

		public Coroutine Start() {
			return GameAPI.Instance.StartCoroutine(Loop());
		}

		/// <summary>
		/// Checks completed once per frame and finishes on the first frame after Success or Fail
		/// sets it.
		/// </summary>
		private IEnumerator Loop() {
			GameAPI.Instance.Queue(this);

			while (!completed) {
				yield return null;
			}
		}
	}
}
