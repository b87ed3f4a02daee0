/*
 * A tile layer that draws the set sprite over every cell except visible cells inside the map, so
 * cells outside the map are always covered.
 */
using System;
using TorvaRio;
using Crutils;
using TorvaRio.Math;

namespace MivaNia.Dungeon {
public class VisibilityLayer : TileLayer {
	override protected IntVec2 TopRightPad {
		get { return new IntVec2(5, 8); }
	}

	override protected IntVec2 BottomLeftPad {
		get { return new IntVec2(5, 8); }
	}

	private UnityEngine.Sprite sprite;

	public void SetSprite(UnityEngine.Sprite sprite) {
		this.sprite = sprite;
	}

	protected override UnityEngine.Sprite GetTile(Stage stage, IntVec2 p) {
		if (stage.Map.Bounds.Contains(p) && stage.Visibility.Get(p)) {
			return null;
		}

		return sprite;
	}
}
}
