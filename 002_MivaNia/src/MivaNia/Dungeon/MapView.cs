/*
 * Builds and updates the sprite view of a dungeon stage's tile map. Setup walks every cell in the
 * map bounds and asks a fixed list of tile functions which sprite names the cell needs. For each
 * name it takes a pooled object, centres it on the cell, and gives it the sorting layer, lighting
 * mask and offset that SetupLayers registered for that name; where the table allows, a second
 * "hidden" twin sprite is stacked on the same cell. UpdateVisibility compares every sprite with
 * the hero's line of sight and the stage lighting, swaps lit and dark materials, and starts fades
 * that Update plays out over fadeDuration. Teardown returns all objects and entries to their
 * pools, and Setup must run again before the next UpdateVisibility.
 */
using UnityEngine;
using MivaNia.Dungeon;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorvaRio.Debug;
using TorvaRio.Math;
using MivaNia.Util;

namespace MivaNia.Dungeon
{
    public class MapView : MonoBehaviour
    {
        /// <summary>
        /// Created on first access through the log property, named after the declaring type found
        /// by reflection, and reused afterwards.
        /// </summary>
        private static ILogger _log = null;
        private static ILogger log
        {
            get
            {
                if (_log != null) return _log;
                _log = Dbg.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);
                return _log;
            }
        }

        /// <summary>
        /// Both materials must be assigned before Setup, because CreateTileObject already chooses
        /// between them when it creates each sprite.
        /// </summary>
        public Material tileMaterialLit { get; set; }
        public Material tileMaterialDark { get; set; }

        /// <summary>
        /// Requested and returned through ObjectPool. Its root needs a SpriteRenderer, since
        /// CreateTileObject fetches one with GetComponent and uses it straight away.
        /// </summary>
        public GameObject tilePrefab;

        /// <summary>
        /// Fade length in the units of Time.time. At zero or below, every fade completes on its
        /// first UpdateAnimations pass, because the elapsed time is never below it.
        /// </summary>
        public float fadeDuration;

        /// <summary>
        /// Sprite entries per cell, keyed by the linear index y * Map.Width + x. A cell holds one
        /// entry per tile function that returned a name for it. The list field is a snapshot of
        /// this dictionary, taken at the end of Setup, and it is what UpdateVisibility walks.
        /// </summary>
        private Dictionary<int, List<TileEntry>> tileObjects;
        private List<KeyValuePair<int, List<TileEntry>>> tileObjectsList;

        /// <summary>
        /// Same layout for the hidden twin sprites, which UpdateVisibility shows where the matching
        /// visible sprite is not shown.
        /// </summary>
        private Dictionary<int, List<TileEntry>> hiddenTileObjects;
        private List<KeyValuePair<int, List<TileEntry>>> hiddenTileObjectsList;

        /// <summary>
        /// This table and the next two are keyed by sprite name and filled together by AddToLayer.
        /// Every name a tile function can return needs an entry in each of them, or Setup throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, Layer> layers;

        /// <summary>
        /// Hidden-twin rule per sprite. Null means the name is derived by CreateHiddenTileName,
        /// string.Empty means there is no twin, and any other value is the twin's sprite name.
        /// </summary>
        private Dictionary<string, string> hiddenTiles;
        /// <summary>
        /// Memoises derived twin names, so repeated lookups reuse one string. It is kept across
        /// Teardown.
        /// </summary>
        private Dictionary<string, string> hiddenTileNameCache = new Dictionary<string, string>();

        /// <summary>
        /// Per sprite, Item1 is the side bit mask passed to the lighting and visibility tests, and
        /// Item2 is the cell offset at which those tests are made.
        /// </summary>
        private Dictionary<string, Tuple<int, IntVec2>> lightingMasks;

        /// <summary>
        /// Running fades keyed by renderer instance ID. Item1 is the renderer, Item2 the Time.time
        /// at which the fade started, and Item3 is true for a fade-in and false for a fade-out.
        /// </summary>
        private Dictionary<int, Tuple<SpriteRenderer, float, bool>> anims;

        /// <summary>
        /// Reused by UpdateAnimations to collect finished fades, because removing from anims inside
        /// its foreach would throw.
        /// </summary>
        private List<int> animRemoveList = new List<int>();

        /// <summary>
        /// Called in array order for each cell by GetTiles. The order is set in SetupFuncs.
        /// </summary>
        private Func<Stage, IntVec2, string>[] tileFuncs;

        /// <summary>
        /// Split point for GetLayerName: layers before this value get Map1_ names, and the rest get
        /// Map2_ names counted from this value.
        /// </summary>
        private Layer firstLayerAfterActors = Layer.TopPathExt;
        private Stage stage;
        /// <summary>
        /// Created anew in each Setup; GetTileBase draws the room floor variants from it.
        /// </summary>
        private Rnd rnd;

        /// <summary>
        /// Recycled TileEntry objects. Teardown pushes every entry here and AddTileObject pops one
        /// before allocating a new one. The pool survives Teardown.
        /// </summary>
        private Stack<TileEntry> tileEntryPool = new Stack<TileEntry>();

        /// <summary>
        /// Sprite name to sorting-layer name. The cache stays valid across Setups because
        /// SetupLayers always assigns the same layers.
        /// </summary>
        private Dictionary<string, string> layerNameCache = new Dictionary<string, string>();

        /// <summary>
        /// Does nothing while stage is null, which is before Setup and after Teardown, when anims
        /// is null as well.
        /// </summary>
        private void Update()
        {
            if (stage == null) return;

            UpdateAnimations();
        }

        /// <summary>
        /// Builds every sprite for the stage. SetupLayers and SetupFuncs must fill their tables
        /// before the cell loop reads them. Also needs the materials, tilePrefab and
        /// ObjectPool.Instance to be ready.
        /// </summary>
        public void Setup(Stage stage, TileSet2 tileSprites)
        {
            this.stage = stage;

            SetupLayers();
            SetupFuncs();

            var map = stage.Map;

            rnd = new Rnd();

            tileObjects = new Dictionary<int, List<TileEntry>>();
            hiddenTileObjects = new Dictionary<int, List<TileEntry>>();
            anims = new Dictionary<int, Tuple<SpriteRenderer, float, bool>>();

            // One buffer is reused for all cells and cleared before each GetTiles call, so names
            // never carry over from one cell to the next.
            var tileBuf = new List<string>();

            foreach (var p in map.Bounds)
            {
                tileBuf.Clear();
                GetTiles(stage, p, tileBuf);

                for (var k = 0; k < tileBuf.Count; k++)
                {
                    var spriteName = tileBuf[k];

                    var layer = GetLayerName(spriteName);

                    // Mask and offset are keyed only by sprite name, so every cell using a sprite
                    // shares the same lighting test.
                    var mask = lightingMasks[spriteName].Item1;
                    var offset = lightingMasks[spriteName].Item2;

                    var tile = tileSprites.Get(spriteName);

                    // A visible sprite starts with the dark material when IsLit is false at
                    // creation time.
                    CreateTileObject(true, tileObjects, p, layer, mask, offset, stage, spriteName, tile);

                    // Worked cases: "wall" maps to "wall_hidden" and gets that twin.
                    // "room_wall_up" maps to null, so its twin is "room_wall_up_hidden".
                    // "shadow_l" maps to string.Empty and gets no twin.
                    var hiddenTileName = hiddenTiles[spriteName];

                    if (hiddenTileName != string.Empty)
                    {
                        hiddenTileName = hiddenTileName == null ? CreateHiddenTileName(spriteName) : hiddenTileName;
                        var hiddenTile = tileSprites.Get(hiddenTileName);
                        // Twins use the same layer, mask and offset as their visible sprite, so
                        // both are tested at the same cell.
                        CreateTileObject(false, hiddenTileObjects, p, layer, mask, offset, stage, hiddenTileName, hiddenTile);
                    }
                }
            }

            // Snapshots used by UpdateVisibility. They are taken once, so they reflect only the
            // cells created here.
            tileObjectsList = tileObjects.ToList();
            hiddenTileObjectsList = hiddenTileObjects.ToList();
        }

