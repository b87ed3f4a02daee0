/*
 * Show and Hide change activeSelf only when it differs; Show also snaps a UI element's anchored
 * position to zero before activating it.
 */
using UnityEngine;

namespace UnityEngine {
	public static class GameObjectExtensions {
		public static void Show(this GameObject gameObject) {
			if (!gameObject.activeSelf) {
                RectTransform rt = gameObject.transform as RectTransform;
                if (rt != null) {
                    rt.anchoredPosition = new Vector2(0.0f, 0.0f);
                }

				gameObject.SetActive(true);
			}
		}

		public static void Hide(this GameObject gameObject) {
			if (gameObject.activeSelf) {
				gameObject.SetActive(false);
			}
		}
	}
}
