/*
 * Moves one reward particle along a spline for duration seconds after each enable, then
 * deactivates it so the pool can reuse it.
 */
using UnityEngine;

namespace MivaNia.MetaGame
{
	public class HeroGarageDungeonRewardsParticle : MonoBehaviour
	{
		public float duration;
		public SplineBehaviour trajectory;

		private float enabledTime;
		private RectTransform rectTransform;

		private Vector2 noise;

		private void Awake()
		{
			rectTransform = GetComponent<RectTransform> ();
			noise = Random.insideUnitCircle;
		}

		private void OnEnable()
		{
			enabledTime = Time.time;
			rectTransform.anchoredPosition = trajectory.Eval (0);
		}

		void Update ()
		{
			float t = (Time.time - enabledTime) / duration;
			if (t > 1) {
				gameObject.SetActive (false);
				return;
			}
			// The factor is 0 at t = 0 and 1 and peaks at 1 at t = 0.5, bowing the path up to 40
			// units in a direction fixed per instance.
			var noiseMod = (1.0f - (2 * t - 1) * (2 * t - 1)) * noise;
			rectTransform.anchoredPosition = trajectory.Eval (t) + noiseMod * 40;
		}
	}
}
