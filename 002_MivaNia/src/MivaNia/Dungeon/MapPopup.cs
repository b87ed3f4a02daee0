/*
 * Draws a minimap of the current dungeon stage inside mapRect. Open sets the title and places one
 * coloured square for each visible walkable or door tile. It reuses a pool of Image objects kept
 * across openings and hides any pooled squares left over from a larger earlier map. Clicking the
 * background hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaRio.Math;
using MivaNia.Util;

namespace MivaNia.Dungeon
{
    public class MapPopup : DialogBase
    {
        public Button bgButton;
        public Text titleText;
        public RectTransform mapRect;
        public int sizeInTiles = 50;
        public Color roomColor = new Color32(207, 99, 0, 255);
        public Color pathwayColor = new Color32(255, 135, 0, 255);
        public Color heroColor = Color.red;
        public Color exitColor = new Color32(127, 31, 0, 255);
        List<Image> tiles = new List<Image>();
        int tilePtr;

        void Awake()
        {
            bgButton.onClick.AddListener(() => gameObject.SetActive(false));
        }

        public void Open(Dungeon dungeon)
        {
            gameObject.SetActive(true);

            var stage = dungeon.CurrentStage;
            titleText.text = L10N.GetText("map_popup.title",
                dungeon.DungeonDesc.area, dungeon.DungeonDesc.dungeon,
                stage.DepthInDungeon, dungeon.DungeonDesc.Istages.Count());
            // Fits the map to the rect's width with at least sizeInTiles cells across. For
            // example, a 500 px rect with a 30x40 map gives 500/50 = 10 px per tile, while an
            // 80x60 map gives 500/80 = 6.25 px.
            float tilePixelSize = mapRect.rect.width / Math.Max(sizeInTiles, Math.Max(stage.Map.Width, stage.Map.Height));
            tilePtr = 0;

            // Centres the map by taking half the leftover space on each axis. A 500x500 rect
            // holding a 30x40 map at 10 px gets an offset of (100, 50).
            Vector2 mapPixelOffset = 0.5f * (mapRect.rect.size - tilePixelSize * (Vector2)stage.Map.Size);

            foreach (IntVec2 pos in stage.Map.Bounds)
            {
                byte tile = stage.Map.Get(pos);
                if (stage.Visibility.Get(pos) && (Tile.IsWalkable(tile) || Tile.IsDoor(tile)))
                {
                    Image image;
                    // tilePtr counts the squares drawn in this call, so pooled Images are reused
                    // in order and new ones are only created past the pool's end.
                    if (tilePtr < tiles.Count)
                    {
                        image = tiles[tilePtr];
                    }
                    else
                    {
                        GameObject go = new GameObject(string.Format("{0:D4}", tilePtr));
                        go.transform.SetParent(mapRect, false);
                        image = go.AddComponent<Image>();
                        tiles.Add(image);
                    }

                    tilePtr++;

                    RectTransform rt = image.transform as RectTransform;
                    // Anchoring from the left and bottom edges makes a larger pos.y draw higher in
                    // the popup.
                    rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, mapPixelOffset.x + pos.x * tilePixelSize, tilePixelSize);
                    rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, mapPixelOffset.y + pos.y * tilePixelSize, tilePixelSize);

                    Color c;
                    // The hero's colour wins over the exit, and the exit over a room, when they
                    // share a tile.
                    if (pos == stage.Hero.Position)
                        c = heroColor; // hero
                    else if (pos == stage.Map.EndPos)
                        c = exitColor; // exit
                    else if (Tile.IsRoom(tile))
                        c = roomColor; // room
                    else
                        c = pathwayColor; // pathway

                    image.color = c;
                    rt.gameObject.SetActive(true);
                }
            }

            // deactivating remaining tiles
            for (int i = tilePtr; i < tiles.Count; i++)
            {
                // Squares beyond tilePtr still hold positions from an earlier, larger draw, so
                // they are hidden rather than destroyed.
                tiles[i].gameObject.SetActive(false);
            }
        }
    }
}
