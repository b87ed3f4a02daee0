/*
 * Positions an orthographic camera so a point given in map units appears centred in a UI
 * rectangle, optionally keeping the view inside the stage bounds. Every positioning or visibility
 * call first runs GetGameAreaSize. It reads the rectangle's world corners, converts them to screen
 * points and divides by the on-screen size of one map unit to get the visible area in map units.
 * After Follow is called, LateUpdate re-centres on that transform every frame. MatchPositionTop
 * and MatchPositionBottom shift the target by half the area height before the shared MatchPosition
 * logic runs.
 */
using UnityEngine;
using System;

namespace MivaNia.Dungeon
{
	public class CameraController : MonoBehaviour
	{
		public RectTransform gameArea;

		public bool clampAgainstMapBounds;

		private Transform followTarget;
		/// <summary>
		/// Default bounds of 20 by 20 map units from the origin apply until SetMapBounds replaces
		/// them.
		/// </summary>
		private Rect stageBoundsInMapUnits = new Rect (0f, 0f, 20f, 20f);

		// cached variables for efficient computation
		private Vector3[] worldCorners = new Vector3[4];

		/// <summary>
		/// LateUpdate runs after every Update, so the camera sees the target's position after it
		/// has moved this frame.
		/// </summary>
		void LateUpdate ()
		{
			if (followTarget != null) {
				MatchPosition (followTarget.position);
			}
		}

		public void SetMapBounds (Rect rect)
		{
			stageBoundsInMapUnits = rect;
		}

		public void Follow (Transform t)
		{
			followTarget = t;
		}

		public void MatchPositionTop (Vector3 targetPositionInMapUnits)
		{
			Rect gameAreaInScreenPoints;
			float tileSizeInScreenPoints, gameAreaWidthInMapUnits, gameAreaHeightInMapUnits;
			GetGameAreaSize (out gameAreaInScreenPoints, out tileSizeInScreenPoints, out gameAreaWidthInMapUnits, out gameAreaHeightInMapUnits);

			// Putting the camera centre half a view below the target places the target on the top
			// edge of the game area, before any clamping.
			targetPositionInMapUnits.y -= 0.5f * gameAreaHeightInMapUnits;
			MatchPosition (targetPositionInMapUnits);
		}

		public void MatchPositionBottom (Vector3 targetPositionInMapUnits)
		{
			Rect gameAreaInScreenPoints;
			float tileSizeInScreenPoints, gameAreaWidthInMapUnits, gameAreaHeightInMapUnits;
			GetGameAreaSize (out gameAreaInScreenPoints, out tileSizeInScreenPoints, out gameAreaWidthInMapUnits, out gameAreaHeightInMapUnits);

			// The mirror of MatchPositionTop: the target lands on the bottom edge of the game
			// area.
			targetPositionInMapUnits.y += 0.5f * gameAreaHeightInMapUnits;
			MatchPosition (targetPositionInMapUnits);
		}

		private void GetGameAreaSize (out Rect gameAreaInScreenPoints, out float tileSizeInScreenPoints, out float gameAreaWidthInMapUnits, out float gameAreaHeightInMapUnits)
		{
			// The cached corner array is refilled on each call; taking the min and max over all
			// four corners gives the bounding box whatever the corner order.
			gameArea.GetWorldCorners (worldCorners);

			float minX = Mathf.Min (Mathf.Min (worldCorners [0].x, worldCorners [1].x), Mathf.Min (worldCorners [2].x, worldCorners [3].x));
			float minY = Mathf.Min (Mathf.Min (worldCorners [0].y, worldCorners [1].y), Mathf.Min (worldCorners [2].y, worldCorners [3].y));
			float maxX = Mathf.Max (Mathf.Max (worldCorners [0].x, worldCorners [1].x), Mathf.Max (worldCorners [2].x, worldCorners [3].x));
			float maxY = Mathf.Max (Mathf.Max (worldCorners [0].y, worldCorners [1].y), Mathf.Max (worldCorners [2].y, worldCorners [3].y));

			Vector3 p1 = UnityEngine.Camera.main.WorldToScreenPoint (new Vector3 (minX, minY, 0f));
			Vector3 p2 = UnityEngine.Camera.main.WorldToScreenPoint (new Vector3 (maxX, maxY, 0f));
			gameAreaInScreenPoints = Rect.MinMaxRect (p1.x, p1.y, p2.x, p2.y);
			// One map unit spans Screen.height / (2 × orthographicSize) pixels; for example, 1080
			// / (2 × 5) = 108 pixels per unit.
			tileSizeInScreenPoints = Screen.height / (GetComponent<Camera> ().orthographicSize * 2);
			// For example, a game area 540 pixels wide at 108 pixels per unit is 5 map units wide.
			gameAreaWidthInMapUnits = gameAreaInScreenPoints.width / tileSizeInScreenPoints;
			gameAreaHeightInMapUnits = gameAreaInScreenPoints.height / tileSizeInScreenPoints;
		}

