/*
 * Wraps one social-auth call as a socket request. Setup packs the message into the payload. Start
 * runs a coroutine on GameAPI.Instance that queues the request and waits frame by frame. Fail or
 * Success then sets Ok and ends the wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MivaNia.Messages;
using MivaNia.Util;

namespace MivaNia.Network {
	public class GameAPIRequestUnitySocialAuth : IWebSocketRequest {
		public GameAPIResponse<S2C_UnitySocialAuth> response = new GameAPIResponse<S2C_UnitySocialAuth>();
		private byte[] postData;

		private bool completed = false;
		/// <summary>
		/// This is set when the object is built, not when Start runs.
		/// </summary>
		private DateTime started = DateTime.UtcNow;

		byte[] IWebSocketRequest.GetPayload() {
			return postData;
		}

		void IWebSocketRequest.Fail() {
			response.Ok = false;
			completed = true;
		}

		void IWebSocketRequest.Success(byte[] bytes) {
			response.Value = Deserialize(bytes);
			response.Ok = true;
			completed = true;
		}

		public GameAPIResponse<S2C_UnitySocialAuth> Response { get { return response; } }
		public DateTime StartedAt { get { return started; } }

		public void Setup(C2S_UnitySocialAuth request) {
			// Call Setup before Start, or the queued request hands out a null payload.
			this.postData = Serialize(request);
		}

		public Coroutine Start() {
			return GameAPI.Instance.StartCoroutine(Loop());
		}

		protected S2C_UnitySocialAuth Deserialize(byte[] bytes) {
			return (S2C_UnitySocialAuth)WireProtocol.Unpack(bytes);
		}

		protected byte[] Serialize(C2S_UnitySocialAuth message) {
			return WireProtocol.Pack(message);
		}

		private IEnumerator Loop() {
			GameAPI.Instance.Queue(this);

			// The coroutine ends only after Fail or Success marks the request completed.
			while (!completed) {
				yield return null;
			}
		}

		public override string ToString() {
			return "[GameAPIRequestUnitySocialAuth postDataLength=" + (postData != null ? postData.Length.ToString() : "null") + "]";
		}
	}
}
