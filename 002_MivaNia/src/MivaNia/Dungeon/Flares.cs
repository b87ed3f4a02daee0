/*
 * Places pooled light objects for a dungeon stage: static torches and lanterns read from map
 * tiles, an elevator flare at the final stage's end position, and carried or soul flares added at
 * runtime. Setup must run first because it creates both lists, and Teardown sets them to null, so
 * Setup is needed again after it. UpdateTorches returns only the static lights to the pool and
 * rebuilds them, leaving carried flares alone. UpdateVisibility also covers only the static
 * lights.
 */
using System.Collections.Generic;
using TorvaRio.Math;
using UnityEngine;
using MivaNia.Util;

namespace MivaNia.Dungeon {
	public class Flares : UnitySingleton<Flares> {
		public GameObject torchLeftPrefab;
		public GameObject torchRightPrefab;
		public GameObject torchUpPrefab;
		public GameObject torchDownPrefab;
		public GameObject lanternLeftPrefab;
		public GameObject lanternRightPrefab;
		public GameObject lanternUpPrefab;
		public GameObject lanternDownPrefab;
		public GameObject elevatorFlarePrefab;
		public GameObject torchFreePrefab;
		public GameObject harvestedSoulFlarePrefab;

		public Camera flareCam;
		private List<Torch> torchObjects;
		private List<Torch> carriedTorchObjects;

		public void Setup(Stage stage) {
			this.torchObjects = new List<Torch>();
			this.carriedTorchObjects = new List<Torch>();
			this.UpdateTorches(stage);
		}

		public void UpdateTorches(Stage stage) {
			foreach (Torch torch in torchObjects) {
				MivaNia.Util.ObjectPool.Instance.ReturnObject(torch.gameObject);
			}
			torchObjects.Clear();

			Map map = stage.Map;

			foreach (IntVec2 pos in map.Bounds) {
				// Passed to Torch.Init as the sorting order, so lower rows draw on top; with
				// height 20, a tile at y 5 gets 15.
				int downPosY = map.Height - pos.y; //need the transformed down position
				int self = map.Get(pos.x, pos.y);
				// North-facing lights are detected on the tile at y - 1 and placed on the current
				// tile, one row off from their own tile.
				int up = map.Get(pos.x, pos.y - 1);
				// Checked apart from the chain below, so an end tile can get both an elevator
				// flare and a torch or lantern.
				if (stage.IsFinalStage && pos == stage.Map.EndPos) {
					torchObjects.Add(CreateTorch(elevatorFlarePrefab, pos, downPosY));
				}
				// At most one torch or lantern per tile; north-facing checks win over the tile's
				// own value.
				if (up == Tile.TorchN) { //up and torch
					torchObjects.Add(CreateTorch(torchUpPrefab, pos, downPosY));
				}
				else if (up == Tile.LanternN) { //up and lantern
					torchObjects.Add(CreateTorch(lanternUpPrefab, pos, downPosY));
				}
				else if (self == Tile.TorchS) { //down and torch
					torchObjects.Add(CreateTorch(torchDownPrefab, pos, downPosY));
				}
				else if (self == Tile.LanternS) { //down and lantern
					torchObjects.Add(CreateTorch(lanternDownPrefab, pos, downPosY));
				}
				else if (self == Tile.TorchW) { //left and torch
					torchObjects.Add(CreateTorch(torchLeftPrefab, pos, downPosY));
				}
				else if (self == Tile.LanternW) { //left and lantern
					torchObjects.Add(CreateTorch(lanternLeftPrefab, pos, downPosY));
				}
				else if (self == Tile.TorchE) { //right and torch
					torchObjects.Add(CreateTorch(torchRightPrefab, pos, downPosY));
				}
				else if (self == Tile.LanternE) { //right and lantern
					torchObjects.Add(CreateTorch(lanternRightPrefab, pos, downPosY));
				}
			}
		}

		public void Teardown()
		{
			foreach (Torch torch in torchObjects)
			{
				MivaNia.Util.ObjectPool.Instance.ReturnObject(torch.gameObject);
			}
			torchObjects.Clear();
			torchObjects = null;

			foreach (Torch torch in carriedTorchObjects)
			{
				MivaNia.Util.ObjectPool.Instance.ReturnObject(torch.gameObject);
			}
			carriedTorchObjects.Clear();
			carriedTorchObjects = null;
		}

		public Torch AddDynamicFlare(IntVec2 pos)
		{
			// Carried flares all use sorting order 0 rather than a row-based order.
			Torch t = CreateTorch(torchFreePrefab, pos, 0);
			carriedTorchObjects.Add(t);
			return t;
		}

		public Torch AddSoulFlare(IntVec2 pos)
		{
			Torch t = CreateTorch(harvestedSoulFlarePrefab, pos, 0);
			carriedTorchObjects.Add(t);
			return t;
		}

		public void DestroyDynamicFlare(Torch torchObj)
		{
			MivaNia.Util.ObjectPool.Instance.ReturnObject(torchObj.gameObject);
			// The object goes back to the pool even if it was not in the list.
			carriedTorchObjects.Remove(torchObj);
		}

		private Torch CreateTorch(GameObject prefab, IntVec2 pos, int sortingOrder) {
			GameObject torchObj = MivaNia.Util.ObjectPool.Instance.RequestObject(prefab);
			torchObj.transform.parent = this.transform;
			// The 0.5 offset centres the light in its tile.
			torchObj.transform.localPosition = new Vector3(pos.x + 0.5f, pos.y + 0.5f, 0);
			Torch torch = torchObj.GetComponent<Torch>();
			torch.Init(sortingOrder);
			return torch;
		}

		public void UpdateVisibility(System.Func<IntVec2, int, bool> isTileVisible) {
			foreach (Torch t in torchObjects) {
				Vector3 p = t.transform.localPosition;
				// Flooring the centred position recovers the tile, for example 3.5 becomes 3.
				t.UpdateVisibility(isTileVisible(new IntVec2(Mathf.FloorToInt(p.x), Mathf.FloorToInt(p.y)), t.DirectionMask));
			}
		}

		private int prevWidth;
		private int prevHeight;

		void LateUpdate() {
			// Both fields start at 0, so the first frame always sets the rect.
			if (prevWidth != Screen.width || prevHeight != Screen.height) {
				prevWidth = Screen.width;
				prevHeight = Screen.height;

				//really weird hack for flare cam for the tiniest screen size, so the lights don't appear as squares due to square rendertexture
				this.flareCam.rect = new Rect(0, 0, (float)Screen.width / 2048, (float)Screen.height / 2048);
			}
		}
	}
}
