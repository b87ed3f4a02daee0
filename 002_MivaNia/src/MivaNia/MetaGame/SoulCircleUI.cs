/*
 * Builds a horizontally scrolling screen of soul circles, with one cloned octagram per configured
 * circle, page buttons, and snapping to whole circles. Game config and player data arrive through
 * HeroGarageStartEvent and must be set before Show. Show clones the template, lays the clones side
 * by side and queues their destruction for Hide. While the mouse is held, LateUpdate works out a
 * snap target from the drag. On release it sets the scroll velocity toward that target, and the
 * scroll listener added in Awake makes the selection follow. Octagrams get ShowHeroPopup as a
 * callback, which opens SoulCirclePopup for their area.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using MivaNia.Dungeon;
using MivaNia.Util;
using MivaNia.Engine;
using MivaNia.MetaGame;
using MivaNia.Messages;
using MivaNia.Network;

namespace MivaNia.MetaGame
{
    public class SoulCircleUI :
        UnitySingleton<SoulCircleUI>,
        IGameEventHandler
    {
        IGameConfig gameConfig;
        IPlayerData playerData;

        public SoulCircleOctagram octagramTemplate;
        public Button backButton;

        public Text title;
        public Text circleName;

        public ScrollRect scrollRect;
        public RectTransform scrollContent;

        public Image[] pageNaviIcons;
        public Button[] pageNaviButtons;
        public Sprite pageNaviOn;
        public Sprite pageNaviOff;

        /// <summary>
        /// Filled by Show and emptied by Hide; onHide holds one destroy action per clone, so every
        /// clone is removed when Hide runs.
        /// </summary>
        List<SoulCircleOctagram> octagrams = new List<SoulCircleOctagram>();
        Queue<Action> onHide = new Queue<Action>();

        float requiredWidth;
        float requiredHeight;
        float circleWidth;
        int circleCount;
        float panelWidth;
        int selectedItem;
        Action onCloseAction;
        /// <summary>
        /// Set when a page button selects a circle, so LateUpdate doesn't recompute the snap target
        /// from the drag until the mouse is released.
        /// </summary>
        bool preventSelectionChangeFromDrag = false;
        int snapTarget;
        /// <summary>
        /// The fraction of a circle width the content must sit away from the nearest item before
        /// the snap steps one item further.
        /// </summary>
        public float snapThreshold = .3f;
        /// <summary>
        /// Multiplies the remaining distance into a scroll velocity on release, so 200 units away
        /// times 10 gives 2000.
        /// </summary>
        public float snapVelocity = 10;

        public bool Visible { get; private set; }

        public void HandleEvent(HeroGarageStartEvent eventData)
        {
            gameConfig = eventData.Config;
            playerData = eventData.Engine.PlayerData;
        }

        public void HandleEvent(GamePlayerDataUpdatedEvent eventdata)
        {
            playerData = eventdata.Player;

            if (Visible) {
                // Refreshes the octagrams in list order, passing 1, 2, 3 and so on as the area.
                var idx = 1;
                foreach (var octagram in octagrams) {
                    octagram.Setup(playerData, gameConfig, idx, playerData.GetCircleData(idx), ShowHeroPopup);
                    idx++;
                }
            }
        }

        public void HandleEvent(DungeonEnteredEvent ev)
        {
            Hide();
        }

        public void Show(int openAtCircle = 1, Action onClose = null)
        {
            onCloseAction = onClose;

            Visible = true;
            title.text = L10N.GetText("soul_circle.title");

            circleName.text = L10N.GetText("soul_circle.area.1");

            // The template is active while cloning so each clone starts active; it is turned off
            // again at the end of Show.
            octagramTemplate.gameObject.SetActive(true);

            requiredWidth = 0;
            requiredHeight = 0;
            circleWidth = 0;
            circleCount = 0;
            foreach (var circle in gameConfig.Isoul_circles) {
                var octagramGo = GameObject.Instantiate(octagramTemplate.gameObject);
                var octagram = octagramGo.GetComponent<SoulCircleOctagram>();
                octagram.Setup(playerData, gameConfig, circle.area, playerData.GetCircleData(circle.area), ShowHeroPopup);
                octagram.transform.SetParent(octagramTemplate.transform.parent);
                octagram.transform.localScale = Vector3.one;
                octagramGo.name = string.Format("SoulCircle-{0}", circle.area);
                var element = octagramGo.GetComponent<LayoutElement>();
                var rt = octagramGo.GetComponent<RectTransform>();
                // Places clones left to right at the running width, so three circles 800 wide sit
                // at x 0, 800 and 1600 and the content becomes 2400 wide; circleWidth ends as the
                // last circle's width.
                rt.anchoredPosition = new Vector2(requiredWidth, ((RectTransform)octagramTemplate.transform).anchoredPosition.y);
                requiredWidth += element.preferredWidth;
                requiredHeight = element.preferredHeight;
                circleWidth = element.preferredWidth;
                circleCount++;
                octagrams.Add(octagram);
                onHide.Enqueue(() => GameObject.Destroy(octagramGo));
            }

            for (var i = 0; i < pageNaviButtons.Length; i++) {
                if (i < circleCount) {
                    // Copied for each iteration so each listener captures its own page number; old
                    // listeners are removed first so repeated Show calls don't stack them.
                    var pageNum = i + 1;
                    pageNaviButtons[i].onClick.RemoveAllListeners();
                    pageNaviButtons[i].onClick.AddListener(() => SelectCircle(pageNum, true));
                    pageNaviIcons[i].gameObject.SetActive(true);
                }
                else {
                    pageNaviIcons[i].gameObject.SetActive(false);
                }
            }

            panelWidth = scrollContent.GetComponent<RectTransform>().rect.width;

            SelectCircle(openAtCircle);

            scrollContent.sizeDelta = new Vector2(requiredWidth, requiredHeight);
            octagramTemplate.gameObject.SetActive(false);

            gameObject.SetActive(true);
            MetaGameUI.Instance.garage.DisableCanvas();
            WorldMapUI.Instance.DisableCanvas();
            DisableOffscreenCanvases();
        }

        public void SelectCircle(int area, bool preventChangeFromDrag = false)
        {
            // Areas are 1-based and items 0-based, so area 2 selects item 1, which also becomes
            // the snap target that LateUpdate scrolls toward.
            selectedItem = area - 1;
            snapTarget = selectedItem;
            scrollContent.anchoredPosition = new Vector2(Mathf.Round(scrollContent.anchoredPosition.x), 0);
            circleName.text = L10N.GetText(string.Format("soul_circle.area.{0}", area));
            UpdateNaviButtons();
            preventSelectionChangeFromDrag = preventChangeFromDrag;
        }

        void UpdateNaviButtons()
        {
            for (var i = 0; i < pageNaviIcons.Length; i++) {
                pageNaviIcons[i].sprite = pageNaviOff;
            }

            // There must be at least as many icons as the selected area number, or this indexes
            // outside the array.
            pageNaviIcons[selectedItem].sprite = pageNaviOn;
        }

        public void Hide()
        {
            Visible = false;
            gameObject.SetActive(false);
            SoulCircleInfo.Instance.Hide();
            // Runs the destroy actions queued by Show, then clears both lists so the next Show
            // starts empty.
            foreach (var a in onHide) {
                a.Invoke();
            }
            onHide.Clear();
            octagrams.Clear();
            MetaGameUI.Instance.garage.EnableCanvas();
            WorldMapUI.Instance.EnableCanvas();

            if (onCloseAction != null)
                onCloseAction();
        }

        void ShowHeroPopup(int area)
        {
            var circleConfig = gameConfig.Isoul_circles.Where(c => c.area == area).First();
            SoulCirclePopup.Instance.Show(gameConfig, circleConfig, playerData, playerData.GetCircleData(area));
        }

        void Awake()
        {
            RectTransform rect = gameObject.transform as RectTransform;
            rect.anchoredPosition = new Vector2(0, -90);
            SoulCircleUI.Instance.gameObject.SetActive(false);
            backButton.onClick.AddListener(() => {
                Hide();
            });
            // Whenever the scroll moves and the snap target differs from the selection, the
            // selection, name and page icons move to the snap target.
            scrollRect.onValueChanged.AddListener(v => {
                if (selectedItem != snapTarget) {
                    SelectCircle(snapTarget + 1);
                }
            });
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                // Escape is left to an open dialog, popup or info panel; SoulCirclePopup hides
                // itself on Escape in its own Update.
                if (SoulCircleDialog.Instance.IsVisible)
                    return;

                if (SoulCirclePopup.Instance.IsVisible)
                    return;

                if (SoulCircleInfo.Instance.IsVisible)
                    return;

                Hide();
            }
        }

        void LateUpdate()
        {
            if (Input.GetMouseButton(0) && !preventSelectionChangeFromDrag) {
                var contentWidth = scrollContent.sizeDelta.x;
                var posX = -scrollContent.anchoredPosition.x;
                var direction = System.Math.Sign(scrollRect.velocity.x);

                // Nearest item, biased by drag direction: with 3 circles, content width 2400 and x
                // at -1000, a leftward drag gives round(3*1000/2400 - 0.5) = round(0.75) = 1, then
                // it is clamped to 0..2.
                var item = Mathf.Round(circleCount * posX / contentWidth + direction * 0.5f);
                item = item < 0 ? 0 : item;
                item = item >= circleCount - 1 ? circleCount - 1 : item;
                posX = -item * (contentWidth / circleCount);

                // Distance in circle widths. At x -1300 the item is 1, and delta is (-800 + 1300)
                // / 800 = 0.625, which is above 0.3, so the target steps to 2.
                var delta = (posX - scrollContent.anchoredPosition.x) / circleWidth;
                var targetItem = (int)item;
                if (Mathf.Abs(delta) > snapThreshold) {
                    targetItem += (int)Mathf.Sign(delta);
                }
                targetItem = Mathf.Max(targetItem, 0);
                targetItem = Mathf.Min(targetItem, circleCount - 1);
                snapTarget = targetItem;
            }

            if (!Input.GetMouseButton(0)) {
                // The velocity is proportional to the remaining distance, recomputed each frame,
                // so the content slows as it reaches the target.
                scrollRect.velocity = new Vector2(ItemPosition(snapTarget) - scrollContent.anchoredPosition.x, 0) * snapVelocity;
                preventSelectionChangeFromDrag = false;
            }
            // lastVal starts at float.MinValue, so the first LateUpdate always updates the
            // canvases.
            if (scrollRect.normalizedPosition.x != lastVal) {
                DisableOffscreenCanvases();
                lastVal = scrollRect.normalizedPosition.x;
            }
        }

        float lastVal = float.MinValue;

        // disable octagram canvases that are not visible
        void DisableOffscreenCanvases()
        {
            // Compares world-space rectangles: the screen corners are mapped through the main
            // camera, each octagram's corners come from its RectTransform, and only overlapping
            // octagrams keep their Canvas enabled.
            var worldCorners = new Vector3[4];
            var bottomLeft = Camera.main.ScreenToWorldPoint(Vector3.zero);
            var topRight = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
            Rect cameraRectangle = new Rect(bottomLeft, new Vector2(topRight.x - bottomLeft.x, topRight.y - bottomLeft.y));

            for (var i = 0; i < octagrams.Count; i++) {
                octagrams[i].GetComponent<RectTransform>().GetWorldCorners(worldCorners);
                var roomRectangle = new Rect(worldCorners[0].x, worldCorners[0].y, worldCorners[2].x - worldCorners[0].x, worldCorners[2].y - worldCorners[0].y);
                var canvas = octagrams[i].GetComponent<Canvas>();
                canvas.enabled = roomRectangle.Overlaps(cameraRectangle);
            }
        }

        float ItemPosition(int index)
        {
            // Anchored x of an item: index 2 with circles 800 wide gives -1600. It uses the last
            // circle's width for every index.
            return -index * circleWidth;
        }
    }
}
