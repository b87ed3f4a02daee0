/*
 * Holds the sprite, the text and underlay colors, and optional blink colors for one GetIcon
 * floater.
 */
using System;
using UnityEngine;

namespace MivaNia.Dungeon {
	[Serializable]
	public class GetEffectDescription {
		public GetIcon id;
		public Sprite sprite;
		public Color textColor;
		public Color shadowColor;
		public bool blink;
		public Color blinkTextColor;
		public Color blinkShadowColor;
	}
}
