/*
 * Positions the aiming markers in the dungeon: a target sprite on a grid cell, a sight line from
 * the hero, a cut-point sprite where a blocked ray stops, and a square of highlight cells. Awake
 * builds the highlight pool once, and Set reuses it by toggling each cell. Reset hides every
 * marker, and Set turns back on only those that fit the current aim.
 */
using UnityEngine;
using System;
using Crutils;
using TorvaRio.Math;
using System.Collections.Generic;

namespace MivaNia.Dungeon {
public class Trajectory : MonoBehaviour {
	public SpriteRenderer target;

	public SightLine sightLine;
	public SpriteRenderer cutPoint;

	public GameObject highlightPrefab;
	public Transform highlightRoot;

	/// <summary>
	/// This is the half-width of the highlight square in cells, so a radius of 8 gives a 17 by 17
	/// grid.
	/// </summary>
	public int highlightMaxRadius = 8;

	/// <summary>
	/// This pool is keyed by HighlightOffset and is filled only when highlightRoot is set, so each
	/// use sits behind that same null check.
	/// </summary>
	private Dictionary<int, GameObject> highlightObjs;
	private IntRect highlightBounds;

	private void Awake() {
		if (highlightRoot != null) {
			highlightBounds = IntRect.MinInclMax(-highlightMaxRadius * IntVec2.one,
				highlightMaxRadius * IntVec2.one);

			highlightObjs = new Dictionary<int, GameObject>();
			foreach (IntVec2 p in highlightBounds) {
				GameObject o = Instantiate(highlightPrefab);
				o.transform.parent = highlightRoot;
				o.transform.localPosition = new Vector3(p.x, p.y, 0);

				highlightObjs.Add(HighlightOffset(p), o);
			}
		}
	}

	private int HighlightOffset(IntVec2 p) {
		// Flattens a point with both coordinates in -r..r into a row-major index with stride 2r+1;
		// with r = 8, (-8,-8) gives 0 and (1,0) gives 8*17+9 = 145.
		return (p.y + highlightMaxRadius) * (2 * highlightMaxRadius + 1) + (p.x + highlightMaxRadius);
	}

	public void Reset() {
		target.gameObject.SetActive(false);
		sightLine.gameObject.SetActive(false);
		cutPoint.gameObject.SetActive(false);

		if (highlightRoot != null) {
			highlightRoot.gameObject.SetActive(false);
		}
	}

	public void Set(Stage stage, Vector3 worldPos, bool unobstructed, bool showTargetIfObstructed, Func<IntVec2, IntVec2, bool> highlightFunc) {
		// The aimed position is floored to a cell, so (2.7, -0.2) becomes (2, -1); the sprites
		// then add 0.5 to sit at the cell centre.
		IntVec2 logicalTargetPos = new IntVec2( Mathf.FloorToInt(worldPos.x), Mathf.FloorToInt(worldPos.y) );
		bool unobstructedTarget = true;
		
		IntVec2 highlightCenter = logicalTargetPos;

		if (unobstructed) {
			target.gameObject.SetActive(true);
			target.transform.localPosition = new Vector3(logicalTargetPos.x + 0.5f, logicalTargetPos.y + 0.5f, 0);

			if (logicalTargetPos == stage.Hero.Position) {
				sightLine.gameObject.SetActive(false);
			} else {
				sightLine.gameObject.SetActive(true);
				sightLine.Set((Vector2)stage.Hero.Position + 0.5f * Vector2.one,
					new Vector2(worldPos.x, worldPos.y));
			}

			cutPoint.gameObject.SetActive(false);
		} else {
			IntVec2 logicalRayPoint;
			TorvaRio.UniMath.Vector2 cutPos;
			stage.Raycast(stage.Hero, new Vector2(worldPos.x, worldPos.y), out logicalRayPoint, out cutPos);

			if (showTargetIfObstructed) {
				target.gameObject.SetActive(true);
				target.transform.localPosition = new Vector3(logicalRayPoint.x + 0.5f, logicalRayPoint.y + 0.5f, 0);

				highlightCenter = logicalRayPoint;
			} else {
				target.gameObject.SetActive(false);
				// Clearing this flag also turns off the highlights below.
				unobstructedTarget = false;
			}

			Vector2 heroMid = (Vector2)stage.Hero.Position + 0.5f * Vector2.one;
			// If the cut point lies within about 0.03 units of the hero centre (squared distance
			// under 0.001), the ray is blocked at once, so neither the line nor the cut marker is
			// drawn.
			if ((heroMid - (Vector2)cutPos).sqrMagnitude < 0.001f) {
				sightLine.gameObject.SetActive(false);
				cutPoint.gameObject.SetActive(false);
			} else {
				sightLine.gameObject.SetActive(true);
				sightLine.Set((Vector2)stage.Hero.Position + 0.5f * Vector2.one,
					(Vector2)cutPos);

				cutPoint.gameObject.SetActive(true);
				cutPoint.transform.localPosition = new Vector3(cutPos.x, cutPos.y, 0);
			}
		}

		if (highlightRoot != null) {
			// The highlight function is called only on this path, and only when the target is
			// shown and a function is supplied.
			if (!unobstructedTarget || highlightFunc == null) {
				highlightRoot.gameObject.SetActive(false);
			} else {
				highlightRoot.gameObject.SetActive(true);
				highlightRoot.localPosition = new Vector3(highlightCenter.x + 0.5f, highlightCenter.y + 0.5f, 0);

				foreach (IntVec2 p in highlightBounds) {
					// The function gets the absolute cell and the centre, so callers can judge
					// each cell against the aimed cell.
					highlightObjs[HighlightOffset(p)].SetActive( highlightFunc(p + highlightCenter, highlightCenter) );
				}
			}
		}
	}
}
}