        /// <summary>
        /// Appends "_hidden" and caches the result; for example, "torch_up" gives
        /// "torch_up_hidden".
        /// </summary>
        private string CreateHiddenTileName(string tileName)
        {
            string hiddenTileName;

            if (hiddenTileNameCache.TryGetValue(tileName, out hiddenTileName))
                return hiddenTileName;

            hiddenTileName = tileName + "_hidden";
            hiddenTileNameCache[tileName] = hiddenTileName;

            return hiddenTileName;
        }

        /// <summary>
        /// Turns a linear index back into a cell: with Map.Width 10, index 23 gives x = 3 and y =
        /// 2.
        /// </summary>
        public bool IsTileVisible(int i, int mask)
        {
            return IsTileVisible(new IntVec2(i % stage.Map.Width, i / stage.Map.Width), mask);
        }

        /// <summary>
        /// Decides whether the hero can see a cell. The hero's own cell is always visible, and a
        /// failed line-of-sight test always hides a cell. A walkable cell is visible when lit or
        /// within one step of the hero on each axis. A wall is visible only through an open face
        /// that its mask allows and that faces the hero.
        /// </summary>
        public bool IsTileVisible(IntVec2 p, int mask)
        {
            if (p == stage.Hero.Position)
                return true;

            if (!stage.TestLineOfSight(stage.Hero, p))
                return false;

            // diff points from the hero to the cell, so diff.x >= 0 means the hero is at the same
            // or a lower x than the cell.
            var diff = p - stage.Hero.Position;

            if (Tile.IsWalkable(stage.Map.Get(p)))
            {
                if (stage.Lighting.Get(p))
                    return true;

                if (Math.Abs(diff.x) <= 1 && Math.Abs(diff.y) <= 1)
                    return true;
            }
            else
            {
                // Open-face flags. Mask bit 8 pairs with the neighbour at x-1, bit 2 with x+1, bit
                // 4 with y-1 and bit 1 with y+1. A face is open when its bit is set and that
                // neighbour is walkable; for example, mask 8 with a walkable cell at x-1 sets l.
                var l = (mask & 8) != 0 && Tile.IsWalkable(stage.Map.Get(p + new IntVec2(-1,  0)));
                var r = (mask & 2) != 0 && Tile.IsWalkable(stage.Map.Get(p + new IntVec2( 1,  0)));
                var b = (mask & 4) != 0 && Tile.IsWalkable(stage.Map.Get(p + new IntVec2( 0, -1)));
                var t = (mask & 1) != 0 && Tile.IsWalkable(stage.Map.Get(p + new IntVec2( 0,  1)));

                // Diagonal faces count only if either of the two side bits is set, the diagonal
                // cell is walkable and both cells beside it are not. That skips corners already
                // covered by an open straight face. Masks 12, 6, 9 and 3 are the bit pairs for the
                // four corners.
                var bl = (mask & 12) != 0 && Tile.IsWalkable(stage.Map.Get(p + new IntVec2(-1, -1))) && !Tile.IsWalkable(stage.Map.Get(p + new IntVec2(-1,  0))) && !Tile.IsWalkable(stage.Map.Get(p + new IntVec2( 0, -1)));
                var br = (mask &  6) != 0 && Tile.IsWalkable(stage.Map.Get(p + new IntVec2( 1, -1))) && !Tile.IsWalkable(stage.Map.Get(p + new IntVec2( 1,  0))) && !Tile.IsWalkable(stage.Map.Get(p + new IntVec2( 0, -1)));
                var tl = (mask &  9) != 0 && Tile.IsWalkable(stage.Map.Get(p + new IntVec2(-1,  1))) && !Tile.IsWalkable(stage.Map.Get(p + new IntVec2(-1,  0))) && !Tile.IsWalkable(stage.Map.Get(p + new IntVec2( 0,  1)));
                var tr = (mask &  3) != 0 && Tile.IsWalkable(stage.Map.Get(p + new IntVec2( 1,  1))) && !Tile.IsWalkable(stage.Map.Get(p + new IntVec2( 1,  0))) && !Tile.IsWalkable(stage.Map.Get(p + new IntVec2( 0,  1)));

                // Lighting is tested with the mask. Cells next to the hero count as in view
                // whatever the light.
                var inView = stage.Lighting.Get(p, mask) || (Math.Abs(diff.x) <= 1 && Math.Abs(diff.y) <= 1);

                if (inView)
                {
                    // Each open face counts only if the hero is on its side: l needs the hero at a
                    // lower or equal x, b at a lower or equal y, and a corner needs either
                    // coordinate to qualify. Example: hero at (2,5), wall at (4,5), walkable
                    // (3,5), mask 8. diff.x = 2 >= 0 and l is true, so the wall is visible when
                    // lit for mask 8.
                    if ((diff.x >= 0 && l) || (diff.x <= 0 && r) || (diff.y >= 0 && b) || (diff.y <= 0 && t) || ((diff.x >= 0 || diff.y >= 0) && bl) || ((diff.x <= 0 || diff.y >= 0) && br) || ((diff.x >= 0 || diff.y <= 0) && tl) || ((diff.x <= 0 || diff.y <= 0) && tr))
                        return true;
                }

                // Accepts a hero one step away on an open side and within one cell along the other
                // axis.
                if ((diff.x == 1 && Math.Abs(diff.y) <= 1 && l) ||
                    (diff.x == -1 && Math.Abs(diff.y) <= 1 && r) ||
                    (diff.y == 1 && Math.Abs(diff.x) <= 1 && b) ||
                    (diff.y == -1 && Math.Abs(diff.x) <= 1 && t))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads lighting at the shifted cell with the sprite's own mask; for example, offset
        /// (0,-1) tests the cell at y-1.
        /// </summary>
        private bool IsLit(IntVec2 pos, int lightingMask, IntVec2 lightingOffset)
        {
            return stage.Lighting.Get(pos + lightingOffset, lightingMask);
        }

        /// <summary>
        /// Recomputes every sprite's target state and is usable only between Setup and Teardown,
        /// since the snapshot lists are null otherwise. A visible sprite shows where the stage
        /// Visibility flag is set and IsTileVisible passes. Its twin shows where the flag is set
        /// and IsTileVisible fails, so each pair targets opposite states.
        /// </summary>
        public void UpdateVisibility()
        {
            for (var i = 0; i < tileObjectsList.Count; i++)
            {
                var kv = tileObjectsList[i];
                var pos = new IntVec2(kv.Key % stage.Map.Width, kv.Key / stage.Map.Width);

                for (var j = 0; j < kv.Value.Count; j++)
                {
                    var entry = kv.Value[j];

                    // The offset is folded into the linear index: with width 10, key 23 and offset
                    // (0,-1), 23 + (-1 * 10 + 0) = 13, which is cell (3,1). Visibility.Get is
                    // still read at the unshifted cell.
                    var visible = stage.Visibility.Get(pos) && IsTileVisible(kv.Key + (entry.lightingOffset.y * stage.Map.Width + entry.lightingOffset.x), entry.lightingMask);

                    SetTileVisibility(entry.rend, visible);

                    // The material follows the current lighting even while the sprite is hidden or
                    // fading.
                    entry.rend.sharedMaterial = IsLit(pos, entry.lightingMask, entry.lightingOffset) ? tileMaterialLit : tileMaterialDark;
                }
            }

            for (var i = 0; i < hiddenTileObjectsList.Count; i++)
            {
                var kv = hiddenTileObjectsList[i];
                var pos = new IntVec2(kv.Key % stage.Map.Width, kv.Key / stage.Map.Width);

                for (var j = 0; j < kv.Value.Count; j++)
                {
                    var entry = kv.Value[j];

                    // Twins keep the lit material given in CreateTileObject; only their visibility
                    // changes here.
                    var visible = stage.Visibility.Get(pos) && !IsTileVisible(kv.Key + (entry.lightingOffset.y * stage.Map.Width + entry.lightingOffset.x), entry.lightingMask);

                    SetTileVisibility(entry.rend, visible);
                }
            }
        }

        /// <summary>
        /// Starts a fade toward v unless none is needed. Nothing changes when no fade is running
        /// and the object's active flag already equals v, or when a fade is already heading to v. A
        /// fade heading the other way is replaced, and the new one starts at Time.time from its own
        /// beginning rather than from the current alpha. The object is activated first so that a
        /// fade-out can be seen; UpdateAnimations deactivates it at the end.
        /// </summary>
        private void SetTileVisibility(SpriteRenderer r, bool v)
        {
            var instanceId = r.GetInstanceID();
            Tuple<SpriteRenderer, float, bool> oldAnim;
            anims.TryGetValue(instanceId, out oldAnim);

            if (oldAnim == null && r.gameObject.activeSelf == v)
                return;

            if (oldAnim != null && oldAnim.Item3 == v)
                return;

            if (oldAnim != null)
                anims.Remove(instanceId);

            r.gameObject.SetActive(true);
            anims.Add(instanceId, Tuple.Create(r, Time.time, v));
        }

        /// <summary>
        /// Advances every fade from its start time. Example: with fadeDuration 0.5 and 0.2 elapsed,
        /// v = 0.4, giving alpha 0.4 for a fade-in and 0.6 for a fade-out. Once the elapsed time
        /// reaches fadeDuration, a fade-in ends opaque white, a fade-out ends at alpha 0 with its
        /// object deactivated, and both are queued for removal.
        /// </summary>
        private void UpdateAnimations()
        {
            var t = Time.time;

            animRemoveList.Clear();

            foreach (var a in anims)
            {
                var st = a.Value.Item2;
                var delta = t - st;

                if (delta >= fadeDuration)
                {
                    if (a.Value.Item3)
                    {
                        a.Value.Item1.color = Color.white;
                        animRemoveList.Add(a.Key);
                    }
                    else
                    {
                        a.Value.Item1.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                        a.Value.Item1.gameObject.SetActive(false);
                        animRemoveList.Add(a.Key);
                    }
                }
                else
                {
                    // Mathf.Lerp clamps its fraction to 0..1, so v stays in range.
                    var v = Mathf.Lerp(0.0f, 1.0f, delta / fadeDuration);
                    a.Value.Item1.color = new Color(1, 1, 1, a.Value.Item3 ? v : (1.0f - v));
                }
            }

            // Removal happens after the loop because anims cannot change while it is being
            // enumerated.
            foreach (var i in animRemoveList)
            {
                anims.Remove(i);
            }
        }

        /// <summary>
        /// Takes an object from ObjectPool and resets its colour to white, so alpha left by an
        /// earlier fade does not carry over. Sets the sprite, sorting layer and material, parents
        /// it to this transform and centres it at (x + 0.5, y + 0.5). Records it under y *
        /// Map.Width + x; cell (3,2) at width 10 gives 23. Only visible sprites can start dark.
        /// </summary>
        private GameObject CreateTileObject(bool isVisibleSprite, Dictionary<int, List<TileEntry>> dict, IntVec2 xy, string layerName, int lightingMask, IntVec2 lightingOffset, Stage stage, string tileName, Sprite tile)
        {
            var tileObj = ObjectPool.Instance.RequestObject(tilePrefab);
            var rend = tileObj.GetComponent<SpriteRenderer>();

            rend.sprite = tile;
            rend.color = Color.white;
            rend.sortingLayerName = layerName;
            rend.sharedMaterial = isVisibleSprite && !IsLit(xy, lightingMask, lightingOffset) ? tileMaterialDark : tileMaterialLit;

            tileObj.transform.parent = transform;
            tileObj.transform.localPosition = new Vector3(0.5f + xy.x, 0.5f + xy.y, 0);

            AddTileObject(dict, xy.y * stage.Map.Width + xy.x, rend, lightingMask, lightingOffset);

            return tileObj;
        }

        /// <summary>
        /// Gets or creates the cell's list, then fills a pooled or new TileEntry. All three fields
        /// are overwritten, so a recycled entry keeps nothing from its last use.
        /// </summary>
        private void AddTileObject(Dictionary<int, List<TileEntry>> dict, int index, SpriteRenderer rend, int lightingMask, IntVec2 lightingOffset)
        {
            List<TileEntry> entries;

            if (!dict.TryGetValue(index, out entries))
            {
                entries = new List<TileEntry>();
                dict[index] = entries;
            }

            TileEntry entry;

            if (tileEntryPool.Count > 0)
            {
                entry = tileEntryPool.Pop();
            }
            else
            {
                entry = new TileEntry();
            }

            entry.rend = rend;
            entry.lightingMask = lightingMask;
            entry.lightingOffset = lightingOffset;

            entries.Add(entry);
        }

        /// <summary>
        /// Returns every renderer's object to ObjectPool and every entry to tileEntryPool, then
        /// clears and nulls all per-stage tables. Setting stage to null first stops Update from
        /// reaching anims, which is nulled below. Running fades are dropped. Teardown must follow a
        /// Setup and must not run twice in a row, because the tables it clears stay null until
        /// Setup rebuilds them.
        /// </summary>
        public void Teardown()
        {
            log.Info("MapView.TearDown()");

            stage = null;

            foreach (var kv in tileObjects)
            {
                foreach (var entry in kv.Value)
                {
                    ObjectPool.Instance.ReturnObject(entry.rend.gameObject);
                    tileEntryPool.Push(entry);
                }
            }

            tileObjects.Clear();
            tileObjects = null;

            foreach (var kv in hiddenTileObjects)
            {
                foreach (var entry in kv.Value)
                {
                    ObjectPool.Instance.ReturnObject(entry.rend.gameObject);
                    tileEntryPool.Push(entry);
                }
            }

            hiddenTileObjects.Clear();
            hiddenTileObjects = null;

            tileObjectsList.Clear();
            tileObjectsList = null;

            hiddenTileObjectsList.Clear();
            hiddenTileObjectsList = null;

            layers.Clear();
            layers = null;

            hiddenTiles.Clear();
            hiddenTiles = null;

            lightingMasks.Clear();
            lightingMasks = null;

            anims.Clear();
            anims = null;
        }

        /// <summary>
        /// Appends, in tileFuncs order, each name that a tile function returns for p, and skips
        /// null and empty results.
        /// </summary>
        private void GetTiles(Stage stage, IntVec2 p, List<string> spriteList)
        {
            for (var i = 0; i < tileFuncs.Length; i++)
            {
                var spriteName = tileFuncs[i](stage, p);

                if (!string.IsNullOrEmpty(spriteName))
                {
                    spriteList.Add(spriteName);
                }
            }
        }

        /// <summary>
        /// Maps a sprite's Layer to a sorting-layer name, cached per sprite. With the split at
        /// TopPathExt (9), Shadow (8) gives "Map1_8", TopPathExt gives "Map2_0" and RightRoom3 (22)
        /// gives "Map2_13".
        /// </summary>
        private string GetLayerName(string spriteName)
        {
            string layerName;

            if (layerNameCache.TryGetValue(spriteName, out layerName))
            {
                return layerName;
            }

            var l = layers[spriteName];
            if (l < firstLayerAfterActors)
            {
                var s = (int)l;
                layerName = string.Format("Map1_{0}", s);
            }
            else
            {
                var s = (int)l - (int)firstLayerAfterActors;
                layerName = string.Format("Map2_{0}", s);
            }

            layerNameCache[spriteName] = layerName;

            return layerName;
        }

        /// <summary>
        /// Fixes the order in which GetTiles queries the tile functions, which is also the order in
        /// which a cell's sprites are created.
        /// </summary>
        private void SetupFuncs()
        {
            tileFuncs = new Func<Stage, IntVec2, string>[] {
                GetTileBase,
                GetTileBottom,
                GetTileBottom2,
                GetTileTop,
                GetTileTopExt,
                GetTileTopRoom,
                GetTileTop2,
                GetTileTop3,
                GetTileLeft,
                GetTileLeft2,
                GetTileLeft3,
                GetTileRight,
                GetTileRight2,
                GetTileRight3
            };
        }

        /// <summary>
        /// GetLayerName uses these values as numbers, so the declaration order decides each
        /// sprite's sorting-layer name.
        /// </summary>
        private enum Layer
        {
            Base,
            TopPath,
            LeftPath,
            RightPath,
            BottomPath,
            TopRoom,
            BottomRoom,
            BottomRoom2,
            Shadow,
            TopPathExt,
            TopRoomExt,
            LeftRoom,
            RightRoom,
            LeftRoom2,
            RightRoom2,
            TorchLeft,
            TorchRight,
            TopPath2,
            TopPath3,
            TopRoom2,
            TopRoom3,
            LeftRoom3,
            RightRoom3
        }

        /// <summary>
        /// One created sprite: its renderer, plus the mask and offset that UpdateVisibility passes
        /// to IsTileVisible and IsLit.
        /// </summary>
        public class TileEntry
        {
            public SpriteRenderer rend;
            public int lightingMask;
            public IntVec2 lightingOffset;
        }

        /// <summary>
        /// Reads the names as pairs of (sprite name, hidden rule) and registers each sprite in all
        /// three tables with the shared layer, offset and mask. Dictionary.Add throws on a name
        /// registered twice, and an odd count of strings runs past the array at spriteNames[i + 1].
        /// </summary>
        private void AddToLayer(Layer layer, IntVec2 offset, int mask, params string[] spriteNames)
        {
            for (var i = 0; i < spriteNames.Length; i += 2)
            {
                layers.Add(spriteNames[i + 0], layer);
                hiddenTiles.Add(spriteNames[i + 0], spriteNames[i + 1]);
                lightingMasks.Add(spriteNames[i + 0], Tuple.Create(mask, offset));
            }
        }

        /// <summary>
        /// Registers every sprite a tile function can return. The bit values are the ones
        /// IsTileVisible tests: top 1, left 2, bottom 4, right 8.
        /// </summary>
        private void SetupLayers()
        {
            layers = new Dictionary<string, Layer>();
            hiddenTiles = new Dictionary<string, string>();
            lightingMasks = new Dictionary<string, Tuple<int, IntVec2>>();

            // As IsTileVisible reads them, bit 2 ("left") pairs with x+1 and bit 8 ("right") with
            // x-1. For example, torch_left, which GetTileLeft3 places when x-1 is walkable, is
            // given right.
            var left = (1 << 1);
            var right = (1 << 3);
            var bottom = (1 << 2);
            var top = (1 << 0);

            var all = left | right | bottom | top;

            var zero = IntVec2.zero;

            AddToLayer(Layer.Base, zero, all,
                "exit", "exit_hidden",
                "exit_final", "exit_final_hidden",
                "room_a_0", "floor_hidden",
                "room_a_1", "floor_hidden",
                "room_a_2", "floor_hidden",
                "room_a_3", "floor_hidden",
                "room_a_4", "floor_hidden",
                "room_a_5", "floor_hidden",
                "room_b_0", "floor_hidden",
                "room_b_1", "floor_hidden",
                "room_b_2", "floor_hidden",
                "room_b_3", "floor_hidden",
                "path_door_left", "path_hidden",
                "path_door_right", "path_hidden",
                "path_door_down", "path_hidden",
                "path_door_up", "path_hidden",
                "path", "path_hidden",
                "wall", "wall_hidden",
                "stage_complete_corridor_left", "path_hidden",
                "stage_complete_corridor_right", "path_hidden",
                "stage_complete_corridor", "path_hidden");

            AddToLayer(Layer.TopPath, zero, top,
                "path_wall_up", "path_wall_up_hidden");

            // Worked case: GetTileTopExt returns path_wall_up_ext on a pathway cell whose y-1
            // neighbour is a wall. Offset (0,-1) moves the tests onto that wall, where the top bit
            // pairs with the pathway cell at y+1.
            var ofsY = new IntVec2(0, -1);

            AddToLayer(Layer.TopPathExt, ofsY, (top | right | left),
                "path_wall_up_ext_lr", null);

            AddToLayer(Layer.TopPathExt, ofsY, (top | left),
                "path_wall_up_ext_l", null);

            AddToLayer(Layer.TopPathExt, ofsY, (top | right), 
                "path_wall_up_ext_r", null);

            AddToLayer(Layer.TopPathExt, ofsY, (top), 
                "path_wall_up_ext", null);

            AddToLayer(Layer.TopRoom, zero, (top | right | left),
                "room_wall_up_end_both", null);

            AddToLayer(Layer.TopRoom, zero, (top | right),
                "room_wall_up_end_left", null);

            AddToLayer(Layer.TopRoom, zero, (top | left),
                "room_wall_up_end_right", null);

            AddToLayer(Layer.TopRoom, zero, (top),
                "room_wall_up", null);

            AddToLayer(Layer.TopRoomExt, ofsY, (top | right | left),
                "torch_up_lr", null);

            AddToLayer(Layer.TopRoomExt, ofsY, (top | right),
                "torch_up_l", null);

            AddToLayer(Layer.TopRoomExt, ofsY, (top | left),
                "torch_up_r", null);

            AddToLayer(Layer.TopRoomExt, ofsY, (top),
                "torch_up", null);

            // Lanterns name their twins explicitly and reuse the torch hidden sprites instead of a
            // derived lantern name.
            AddToLayer(Layer.TopRoomExt, ofsY, (top | right | left),
                "lantern_up_lr", "torch_up_lr_hidden");

            AddToLayer(Layer.TopRoomExt, ofsY, (top | right),
                "lantern_up_l", "torch_up_l_hidden");

            AddToLayer(Layer.TopRoomExt, ofsY, (top | left),
                "lantern_up_r", "torch_up_r_hidden");

            AddToLayer(Layer.TopRoomExt, ofsY, (top),
                "lantern_up", "torch_up_hidden");

            AddToLayer(Layer.TopRoomExt, ofsY, (top | right | left),
                "room_wall_up_ext_lr", null);

            AddToLayer(Layer.TopRoomExt, ofsY, (top | right),
                "room_wall_up_ext_l", null);

            AddToLayer(Layer.TopRoomExt, ofsY, (top | left),
                "room_wall_up_ext_r", null);

            AddToLayer(Layer.TopRoomExt, ofsY, (top),
                "room_wall_up_ext", null);

            AddToLayer(Layer.TopPath2, zero, (top | right),
                "path_wall_up_left", null);

            AddToLayer(Layer.TopPath3, zero, (top | left),
                "path_wall_up_right", null);

            AddToLayer(Layer.TopRoom2, zero, (top | right), 
                "room_wall_up_left", null,
                "room_wall_up_left_end", null);

            AddToLayer(Layer.TopRoom2, ofsY, (top | right), 
                "room_wall_up_ext_corner_left_straight", null,
                "room_wall_up_ext_corner_left", null);

            AddToLayer(Layer.TopRoom3, zero, (top | left),
                "room_wall_up_right", null,
                "room_wall_up_right_end", null);

            AddToLayer(Layer.TopRoom3, ofsY, (top | left),
                "room_wall_up_ext_corner_right_straight", null,
                "room_wall_up_ext_corner_right", null);

            AddToLayer(Layer.BottomPath, zero, (bottom | right | left),
                "path_wall_down_u", null);

            AddToLayer(Layer.BottomPath, zero, (bottom | right),
                "path_wall_down_l", null);

            AddToLayer(Layer.BottomPath, zero, (bottom | left),
                "path_wall_down_j", null);

            AddToLayer(Layer.BottomPath, zero, (bottom),
                "path_wall_down", null);
            

            AddToLayer(Layer.BottomRoom, zero, (bottom | right | left),
                "room_wall_down_u", null,
                "room_wall_down_both", null);

            AddToLayer(Layer.BottomRoom, zero, (bottom | right),
                "room_wall_down_l", null,
                "room_wall_down_door_left_3", null);

            AddToLayer(Layer.BottomRoom, zero, (bottom | left),
                "room_wall_down_j", null,
                "room_wall_down_door_right_3", null);

            AddToLayer(Layer.BottomRoom, zero, (bottom),
                "room_wall_down", null);

            // With string.Empty, shadows get no twin, so nothing is drawn in their place where
            // they are not visible.
            AddToLayer(Layer.Shadow, zero, all,
                "shadow_l_ul_u", string.Empty,
                "shadow_l_ul", string.Empty,
                "shadow_ul_u", string.Empty,
                "shadow_l", string.Empty,
                "shadow_ul", string.Empty,
                "shadow_u", string.Empty);

            AddToLayer(Layer.BottomRoom2, zero, (bottom),
                "torch_down", null);

            AddToLayer(Layer.BottomRoom2, zero, (bottom),
                "lantern_down", "torch_down_hidden");

            AddToLayer(Layer.BottomRoom2, zero, (bottom | right),
                "room_wall_down_door_left", null,
                "room_wall_down_door_left_2", null);

            AddToLayer(Layer.BottomRoom2, zero, (bottom | left),
                "room_wall_down_door_right", null,
                "room_wall_down_door_right_2", null);

            AddToLayer(Layer.LeftPath, zero, (right),
                "path_wall_left_corner_down", null,
                "path_wall_left", null,
                "path_wall_left_corner_up", null);

            AddToLayer(Layer.RightPath, zero, (left),
                "path_wall_right_corner_down", null,
                "path_wall_right", null,
                "path_wall_right_corner_up", null);

            AddToLayer(Layer.LeftRoom, zero, (right),
                "room_wall_left", null);

            AddToLayer(Layer.LeftRoom2, zero, (right),
                "room_wall_left_corner_down", null,
                "room_wall_left_top", null);

            AddToLayer(Layer.LeftRoom3, zero, (right),
                "room_wall_left_corner_up", null);
            
            AddToLayer(Layer.RightRoom, zero, (left),
                "room_wall_right", null);

            AddToLayer(Layer.RightRoom2, zero, (left),
                "room_wall_right_corner_down", null,
                "room_wall_right_top", null);

            AddToLayer(Layer.RightRoom3, zero, (left),
                "room_wall_right_corner_up", null);

            AddToLayer(Layer.TorchLeft, zero, (right),
                "torch_left", null);

            AddToLayer(Layer.TorchRight, zero, (left),
                "torch_right", null);

            AddToLayer(Layer.TorchLeft, zero, (right),
                "lantern_left", "torch_left_hidden");

            AddToLayer(Layer.TorchRight, zero, (left),
                "lantern_right", "torch_right_hidden");
        }

        // base functions
        private string GetTileBase(Stage stage, IntVec2 p)
        {
            var map = stage.Map;

            // The end position wins over the map value: it always gets an exit sprite, the final
            // one on the final stage.
            if (p == map.EndPos) return stage.IsFinalStage ? "exit_final" : "exit";

            var v = map.Get(p);

            switch (v)
            {
            // Floor variants come from rnd.Next(6) and rnd.Next(4). Only room_a_0 to room_a_5 and
            // room_b_0 to room_b_3 are registered, so any other result would fail the lookups in
            // Setup.
            case 10:
                {
                    return string.Format("room_a_{0}", rnd.Next(6));
                }
            case 11:
                {
                    return string.Format("room_b_{0}", rnd.Next(4));
                }
            case 20:
            case Tile.DOOR_LOCKED:
            case Tile.DOOR_CLOSED:
            case Tile.DOOR_OPEN:
                {
                    // Door orientation checks room neighbours in the order x-1, x+1, y-1, y+1, and
                    // the first hit wins. A cell between rooms at x-1 and x+1 gets path_door_left.
                    if (Tile.IsRoom(map.Get(p.x - 1, p.y)))
                        return "path_door_left";
                    if (Tile.IsRoom(map.Get(p.x + 1, p.y)))
                        return "path_door_right";
                    if (Tile.IsRoom(map.Get(p.x, p.y - 1)))
                        return "path_door_down";
                    if (Tile.IsRoom(map.Get(p.x, p.y + 1)))
                        return "path_door_up";

                    return "path";
                }
            case 200:
                {
                    // Compares neighbours with map value 0, the same value that case 0 below draws
                    // as a wall.
                    if (map.Get(p.x - 1, p.y) == 0)
                        return "stage_complete_corridor_left";
                    if (map.Get(p.x + 1, p.y) == 0)
                        return "stage_complete_corridor_right";

                    return "stage_complete_corridor";
                }
            case Tile.TorchW:
            case Tile.TorchE:
            case Tile.TorchS:
            case Tile.TorchN:
            // Torch tiles share the plain wall base; GetTileTopRoom, GetTileBottom2, GetTileLeft3
            // and GetTileRight3 add their torch sprites.
            case 0:
                return "wall";
            }

            // Any other value gets no base sprite, and GetTiles drops the null.
            return null;
        }

        private string GetTileTop(Stage stage, IntVec2 p)
        {
            var map = stage.Map;
            var t = map.Get(p);

            // A wall with a pathway at y+1 gets the path wall cap; room neighbours at y+1 are
            // handled by GetTileTopRoom.
            if (Tile.IsWall(t))
            {
                var v = map.Get(p.x, p.y + 1);
                if (Tile.IsPathway(v))
                    return "path_wall_up";
            }

            return null;
        }

        private string GetTileTopExt(Stage stage, IntVec2 p)
        {
            var map = stage.Map;
            var t = map.Get(p);

            // Runs on the cell above a wall, with the wall at y-1. For a pathway cell it picks by
            // the walkable cells beside that wall at (x-1,y-1) and (x+1,y-1): both gives _lr, one
            // gives _l or _r, neither gives the plain piece.
            if (Tile.IsWall(map.Get(p.x, p.y - 1)))
            {
                var l = map.Get(p.x - 1, p.y - 1);
                var r = map.Get(p.x + 1, p.y - 1);

                if (Tile.IsPathway(t))
                {
                    if (Tile.IsWalkable(l) && Tile.IsWalkable(r))
                        return "path_wall_up_ext_lr";
                    if (Tile.IsWalkable(l))
                        return "path_wall_up_ext_l";
                    if (Tile.IsWalkable(r))
                        return "path_wall_up_ext_r";
                    return "path_wall_up_ext";
                }
            }

            return null;
        }

        private string GetTileTopRoom(Stage stage, IntVec2 p)
        {
            var map = stage.Map;
            var t = map.Get(p);

            var b = map.Get(p.x, p.y - 1);

            // Two cases. A wall with a room at y+1 gets a cap whose _end variants mark non-wall
            // cells at x-1 or x+1. A room cell with a wall at y-1 gets the extension piece
            // instead.
            if (Tile.IsWall(t))
            {
                var v = map.Get(p.x, p.y + 1);
                if (Tile.IsRoom(v))
                {
                    var l = map.Get(p.x - 1, p.y);
                    var r = map.Get(p.x + 1, p.y);

                    if (!Tile.IsWall(l) && !Tile.IsWall(r))
                        return "room_wall_up_end_both";

                    if (!Tile.IsWall(l))
                        return "room_wall_up_end_left";

                    if (!Tile.IsWall(r))
                        return "room_wall_up_end_right";

                    return "room_wall_up";
                }
            }
            else if (Tile.IsWall(b) && Tile.IsRoom(t))
            {
                var l = map.Get(p.x - 1, p.y - 1);
                var r = map.Get(p.x + 1, p.y - 1);

                // Each branch checks the wall tile at y-1 for a north torch, lit or empty (both
                // draw the torch sprite), or a lantern, before the plain piece. Branches run in
                // the order both sides, left, right, neither.
                if (Tile.IsWalkable(l) && Tile.IsWalkable(r))
                {
                    if (b == Tile.TorchN || b == Tile.EmptyTorchN)
                        return "torch_up_lr";
                    if (b == Tile.LanternN)
                        return "lantern_up_lr";

                    return "room_wall_up_ext_lr";
                }

                if (Tile.IsWalkable(l))
                {
                    if (b == Tile.TorchN || b == Tile.EmptyTorchN)
                        return "torch_up_l";
                    if (b == Tile.LanternN)
                        return "lantern_up_l";

                    return "room_wall_up_ext_l";
                }

                if (Tile.IsWalkable(r))
                {
                    if (b == Tile.TorchN || b == Tile.EmptyTorchN)
                        return "torch_up_r";
                    if (b == Tile.LanternN)
                        return "lantern_up_r";
                    
                    return "room_wall_up_ext_r";
                }

                if (b == Tile.TorchN || b == Tile.EmptyTorchN)
                    return "torch_up";
                if (b == Tile.LanternN)
                    return "lantern_up";

                return "room_wall_up_ext";
            }

            return null;
        }

        private string GetTileTop2(Stage stage, IntVec2 p)
        {
            var map = stage.Map;
            var t = map.Get(p);

            // Looks toward x-1. A wall cell gets a corner piece when y+1 is a wall and the cells
            // at (x-1,y) and (x-1,y+1) decide room or path, or when y+1 is a pathway beside a room
            // at (x-1,y+1). A non-wall cell above a wall gets the extension corner, the _straight
            // variant when (x-1,y-1) is also a wall.
            if (Tile.IsWall(t))
            {
                var b = map.Get(p.x, p.y + 1);

                if (Tile.IsWall(b))
                {
                    var r = map.Get(p.x - 1, p.y + 1);

                    if (Tile.IsWall(map.Get(p.x - 1, p.y)))
                    {
                        if (Tile.IsRoom(r))
                            return "room_wall_up_left";
                        else if (Tile.IsPathway(r))
                            return "path_wall_up_left";
                    }
                    else if (Tile.IsPathway(map.Get(p.x - 1, p.y)) && Tile.IsRoom(r))
                        return "room_wall_up_left_end";
                }
                else if (Tile.IsPathway(b) && Tile.IsRoom(map.Get(p.x - 1, p.y + 1)))
                {
                    var l = map.Get(p.x - 1, p.y);

                    if (Tile.IsWall(l) && !Tile.IsRoom(map.Get(p.x, p.y - 1)))
                        return "room_wall_up_left";
                    else if (Tile.IsPathway(l))
                        return "room_wall_up_left_end";
                }
            }
            else if (Tile.IsWall(map.Get(p.x, p.y - 1)))
            {
                var l = map.Get(p.x - 1, p.y - 1);
                var b = map.Get(p.x - 1, p.y);

                if (Tile.IsPathway(t) && Tile.IsRoom(b))
                {
                    if (Tile.IsWall(l))
                        return "room_wall_up_ext_corner_left_straight";
                    else
                        return "room_wall_up_ext_corner_left";
                }
            }

            return null;
        }

        private string GetTileTop3(Stage stage, IntVec2 p)
        {
            var map = stage.Map;
            var t = map.Get(p);

            // Same tests as GetTileTop2, with x+1 in place of x-1.
            if (Tile.IsWall(t))
            {
                var b = map.Get(p.x, p.y + 1);

                if (Tile.IsWall(b))
                {
                    var r = map.Get(p.x + 1, p.y + 1);

                    if (Tile.IsWall(map.Get(p.x + 1, p.y)))
                    {
                        if (Tile.IsRoom(r))
                            return "room_wall_up_right";
                        else if (Tile.IsPathway(r))
                            return "path_wall_up_right";
                    }
                    else if (Tile.IsPathway(map.Get(p.x + 1, p.y)) && Tile.IsRoom(r))
                        return "room_wall_up_right_end";
                }
                else if (Tile.IsPathway(b) && Tile.IsRoom(map.Get(p.x + 1, p.y + 1)))
                {
                    var l = map.Get(p.x + 1, p.y);

                    if (Tile.IsWall(l) && !Tile.IsRoom(map.Get(p.x, p.y - 1)))
                        return "room_wall_up_right";
                    else if (Tile.IsPathway(l))
                        return "room_wall_up_right_end";
                }
            }
            else if (Tile.IsWall(map.Get(p.x, p.y - 1)))
            {
                var r = map.Get(p.x + 1, p.y - 1);
                var b = map.Get(p.x + 1, p.y);

                if (Tile.IsPathway(t) && Tile.IsRoom(b))
                {
                    if (Tile.IsWall(r))
                        return "room_wall_up_ext_corner_right_straight";
                    else
                        return "room_wall_up_ext_corner_right";
                }
            }

            return null;
        }

        private string GetTileBottom(Stage stage, IntVec2 p)
        {
            var map = stage.Map;
            var t = map.Get(p);

            if (Tile.IsWall(t))
            {
                var b = map.Get(p.x, p.y - 1);

                if (Tile.IsRoom(b))
                {
                    var v = map.Get(p.x, p.y + 1);
                    var l = map.Get(p.x - 1, p.y);
                    var r = map.Get(p.x + 1, p.y);

                    // With a wall also at y+1, room cells at x-1 and/or x+1 pick _u, _l or _j. If
                    // neither side is a room, the code falls through to the checks below.
                    if (Tile.IsWall(v))
                    {
                        if (Tile.IsRoom(l) && Tile.IsRoom(r))
                            return "room_wall_down_u";
                        else if (Tile.IsRoom(l))
                            return "room_wall_down_l";
                        else if (Tile.IsRoom(r))
                            return "room_wall_down_j";
                    }

                    // Otherwise, non-wall sides pick the door variants: both, left at x-1, or
                    // right at x+1; failing those, the plain piece.
                    if (!Tile.IsWall(l) && !Tile.IsWall(r))
                        return "room_wall_down_both";

                    if (!Tile.IsWall(l))
                        return "room_wall_down_door_left_3";

                    if (!Tile.IsWall(r))
                        return "room_wall_down_door_right_3";

                    return "room_wall_down";
                }

                // A wall over a pathway picks by the walkable cells at x-1 and x+1.
                if (Tile.IsPathway(b))
                {
                    var l = Tile.IsWalkable(map.Get(p.x - 1, p.y));
                    var r = Tile.IsWalkable(map.Get(p.x + 1, p.y));

                    if (l && r)
                        return "path_wall_down_u";

                    if (l)
                        return "path_wall_down_l";

                    if (r)
                        return "path_wall_down_j";

                    return "path_wall_down";
                }
            }
            else if (Tile.IsRoom(t))
            {
                // Room cells get a shadow from walls at x-1, (x-1,y+1) and y+1, checked from most
                // walls to fewest. There is no l-and-u sprite: walls at x-1 and y+1 without one at
                // (x-1,y+1) give shadow_l.
                var l = Tile.IsWall(map.Get(p.x - 1, p.y));
                var ul = Tile.IsWall(map.Get(p.x - 1, p.y + 1));
                var u = Tile.IsWall(map.Get(p.x, p.y + 1));

                if (l && ul && u)
                    return "shadow_l_ul_u";

                if (l && ul)
                    return "shadow_l_ul";

                if (ul && u)
                    return "shadow_ul_u";

                if (l)
                    return "shadow_l";

                if (ul)
                    return "shadow_ul";

                if (u)
                    return "shadow_u";
            }

            return null;
        }

        private string GetTileBottom2(Stage stage, IntVec2 p)
        {
            var map = stage.Map;
            var t = map.Get(p);

            if (Tile.IsWall(t))
            {
                var b = map.Get(p.x, p.y - 1);

                // A south torch or lantern needs a walkable cell at y-1, and it returns before the
                // door checks.
                if (Tile.IsWalkable(b))
                {
                    if (t == Tile.TorchS || t == Tile.EmptyTorchS)
                        return "torch_down";
                    
                    if (t == Tile.LanternS)
                        return "lantern_down";
                }

                if (Tile.IsPathway(b))
                {
                    var l = map.Get(p.x - 1, p.y - 1);
                    var r = map.Get(p.x + 1, p.y - 1);

                    // Over a pathway, a room at (x-1,y-1) selects the left door frame: door_left
                    // when (x-1,y) is a room, door_left_2 when it is a wall. The right side is
                    // checked only if the left side gives nothing.
                    if (Tile.IsRoom(l))
                    {
                        var v = map.Get(p.x - 1, p.y);

                        if (Tile.IsRoom(v))
                            return "room_wall_down_door_left";
                        else if (Tile.IsWall(v))
                            return "room_wall_down_door_left_2";
                    }

                    if (Tile.IsRoom(r))
                    {
                        var v = map.Get(p.x + 1, p.y);

                        if (Tile.IsRoom(v))
                            return "room_wall_down_door_right";
                        else if (Tile.IsWall(v))
                            return "room_wall_down_door_right_2";
                    }
                }
            }

            return null;
        }

        private string GetTileLeft2(Stage stage, IntVec2 p)
        {
            var map = stage.Map;
            var t = map.Get(p);

            if (Tile.IsWall(t))
            {
                var l = map.Get(p.x - 1, p.y);
                var b = map.Get(p.x, p.y - 1);
                var bl = map.Get(p.x - 1, p.y - 1);
                var u = map.Get(p.x, p.y + 1);

                // With a room at x-1, a wall at (x-1,y-1) gives the corner whatever lies at y+1.
                // Without that wall, a wall at y-1 and a room at y+1 give room_wall_left_top.
                if (Tile.IsRoom(l))
                {
                    if (Tile.IsWall(bl) && Tile.IsRoom(u))
                        return "room_wall_left_corner_down";

                    if (Tile.IsWall(bl))
                        return "room_wall_left_corner_down";

                    if (Tile.IsWall(b) && Tile.IsRoom(u))
                        return "room_wall_left_top";
                }
            }

            return null;
        }

        private string GetTileLeft(Stage stage, IntVec2 p)
        {
            var map = stage.Map;
            var t = map.Get(p);

            if (Tile.IsWall(t))
            {
                var l = map.Get(p.x - 1, p.y);
                var b = map.Get(p.x, p.y - 1);
                var bl = map.Get(p.x - 1, p.y - 1);

                // Room case: needs a room at x-1, a wall at y-1, a non-wall at (x-1,y-1) and no
                // room at y+1. These conditions keep it apart from the room pieces of
                // GetTileLeft2.
                if (Tile.IsRoom(l) && !Tile.IsWall(bl) && Tile.IsWall(b) && !Tile.IsRoom(map.Get(p.x, p.y + 1)))
                    return "room_wall_left";

                // With a pathway at x-1, a wall at (x-1,y-1) gives the lower path corner.
                // Otherwise a wall at y-1 gives room_wall_left when (x-1,y-1) is a room, and
                // path_wall_left when it is not.
                if (Tile.IsPathway(l))
                {
                    if (Tile.IsWall(bl))
                        return "path_wall_left_corner_down";
                    
                    if (Tile.IsWall(b))
                    {
                        if (Tile.IsRoom(bl))
                            return "room_wall_left";

                        return "path_wall_left";
                    }
                }

                // Walls at x-1 and y-1 give the upper corner, chosen by what lies at (x-1,y-1).
                if (Tile.IsWall(l) && Tile.IsWall(b))
                {
                    if (Tile.IsRoom(bl))
                        return "room_wall_left_corner_up";

                    if (Tile.IsPathway(bl))
                        return "path_wall_left_corner_up";
                }
            }

            return null;
        }

        private string GetTileRight2(Stage stage, IntVec2 p)
        {
            var map = stage.Map;
            var t = map.Get(p);

            if (Tile.IsWall(t))
            {
                var r = map.Get(p.x + 1, p.y);
                var b = map.Get(p.x, p.y - 1);
                var br = map.Get(p.x + 1, p.y - 1);
                var u = map.Get(p.x, p.y + 1);

                // Same tests as GetTileLeft2, looking toward x+1.
                if (Tile.IsRoom(r))
                {
                    if (Tile.IsWall(br) && Tile.IsRoom(u))
                        return "room_wall_right_corner_down";

                    if (Tile.IsWall(br))
                        return "room_wall_right_corner_down";

                    if (Tile.IsWall(b) && Tile.IsRoom(u))
                        return "room_wall_right_top";
                }
            }

            return null;
        }

        private string GetTileRight(Stage stage, IntVec2 p)
        {
            var map = stage.Map;
            var t = map.Get(p);

            if (Tile.IsWall(t))
            {
                var r = map.Get(p.x + 1, p.y);
                var b = map.Get(p.x, p.y - 1);
                var br = map.Get(p.x + 1, p.y - 1);

                // Same tests as GetTileLeft, looking toward x+1.
                if (Tile.IsRoom(r) && !Tile.IsWall(br) && Tile.IsWall(b) && !Tile.IsRoom(map.Get(p.x, p.y + 1)))
                    return "room_wall_right";

                if (Tile.IsPathway(r))
                {
                    if (Tile.IsWall(br))
                        return "path_wall_right_corner_down";

                    if (Tile.IsWall(b))
                    {
                        if (Tile.IsRoom(br))
                            return "room_wall_right";
                            
                        return "path_wall_right";
                    }
                }

                if (Tile.IsWall(r) && Tile.IsWall(b))
                {
                    if (Tile.IsRoom(br))
                        return "room_wall_right_corner_up";

                    if (Tile.IsPathway(br))
                        return "path_wall_right_corner_up";
                }
            }

            return null;
        }

        private string GetTileLeft3(Stage stage, IntVec2 p)
        {
            var map = stage.Map;
            var t = map.Get(p);

            // Keys on the cell's own value alone: a west torch, lit or empty, or a west lantern is
            // drawn when x-1 is walkable.
            if (Tile.IsWalkable(map.Get(p.x - 1, p.y)))
            {
                if (t == Tile.TorchW || t == Tile.EmptyTorchW)
                    return "torch_left";

                if (t == Tile.LanternW)
                    return "lantern_left";
            }

            return null;
        }

        private string GetTileRight3(Stage stage, IntVec2 p)
        {
            var map = stage.Map;
            var t = map.Get(p);

            // Same as GetTileLeft3 for east torches and lanterns, facing x+1.
            if (Tile.IsWalkable(map.Get(p.x + 1, p.y)))
            {
                if (t == Tile.TorchE || t == Tile.EmptyTorchE)
                    return "torch_right";

                if (t == Tile.LanternE)
                    return "lantern_right";
            }

            return null;
        }
    }
}
