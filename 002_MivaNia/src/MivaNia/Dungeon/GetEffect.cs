/*
 * Shows one floating pickup label. Reset picks one of the size roots, fills its image and text
 * from a GetEffectDescription and hides the group. The Run coroutine then waits out the delay,
 * shows the label, moves the root along the curve and, if asked, pulses its colors. IsRunning
 * stays true from Reset until the animation ends or the object is disabled, and the owner polls it
 * to recycle the label.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

namespace MivaNia.Dungeon {
	public class GetEffect : MonoBehaviour {
		public RectTransform[] roots;
		private RectTransform visibleRoot;

		public AnimationCurve animPath;
		public float animPathScale;
		public float animDuration;
		public float blinkSpeed = 3;

		public bool IsRunning { get; private set; }

		void Awake() {
			foreach (var root in roots) {
				var text = root.FindChild("Text").GetComponent<TextMeshProUGUI>();
				// Gives each root's text its own copy of its font material, so the underlay colors
				// set later change only this label.
				text.fontMaterial = Object.Instantiate(text.fontSharedMaterial);
			}
		}

		public void Reset(GetEffectDescription fx, string str, float delay, int size) {
			// hide until delay is passed
			GetComponent<CanvasGroup>().alpha = 0;

			// size indexes roots directly, so it must be below roots.Length, and only that root
			// stays active.
			visibleRoot = roots[size];
			foreach (var root in roots) {
				root.gameObject.SetActive(root == visibleRoot);
			}
			visibleRoot.anchoredPosition = Vector2.zero;

			var image = visibleRoot.Find("Image").GetComponent<Image>();
			var text = visibleRoot.Find("Text").GetComponent<TextMeshProUGUI>();

			if (fx.sprite != null) {
				image.gameObject.SetActive(true);
				image.sprite = fx.sprite;
			} else {
				image.gameObject.SetActive(false);
			}

			text.color = fx.textColor;
			text.fontSharedMaterial.SetColor(TMPro.ShaderUtilities.ID_UnderlayColor, fx.shadowColor);
			text.text = str;

			IsRunning = true;
			StartCoroutine(Run(fx, delay));
		}

		void OnDisable() {
			// A disabled object also stops its coroutines, so clearing the flag here lets a label
			// deactivated mid-animation count as finished.
			IsRunning = false;
		}

		IEnumerator Run(GetEffectDescription fx, float delay) {
			if (delay > 0.01f) {
				yield return new WaitForSeconds(delay);
			}

			// show alpha
			GetComponent<CanvasGroup>().alpha = 1;

			var text = visibleRoot.Find("Text").GetComponent<TextMeshProUGUI>();

			float t0 = Time.time;
			float t = 0;
			// The do-while lays out the first frame at t = 0 even when animDuration is zero or
			// less.
			do {
				float y = animPathScale * animPath.Evaluate(t);
				visibleRoot.anchoredPosition = new Vector2(0, y);

				if (fx.blink) {
					// 0.0 .. 0.5 .. 1.0
					float v = Mathf.Repeat(t * blinkSpeed, 1);
					// With blinkSpeed 3 one cycle lasts 1/3 s. At t = 0.25, v = 0.75, so the color
					// is halfway back from the blink colors to the normal ones.
					if (v < 0.5f) {
						text.color = Color.Lerp(fx.textColor, fx.blinkTextColor, v*2);
						text.fontSharedMaterial.SetColor("_UnderlayColor", Color.Lerp(fx.shadowColor, fx.blinkShadowColor, v*2));
					} else {
						text.color = Color.Lerp(fx.blinkTextColor, fx.textColor, (v - 0.5f)*2);
						text.fontSharedMaterial.SetColor("_UnderlayColor", Color.Lerp(fx.blinkShadowColor, fx.shadowColor, (v - 0.5f)*2));
					}
				}

				yield return null;
				t = Time.time - t0;
			} while (t < animDuration);

			IsRunning = false;
		}
	}
}
