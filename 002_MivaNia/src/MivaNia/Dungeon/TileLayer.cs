using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Dbg = TorvaRio.Debug.Dbg;
using MivaNia.Util;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
	// Individual levels of a dungeon, each of which has its own TileLayer, able to display each tiles and hide
	// those that are not explored.
	public abstract class TileLayer : MonoBehaviour
	{
		#region Editor settings
		public GameObject tilePrefab;
		public float fadeDuration;
		public string sortingLayerName;
		#endregion
		#region Fields
		// Axis aligned rectangle region of all tiles in the layer
		IntRect bounds;
		// All the tiles, ordered in scanline order
		SpriteRenderer[] tileObjects;
		// Active animations on tiles
		Dictionary<int, System.Tuple<SpriteRenderer, float, bool>> anims;
		// To avoid allocations
		List<int> animRemoveList = new List<int>();
		#endregion

		protected TileLayer()
		{
		}

		protected abstract Sprite GetTile(Stage stage, IntVec2 p);
		protected virtual IntVec2 TopRightPad { get { return IntVec2.zero; } }
		protected virtual IntVec2 BottomLeftPad { get { return IntVec2.zero; } }

		void Update()
		{
			// Nothing is animating
			if (anims == null) return;

			UpdateAnimations();
		}

		// Called when the player enters a level for the first time
		public void Setup(Stage stage)
		{
			// Allocate memory for all tiles and calc bounds
			bounds = CalcBounds(stage);
			// Row-major index: with bounds 10 wide starting at (2,3), tile (4,5) lands at (5-3)*10
			// + (4-2) = 22.
			tileObjects = new SpriteRenderer[bounds.Size.x * bounds.Size.y];

			// Always allocate an animation dict, to avoid 2 per frame code paths in Update()
			anims = new Dictionary<int, System.Tuple<SpriteRenderer, float, bool>>();

			// Refresh the tiles
			Refresh(stage);
		}

		// Called when the level is torn down (and will be re-setup later)
		public void Teardown()
		{
			// Return all tiles
			foreach (var tileObject in tileObjects)
			{
				// NOTE This might be null if nothing was ever refreshed at this position
				if (tileObject != null) UnitySingleton<ObjectPool>.Instance.ReturnObject(tileObject.gameObject);
			}

			// No tiles
			tileObjects = null;
			// Update checks anims for null to skip animating after teardown.
			anims.Clear();
			anims = null;
		}

		#region Drawing stuff
		IntRect CalcBounds(Stage stage)
		{
			// Obtain stage bounds, and apply user-specified pads at each side

			var mapBounds = stage.Map.Bounds;
			var layerBounds = IntRect.MinExclMax(
				mapBounds.Min + new IntVec2(-BottomLeftPad.x, -BottomLeftPad.y),
				mapBounds.ExclMax + new IntVec2(TopRightPad.x, TopRightPad.y)
			);

			return layerBounds;
		}

		// Refresh all tiles in the level
		public void Refresh(Stage stage)
		{
			foreach (var p in bounds)
				Refresh(stage, p);
		}

		// Refresh the specified tiles in the level
		public void Refresh(Stage stage, IEnumerable<IntVec2> ps)
		{
			foreach (var p in ps)
				Refresh(stage, p);
		}

		public void Refresh(Stage stage, IntVec2 p)
		{
			// Assumes p lies inside bounds; a point outside gives a wrong or out-of-range index.
			var i = (p.y - bounds.Min.y) * bounds.Size.x + (p.x - bounds.Min.x);

			var sprite = GetTile(stage, p);

			// A tile with no sprite keeps its pooled object, only faded out, so it can be shown
			// again without another request.
			if (sprite == null)
			{
				// No tile
				if (tileObjects[i] != null) SetTileVisibility(tileObjects[i], false);
			}
			else if (tileObjects[i] == null)
			{
				// Create a new object for this tile
				var o = UnitySingleton<ObjectPool>.Instance.RequestObject(tilePrefab);
				var r = o.GetComponent<SpriteRenderer>();
				r.sprite = sprite;
				r.color = Color.white;
				r.sortingLayerName = sortingLayerName;
				o.transform.parent = transform;
				// Offset by half a unit so each sprite is centred in its grid cell.
				o.transform.localPosition = new Vector3(0.5f + p.x, 0.5f + p.y, 0f);
				tileObjects[i] = r;
			}
			else
			{
				SetTileVisibility(tileObjects[i], true);
				tileObjects[i].sprite = sprite;
			}
		}

		void UpdateAnimations()
		{
			var t = Time.time;

			// Collect items to remove in here, to avoid another per frame allocation
			animRemoveList.Clear();

			foreach (var kvp in anims)
			{
				var startTime = kvp.Value.Item2;
				// Item2 holds the start time of the fade; once fadeDuration has
				// passed the final alpha is set.
				if (t - startTime >= fadeDuration)
				{
					// This animation is done
					if (kvp.Value.Item3)
					{
						// The tile is becoming visible
						kvp.Value.Item1.color = Color.white;
						animRemoveList.Add(kvp.Key);
					}
					else
					{
						// The tile is becoming hidden
						kvp.Value.Item1.color = new Color(1f, 1f, 1f, 0f);
						// Hidden tiles are deactivated only after the fade out ends, so they stay
						// drawn while fading.
						kvp.Value.Item1.gameObject.SetActive(false);
						animRemoveList.Add(kvp.Key);
					}
				}
				else
				{
					// Fraction of the fade elapsed; at half of fadeDuration a fade in gives alpha
					// 0.5, and so does a fade out.
					var a = Mathf.Lerp(0f, 1f, (t - startTime) / fadeDuration);
					kvp.Value.Item1.color = new Color(1f, 1f, 1f, kvp.Value.Item3 ? a : 1.0f - a);
				}
			}

			// Removal happens after the loop, because removing from a dictionary while enumerating
			// it throws.
			foreach (var k in animRemoveList)
				anims.Remove(k);
		}

		void SetTileVisibility(SpriteRenderer r, bool v)
		{
			// See if this tile is already animating
			var iD = r.GetInstanceID();
			System.Tuple<SpriteRenderer, float, bool> anim;
			anims.TryGetValue(iD, out anim);

			// Not animating?
			if (anim == null && r.gameObject.activeSelf == v) return;

			// Already animating the change?
			if (anim != null && anim.Item3 == v) return;

			// Animation setter has changed mind
			if (anim != null) anims.Remove(iD);

			// Start the new animation
			r.gameObject.SetActive(true); // Active already if changing mind
			// The fade restarts from full range at the current time, so reversing mid-fade jumps
			// to alpha 0 or 1 first.
			anims.Add(iD, System.Tuple.Create(r, Time.time, v));
		}
		#endregion
	}
}
