/*
 * Evaluates a Catmull-Rom spline through the anchored positions of the child RectTransforms. One
 * extrapolated knot is added at each end so the curve passes through the first and last child.
 * Eval spreads t from 0 to 1 evenly over the segments. In play mode the knots are read once and
 * cached; outside play mode they are reread on every call. The editor gizmo draws the knots, the
 * curve and the point at gizmoT.
 */
using UnityEngine;

/// <summary>
/// Rectransform children are the knots.
/// </summary>
public class SplineBehaviour : MonoBehaviour {

	[Range(0, 1)]
	public float gizmoT;

	Vector2[] knots = null;

	public Vector2 Eval(float t) {
		Transform rootTransform = transform;
		// With fewer than two children there is no segment, so zero is returned.
		if (rootTransform.childCount < 2) {
			return Vector3.zero;
		}
		if(!Application.isPlaying || knots == null){
			// Children fill slots 1..n; slots 0 and n+1 are set by ExtrapolateEndKnots.
			knots = new Vector2[rootTransform.childCount + 2];
			
			for (var i = 0; i < rootTransform.childCount; i++) {
				knots[i+1] = ((RectTransform)rootTransform.GetChild(i)).anchoredPosition;
			}
			
			ExtrapolateEndKnots();
		}
		
		float steppedT = Mathf.Clamp01(t);
		
		// n children give n-1 segments. For example, with 5 children and t=0.6, there are 4
		// segments and interval = 1+2 = 3. The local t is Repeat(0.6, 0.25)*4 = 0.4, between the
		// third and fourth children.
		var intervalCount = knots.Length - 3;
		var interval = 1 + Mathf.FloorToInt(steppedT * intervalCount);
		// Only t=1 passes the last segment; it is pinned to the end of that segment.
		if (interval > intervalCount) {
			interval = intervalCount;
			steppedT = 1;
		}
		else {
			steppedT = Mathf.Repeat(steppedT, 1f/intervalCount) *  intervalCount;
		}
		
		return CatmullRom(steppedT, knots[interval - 1], knots[interval], knots[interval + 1], knots[interval + 2]);
	}

	void ExtrapolateEndKnots() {
		var knotsLength = knots.Length;

		// With two children each end is mirrored about its neighbour, which makes the curve a
		// straight line.
		if (knotsLength == 4) {
			knots[0] = knots[1] - (knots[2] - knots[1]);
			knots[3] = knots[2] + (knots[2] - knots[1]);
		}
		else {
			// Otherwise, for end knots A, B, C, the point B+0.5(B-C) is mirrored about A; the far
			// end is handled the same way.
			knots[0] = knots[1] - (knots[2] + 0.5f * (knots[2] - knots[3]) - knots[1]);
			knots[knotsLength - 1] = knots[knotsLength - 2] - (knots[knotsLength - 3] + 0.5f * (knots[knotsLength - 3] - knots[knotsLength - 4]) - knots[knotsLength - 2]);
		}
	}

	void OnDrawGizmos () {
		Transform rootTransform = transform;
		if (rootTransform.childCount < 2) {
			return;
		}
		// Refreshes the same array that Eval caches, so the gizmo also updates the knots Eval will
		// use.
		if(knots == null || knots.Length != rootTransform.childCount + 2) {
			knots = new Vector2[rootTransform.childCount + 2];
		}

		for (var i = 0; i < rootTransform.childCount; i++) {
			knots[i+1] = ((RectTransform)rootTransform.GetChild(i)).anchoredPosition;
		}

		ExtrapolateEndKnots();

		Gizmos.color = Color.white;
		var transformPosition = transform.position;
		var previousPosition = knots[1];

		var divisions = 20;

		// draw knots
		for (var i = 1; i < knots.Length - 1; i++) {
			Gizmos.DrawWireSphere(transformPosition + (Vector3) knots[i], 10f);
		}

		// draw spline
		for (var i = 1; i < knots.Length-2; i++) {
			for (var j = 0; j < divisions; j++) {
				// Starts at 1/divisions because previousPosition already holds the segment start.
				float amt = (j+1) / (float) divisions;
				Vector2 pos = CatmullRom(amt, knots[i - 1], knots[i], knots[i + 1], knots[i + 2]);
				Gizmos.DrawLine (transformPosition + (Vector3)previousPosition, transformPosition + (Vector3) pos);
				previousPosition = pos;
			}
		}

		Gizmos.color = Color.red;

		//draw gizmoT marker
		Gizmos.DrawWireSphere (transformPosition + (Vector3) Eval(gizmoT), 10f);
	}

	/// <summary>
	/// Uniform Catmull-Rom: returns p1 at t=0 and p2 at t=1, with tangents taken from p0 and p3.
	/// </summary>
	static Vector2 CatmullRom(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3) {
		var a =      0.5f * (2f * p1);
		var b =      0.5f * (p2 - p0);
		var c =      0.5f * (2f * p0 - 5f * p1 + 4f * p2 - p3);
		var d =      0.5f * (-p0 + 3f * p1 - 3f * p2 + p3);
		return a + b * t + c * t * t + d * t * t * t;
	}
}
