/*
 * Each LateUpdate in which relativeTo's local y has changed, moves this rect and sets its height
 * to span the distance beyond relativeTo's half height, plus offset.
 */
using System;
using UnityEngine;
namespace MivaNia.Util
{
	public class ParallaxResizer : MonoBehaviour
	{
		public RectTransform relativeTo;

		public int offset = 90;

		private float lastY;

		private void LateUpdate()
		{
			if (relativeTo.localPosition.y != this.lastY)
			{
				RectTransform rectTransform = base.transform as RectTransform;
				// For example, y of -500 and height 600 give an extent of 200, so the anchored y
				// is 290 and the height is 490.
				float extent = Math.Abs(relativeTo.localPosition.y) - relativeTo.rect.height * 0.5f;
				rectTransform.anchoredPosition = new Vector2(0f, this.offset + extent);
				rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, extent * 2f + this.offset);
				this.lastY = relativeTo.localPosition.y;
			}
		}
	}
}