		public void MatchPosition (Vector3 targetPositionInMapUnits)
		{
			Rect gameAreaInScreenPoints;
			float tileSizeInScreenPoints, gameAreaWidthInMapUnits, gameAreaHeightInMapUnits;
			GetGameAreaSize (out gameAreaInScreenPoints, out tileSizeInScreenPoints, out gameAreaWidthInMapUnits, out gameAreaHeightInMapUnits);

			float x = targetPositionInMapUnits.x, y = targetPositionInMapUnits.y;
			if (clampAgainstMapBounds) {
				// If the stage fits inside the view, the camera centres on the stage. Otherwise
				// its centre is kept at least half a view inside each edge: with xMin 0 and a
				// 5-unit view, any x below 2.5 becomes 2.5.
				if (stageBoundsInMapUnits.width <= gameAreaWidthInMapUnits) {
					x = stageBoundsInMapUnits.center.x;
				} else {
					if (x <= stageBoundsInMapUnits.xMin + 0.5f * gameAreaWidthInMapUnits) {
						x = stageBoundsInMapUnits.xMin + 0.5f * gameAreaWidthInMapUnits;
					} else if (x >= stageBoundsInMapUnits.xMax - 0.5f * gameAreaWidthInMapUnits) {
						x = stageBoundsInMapUnits.xMax - 0.5f * gameAreaWidthInMapUnits;
					}
				}
				// Same rule vertically: the camera either centres on a short stage or keeps half a
				// view height from the top and bottom edges.
				if (stageBoundsInMapUnits.height <= gameAreaHeightInMapUnits) {
					y = stageBoundsInMapUnits.center.y;
				} else {
					if (y <= stageBoundsInMapUnits.yMin + 0.5f * gameAreaHeightInMapUnits) {
						y = stageBoundsInMapUnits.yMin + 0.5f * gameAreaHeightInMapUnits;
					} else if (y >= stageBoundsInMapUnits.yMax - 0.5f * gameAreaHeightInMapUnits) {
						y = stageBoundsInMapUnits.yMax - 0.5f * gameAreaHeightInMapUnits;
					}
				}
			}
			// ad hoc adjustment
			x -= 0.5f * gameAreaInScreenPoints.xMin / tileSizeInScreenPoints;
			// Together with the line above, this shifts the camera by half the game area's pixel
			// offset from the screen's lower-left corner, converted to map units. An area starting
			// 216 pixels from the left at 108 pixels per unit moves the camera 1 unit left. The
			// shift is applied after clamping.
			y -= 0.5f * gameAreaInScreenPoints.yMin / tileSizeInScreenPoints;

			// camera position matches targetPosition
			transform.position = new Vector3 (x, y, transform.position.z);
		}

		// test whether specified position is on visible area of the game area from current camera point of view
		public bool IsOnScreen (Vector3 targetPositionInMapUnits)
		{
			Rect gameAreaInScreenPoints;
			float tileSizeInScreenPoints, gameAreaWidthInMapUnits, gameAreaHeightInMapUnits;
			GetGameAreaSize (out gameAreaInScreenPoints, out tileSizeInScreenPoints, out gameAreaWidthInMapUnits, out gameAreaHeightInMapUnits);

			// Each axis compares the distance from the camera position, minus a one-unit margin,
			// with half the view. With a 5-unit-wide view and the camera at x 10, a target at 12.9
			// passes (1.9 < 2.5) and one at 13.6 fails.
			return (
				Math.Abs (transform.position.x - targetPositionInMapUnits.x) - 1f < 0.5f * gameAreaWidthInMapUnits
				&& Math.Abs (transform.position.y - targetPositionInMapUnits.y) - 1f < 0.5f * gameAreaHeightInMapUnits
			);
		}
	}
}
