/*
 * A tile layer that shades cells that are not visible by how near a visible map cell is: sprite1
 * within the 3 by 3 block around them, sprite2 within the 5 by 5 block, else nothing.
 */
using System;
using TorvaRio;
using Crutils;
using TorvaRio.Math;

namespace MivaNia.Dungeon {
public class VisibilityLayer2 : TileLayer {
	override protected IntVec2 TopRightPad {
		get { return new IntVec2(5, 8); }
	}

	override protected IntVec2 BottomLeftPad {
		get { return new IntVec2(5, 8); }
	}

	private UnityEngine.Sprite sprite1;
	private UnityEngine.Sprite sprite2;

	public void SetSprites(UnityEngine.Sprite sprite1, UnityEngine.Sprite sprite2) {
		this.sprite1 = sprite1;
		this.sprite2 = sprite2;
	}

	protected override UnityEngine.Sprite GetTile(Stage stage, IntVec2 p) {
		if (stage.Map.Bounds.Contains(p) && stage.Visibility.Get(p)) {
			return null;
		}

		foreach (IntVec2 p2 in IntRect.MinSize(p - IntVec2.one, 3 * IntVec2.one)) {
			if (stage.Map.Bounds.Contains(p2) && stage.Visibility.Get(p2)) {
				return sprite1;
			}
		}

		// For p = (4,4) and a visible cell at (6,4), the 3 by 3 block spans 3..5 and misses it,
		// but the 5 by 5 block spans 2..6, which gives sprite2.
		foreach (IntVec2 p2 in IntRect.MinSize(p - 2 * IntVec2.one, 5 * IntVec2.one)) {
			if (stage.Map.Bounds.Contains(p2) && stage.Visibility.Get(p2)) {
				return sprite2;
			}
		}

		return null;
	}
}
}
