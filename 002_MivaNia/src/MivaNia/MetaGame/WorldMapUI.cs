/*
 * Drives a horizontally paged world map: Show stores the player, config, engine and map data, and
 * Setup fills dungeon icons, soul icons, crown counters and lock badges from the map areas, then
 * scrolls toward the last visited area. LateUpdate picks a page while dragging and pulls the
 * content toward snapTarget once released, unless a move animation owns the scroll. Coroutines
 * fetch leaderboards and friend progress and decorate icons when responses arrive. Objects created
 * during a setup queue their cleanup in onHide, which Hide and Refresh drain. Crown lock unlocks
 * play one at a time and are recorded in PlayerPrefs per player id, so each lock animates once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DarkTonic.MasterAudio;
using MivaNia;
using MivaNia.Engine;
using MivaNia.Messages;
using MivaNia.Network;
using MivaNia.Util;
using Facebook.Unity;
using TorvaRio.Debug;
using UnityEngine;
using UnityEngine.UI;
using ILogger = TorvaRio.Debug.ILogger;
using L10N = MivaNia.Util.L10N;

namespace MivaNia.MetaGame
{
    /// <summary>
    /// Awake also fetches a ScrollRect on this object and a child at Content/Bg by path. LateUpdate
    /// and UpdateSnapPosition dereference both every frame, so the prefab must provide them even
    /// though only the Canvas is enforced.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class WorldMapUI : UnitySingleton<WorldMapUI>, IGameEventHandler
    {
        /// <summary>
        /// Backing field for the lazily created log property.
        /// </summary>
        private static ILogger _log;
        /// <summary>
        /// GetIconSet clamps the index into this array, so it must hold at least one set.
        /// </summary>
        public DungeonIconSet[] IconSets;
        /// <summary>
        /// Template cloned once per open, unfinished dungeon; Setup activates it while building and
        /// deactivates it at the end, so only clones stay visible.
        /// </summary>
        public RectTransform openDungeonIndicator;
        public RectTransform openBossDungeonIndicator;
        /// <summary>
        /// Added to the indicator's y after dropping it one icon height below the icon's origin.
        /// </summary>
        public float openDungeonYOffset = -10f;
        public Button backButton;
        public GameObject goldDropInfo;
        public Text goldDropInfoText;
        /// <summary>
        /// Seconds the gold drop tutorial stays up before CloseGoldDropTutorial hides it.
        /// </summary>
        public float goldDropInfoTTL = 5f;
        public GameObject goldDropAmount;
        public GameObject crownTutorial;
        public WorldMapCrownExplodeAnim crownExplode;
        public GameObject soulTutorial;

        /// <summary>
        /// Number of scroll pages; snap indices are clamped to 0..areaCount-1 while dragging.
        /// </summary>
        public int areaCount = 8;
        /// <summary>
        /// Width of one page in content units, used by ItemPosition and to scale the drag snap
        /// distance.
        /// </summary>
        public int areaWidth = 640;
        /// <summary>
        /// Fraction of a page the content must sit away from the rounded page before a drag snaps
        /// one page further.
        /// </summary>
        public float snapThreshold = 0.3f;
        /// <summary>
        /// Multiplier turning the remaining distance to the snap page into ScrollRect velocity.
        /// </summary>
        public float snapVelocity = 10;
        /// <summary>
        /// Used as SmoothDamp smooth time in MoveAnimation and as the wait before the crown
        /// explosion.
        /// </summary>
        public float scrollAnimDuration = 1;
        /// <summary>
        /// Horizontal centering offset added to every page position except page 0; recomputed when
        /// the screen width changes.
        /// </summary>
        private int snapOffset = 0;
        private ScrollRect scrollRect;
        private RectTransform bgTransform;

        private IWorldMapEngine engine;
        private IWorldMapData worldMap;
        private IGameConfig gameConfig;
        private IPlayerData playerData;
        /// <summary>
        /// Non-null while MoveAnimation runs; LateUpdate only applies snap velocity when this is
        /// null.
        /// </summary>
        private Coroutine moveAnimationWorker = null;
        /// <summary>
        /// Starts at 0, so the first UpdateSnapPosition call always computes the offset.
        /// </summary>
        private float lastScreenW;
        /// <summary>
        /// Reset by each Setup to area 0, then set to the first non-locked, unfinished dungeon met;
        /// area 0 means none was found.
        /// </summary>
        private IDungeonLocation nextCheatDungeon;

        /// <summary>
        /// Keyed by GameObject name in the form Dungeon-&lt;area&gt;-&lt;dungeon&gt;; filled once
        /// in Awake, and Add throws if two icons share a name.
        /// </summary>
        private Dictionary<string, DungeonIcon> dungeons = new Dictionary<string, DungeonIcon>();
        /// <summary>
        /// Keyed by GameObject name, looked up in Setup as Area-&lt;n&gt;-SoulIcon.
        /// </summary>
        private Dictionary<string, SoulIcon> soulIcons = new Dictionary<string, SoulIcon>();
        /// <summary>
        /// Cache of lock amount transforms by LockId; only found transforms are stored, so a
        /// missing one is searched for again on every call.
        /// </summary>
        private Dictionary<string, RectTransform> locks = new Dictionary<string, RectTransform>();
        /// <summary>
        /// Stops repeated Setup calls from cloning a second indicator for the same dungeon until
        /// the onHide cleanup removes the entry.
        /// </summary>
        private Dictionary<string, GameObject> openDungeonIndicators = new Dictionary<string, GameObject>();
        /// <summary>
        /// Cleanup actions for objects made during setup; drained in FIFO order by Hide and
        /// Refresh.
        /// </summary>
        private Queue<Action> onHide = new Queue<Action>();
        /// <summary>
        /// Non-null while an unlock animation runs; blocks the move animation in Setup, the
        /// tutorials in Show and the Facebook prompt.
        /// </summary>
        private Coroutine lockOpenCoroutine;
        private string CROWN_TUTORIAL_SHOWN = "worldmap_crown_tutorial_shown";

        /// <summary>
        /// Last server results; Setup reapplies them at once to fresh icons before requesting new
        /// ones.
        /// </summary>
        private List<DungeonLeaderboard> leaderboards;
        private S2C_FriendProgress friendProgress;

        private static ILogger log
        {
            get
            {
                // Resolves the declaring type name on first use and reuses the logger afterwards.
                return _log ?? (_log = Dbg.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Zero-based page index the released scroll is pulled toward.
        /// </summary>
        private int snapTarget;

        public bool IsVisible { get; private set; }

        /// <summary>
        /// Stores the area under a device-specific key; GetLastVisitedArea reads the same key.
        /// </summary>
        public static void CacheLastVisitedDungeon(IWorldMapDungeon dungeon)
        {
            PlayerPrefs.SetInt(UnitySingleton<GameAPI>.Instance.DeviceId + "last.dungeon.area", dungeon.area);
        }

        /// <summary>
        /// Replaces only the map data and rebuilds; player and config keep their current values.
        /// </summary>
        public void SetupIcons(IWorldMapData mapdata)
        {
            worldMap = mapdata;
            Setup();
        }

        public void HandleEvent(GamePlayerDataUpdatedEvent eventData)
        {
            // Rebuilds only while the map is shown, with the updated player.
            if (gameObject.activeSelf && IsVisible)
            {
                playerData = eventData.Player;
                Setup();
            }
        }

        /// <summary>
        /// True once any dungeon other than 1-1 is finished, or any soul counter for a race other
        /// than ghost or race0 has souls. With only 1-1 finished and no such souls it returns
        /// false.
        /// </summary>
        private bool DisplaySoulIcons()
        {
            return playerData.Iworld_progress.Any(d => (d.area > 1 || d.dungeon > 1) && d.state == WorldMapDungeonState.finished)
                || playerData.Isoul_circles.Any(c => c.Icounters.Any(counter => counter.race_id != "ghost" && counter.race_id != "race0" && counter.souls_collected > 0));
        }

        /// <summary>
        /// Fields are assigned before Setup because Setup and CheckForLocksToOpen read them. At
        /// most one of the soul tutorial, crown tutorial or Facebook prompt appears per show, each
        /// flagged in PlayerPrefs so it shows once, and none appears when an unlock animation has
        /// started.
        /// </summary>
        public void Show(IPlayerData player, IGameConfig config, IWorldMapEngine engine, IWorldMapData mapdata)
        {
            playerData = player;
            gameConfig = config;
            this.engine = engine;
            worldMap = mapdata;
            // Ends any unlock from an earlier show; its seen flag is only written at the end, so
            // it replays later.
            StopLockOpen();
            gameObject.Show();
            var tr = (RectTransform) transform;
            tr.anchoredPosition = Vector2.zero;
            // Resets the scroll before Setup starts the move animation from a fixed position.
            scrollRect.normalizedPosition = Vector2.zero;
            UnitySingleton<WorldMapPopup>.Instance.Hide();
            // Awake disabled the canvas, so the map only renders once shown.
            GetComponent<Canvas>().enabled = true;
            IsVisible = true;
            Setup();
            // Runs after Setup so lock badges already have their texts and visibility; a started
            // unlock stops Setup's move animation one frame later and scrolls itself.
            CheckForLocksToOpen();
            if (!LockOpenAnimRunning())
            {
                if (PlayerPrefs.GetInt(Main.CreatePlayerPrefsKey("worldmap_soul_tutorial"), 0) == 0 && DisplaySoulIcons())
                {
                    soulTutorial.SetActive(true);
                    PlayerPrefs.SetInt(Main.CreatePlayerPrefsKey("worldmap_soul_tutorial"), 1);
                }
                else if (PlayerPrefs.GetInt(Main.CreatePlayerPrefsKey(CROWN_TUTORIAL_SHOWN), 0) == 0 && playerData.crowns > 0)
                {
                    crownTutorial.SetActive(true);
                    PlayerPrefs.SetInt(Main.CreatePlayerPrefsKey(CROWN_TUTORIAL_SHOWN), 1);
                }
                else
                {
                    SellFacebook();
                }
            }
        }

        /// <summary>
        /// Walks areas and their crown requirement groups in order and starts the unlock animation
        /// for the first met group whose lock exists and was not yet seen, then returns, so at most
        /// one unlock starts per call.
        /// </summary>
        private void CheckForLocksToOpen()
        {
            foreach (var areaConf in worldMap.Iareas)
            {
                var groupIndex = 0;
                foreach (var crownGroup in areaConf.Icrown_requirements)
                {
                    if (playerData.crowns >= crownGroup.crowns)
                    {
                        var crownId = LockId(areaConf.area, groupIndex);
                        var lockTransform = GetLockTransform(areaConf.area, groupIndex);
                        if (lockTransform != null && !LockOpenSeen(crownId))
                        {
                            // The lock's parent is made visible so the badge shows during the
                            // scroll before it explodes.
                            lockTransform.parent.gameObject.SetActive(true);
                            // The player already has enough crowns here, so this clamps to 0;
                            // needing 10 with 12 gives max(0, -2) = 0.
                            lockTransform.GetComponent<Text>().text = Math.Max(0, crownGroup.crowns - playerData.crowns).ToString();
                            // Amount sits under Counter-<area>-<index>/Bg, so two parents up is
                            // the counter object that the animation hides and explodes.
                            StartLockOpenAnim(areaConf.area, crownId, lockTransform.parent.parent as RectTransform);
                            return;
                        }
                        groupIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Stops rendering while the GameObject and its coroutines keep running.
        /// </summary>
        public void DisableCanvas()
        {
            GetComponent<Canvas>().enabled = false;

        }

        /// <summary>
        /// Ignored while the object is inactive, so an inactive map cannot start rendering.
        /// </summary>
        public void EnableCanvas()
        {
            if (!isActiveAndEnabled) return;
            GetComponent<Canvas>().enabled = true;
        }

        /// <summary>
        /// Drains onHide first so old indicators and gold drop popups are destroyed and
        /// openDungeonIndicators is emptied, letting Setup clone fresh indicators. Does nothing
        /// while inactive.
        /// </summary>
        public void Refresh(IWorldMapData data)
        {
            if (isActiveAndEnabled)
            {
                worldMap = data;
                while (onHide.Count > 0)
                {
                    Action cb = onHide.Dequeue();
                    cb();
                }

                Setup();
            }
        }


        /// <summary>
        /// Converts the area number to a page index; area 3 gives 2, and LateUpdate then pulls
        /// toward ItemPosition(2) = -1280 + snapOffset with the default width.
        /// </summary>
        public void ScrollToArea(int area)
        {
            Canvas.ForceUpdateCanvases();
            snapTarget = area - 1;
        }

        /// <summary>
        /// Cleanup runs before deactivating, so created indicators and popups never survive a hide.
        /// </summary>
        public void Hide()
        {
            while (onHide.Count > 0)
            {
                Action cb = onHide.Dequeue();
                cb();
            }
            gameObject.Hide();
            IsVisible = false;
        }

        public DungeonIconSet GetIconSet(int area)
        {
            // Area 0 or lower maps to the first set, areas past the end to the last.
            return IconSets[Mathf.Clamp(area - 1, 0, IconSets.Length - 1)];
        }

        public bool TryGetIcon(int area, int dungeon, out DungeonIcon icon)
        {
            return dungeons.TryGetValue(DungeonName(area, dungeon), out icon);
        }

        public S2C_FriendProgress GetCachedFriendProgress()
        {
            return friendProgress;
        }

        private static int GetLastVisitedArea()
        {
            // An unset key reads as 0, which Math.Max raises to area 1.
            return Math.Max(1, PlayerPrefs.GetInt(UnitySingleton<GameAPI>.Instance.DeviceId + "last.dungeon.area"));
        }

        /// <summary>
        /// Prompts only when no unlock is running, more than two dungeons are completed and the
        /// player is not logged in to Facebook, and only once per prefs key.
        /// </summary>
        private void SellFacebook()
        {
            if (LockOpenAnimRunning()) return;
            if (playerData.Istats.completed_dungeons <= 2) return;
            if (FB.IsLoggedIn) return;
            if (PlayerPrefs.GetInt(Main.CreatePlayerPrefsKey("worldmap_facebook_sell"), 0) == 0)
            {
                FacebookDialog.Instance.Show();
                PlayerPrefs.SetInt(Main.CreatePlayerPrefsKey("worldmap_facebook_sell"), 1);
            }
        }

        /// <summary>
        /// Without a start area the content begins at ItemPosition(targetArea + 1). For target area
        /// 2 it starts at page index 3 and animates to page index 1.
        /// </summary>
        private void StartMoveAnimation(int targetArea, int startArea = -1)
        {
            if (startArea == -1) startArea = targetArea + 1;
            StopMoveAnimation();
            moveAnimationWorker = StartCoroutine(MoveAnimation(startArea, targetArea));
        }

        /// <summary>
        /// Clears the handle so LateUpdate resumes snapping.
        /// </summary>
        private void StopMoveAnimation()
        {
            if (moveAnimationWorker != null)
            {
                StopCoroutine(moveAnimationWorker);
                moveAnimationWorker = null;
            }
        }

        /// <summary>
        /// Keeps the current y for the jump, then writes y as 0 on each step while SmoothDamp eases
        /// x toward the target page.
        /// </summary>
        private IEnumerator MoveAnimation(int startArea, int targetArea)
        {
            var scrollContent = scrollRect.content;
            var startPos = new Vector2(ItemPosition(startArea), scrollContent.anchoredPosition.y);
            scrollContent.anchoredPosition = startPos;
            // Set up front so the released-scroll pull aims at the same page once the animation
            // ends.
            snapTarget = Mathf.Clamp(targetArea - 1, 0, areaCount);
            var targetPos = ItemPosition(targetArea - 1);
            float vel = 0;
            while (true)
            {
                var oldPos = scrollContent.anchoredPosition;
                float pos = Mathf.SmoothDamp(oldPos.x, targetPos, ref vel, scrollAnimDuration);
                scrollContent.anchoredPosition = new Vector2(pos, 0);
                yield return new WaitForEndOfFrame();
                {
                    // Finishes when within one unit of the target, after which LateUpdate's
                    // velocity pull takes over.
                    if (Math.Abs(targetPos - scrollContent.anchoredPosition.x) > 1.0f) continue;
                    break;
                }
            }
            moveAnimationWorker = null;
        }

        /// <summary>
        /// GetComponentsInChildren without includeInactive only returns icons under active objects,
        /// so icons inactive at Awake are never registered. Badly named icons are logged but still
        /// added.
        /// </summary>
        void Awake()
        {
            goldDropInfo.gameObject.SetActive(false);
            scrollRect = GetComponent<ScrollRect>();
            // The lambda reads engine at click time, so clicks before Show hit a null engine.
            backButton.onClick.AddListener(() => engine.GoBack());

            bgTransform = transform.FindChild("Content/Bg").GetComponent<RectTransform>();

            foreach (var soulIcon in transform.GetComponentsInChildren<SoulIcon>())
            {
                soulIcons.Add(soulIcon.name, soulIcon);
            }
            
            foreach (var dungeonIcon in transform.GetComponentsInChildren<DungeonIcon>())
            {
                ValidateDungeonName(dungeonIcon);
                dungeons.Add(dungeonIcon.name, dungeonIcon);
            }
            DisableCanvas();
        }

        /// <summary>
        /// Runs only when Screen.width changes. A map 800 wide with 640-wide pages centers with an
        /// offset of (800 - 640) * 0.5 = 80; a narrower map shifts the background 25 left and uses
        /// no offset.
        /// </summary>
        void UpdateSnapPosition()
        {
            if (Screen.width == lastScreenW) return;
            var currentWidth = ((RectTransform) transform).rect.width;
            if (currentWidth > areaWidth)
            {
                snapOffset = Mathf.RoundToInt((currentWidth - areaWidth)*0.5f);
                bgTransform.anchoredPosition = Vector2.zero;
            }
            else
            {
                bgTransform.anchoredPosition = new Vector2(-25, 0);
                snapOffset = 0;
            }
            lastScreenW = Screen.width;
        }

        void Update()
        {
            // Escape goes back only after Show set the engine and while no map popup is open.
            if (Input.GetKeyDown(KeyCode.Escape) && engine != null)
            {
                if (UnitySingleton<WorldMapPopup>.Instance.IsVisible) { return; }
                engine.GoBack();
            }
            UpdateSnapPosition();
        }

        void Setup()
        {
            // Falls back to the global config and player when no Show or event supplied them.
            gameConfig = gameConfig ?? Main.Instance.GameConfig;
            playerData = playerData ?? Main.Instance.GameEngine.PlayerData;

            // Reset per call so the search below restarts from the first area.
            nextCheatDungeon = new DungeonLocation {area = 0, dungeon = 0, stage = 0};
            // Templates are active while cloning so clones keep the active state; they are hidden
            // again at the end.
            openDungeonIndicator.gameObject.SetActive(true);
            openBossDungeonIndicator.gameObject.SetActive(true);
            // Unlocked dungeons collected for the leaderboard request, each at stage 1.
            var locations = new List<DungeonLocation>();

            var displaySoulIcons = DisplaySoulIcons();
            foreach (var areaConf in worldMap.Iareas)
            {
                var soulIconName = string.Format("Area-{0}-SoulIcon", areaConf.area);
                SoulIcon soulIcon;
                if (soulIcons.TryGetValue(soulIconName, out soulIcon))
                {
                    // Areas without a soul circle config hide their soul icon.
                    var soulCircleConfig = gameConfig.Isoul_circles.Where(c => c.area == areaConf.area).FirstOrDefault();
                    if (displaySoulIcons && soulCircleConfig != null)
                    {
                        soulIcon.Setup(playerData, soulCircleConfig);
                        soulIcon.gameObject.SetActive(true);
                        var soulIconButton = soulIcon.GetComponent<Button>();
                        // Cleared first so repeated Setup calls don't stack click handlers.
                        soulIconButton.onClick.RemoveAllListeners();
                        // Copied so the handler opens the area read at setup time.
                        int area = areaConf.area;
                        soulIconButton.onClick.AddListener(() =>
                        {
                            StatusBar.Instance.gameObject.Show();
                            // The status bar is shown but not interactable while the soul circle
                            // is open; the close callback restores both.
                            StatusBar.Instance.SetInteractable(false);
                            SoulCircleUI.Instance.Show(area, () =>
                            {
                                StatusBar.Instance.gameObject.Hide();
                                StatusBar.Instance.SetInteractable(true);
                            });
                        });
                    }
                    else
                    {
                        soulIcon.gameObject.SetActive(false);
                    }
                }
                var crownName = string.Format("Area-{0}-Crowns/Amount", areaConf.area);
                var crownIcon = transform.Find("Content/" + crownName);
                if (crownIcon != null)
                {
                    var text = crownIcon.GetComponent<Text>();
                    // Every area's crown label shows the player's total crowns.
                    text.text = playerData.crowns.ToString();
                }
                foreach (var dungeonConf in areaConf.Idungeons)
                {
                    DungeonIcon icon;
                    if (dungeons.TryGetValue(DungeonName(areaConf.area, dungeonConf.dungeon), out icon))
                    {
                        // Only dungeon 1-1 asks the loading screen to skip shuffling.
                        bool skipShuffle = areaConf.area == 1 && dungeonConf.dungeon == 1;
                        icon.Setup(playerData, gameConfig, areaConf, dungeonConf, d =>
                        {
                            global::LoadingScreen.Instance.Show(skipShuffle);
                            engine.EnterDungeon(d);
                        });
                        var iconTransform = (RectTransform) icon.transform;
                        var orgPosition = iconTransform.anchoredPosition;
                        var rect = iconTransform.rect;

                        if (dungeonConf.state != WorldMapDungeonState.locked)
                        {

                            if (dungeonConf.state != WorldMapDungeonState.finished)
                            {
                                // Only open, unfinished dungeons get an indicator; finished ones
                                // are still listed for leaderboards.
                                AddOpenDungeonIndicator(iconTransform, areaConf, dungeonConf);
                            }

                            locations.Add(new DungeonLocation {area = areaConf.area, dungeon = dungeonConf.dungeon, stage = 1});

                            // Keeps the first open, unfinished dungeon in area and dungeon order.
                            if (dungeonConf.state != WorldMapDungeonState.finished &&
                                nextCheatDungeon.area == 0)
                            {
                                nextCheatDungeon = new DungeonLocation
                                {
                                    area = areaConf.area,
                                    dungeon = dungeonConf.dungeon
                                };
                            }
                        }
                    }
                    else
                    {
                        log.Warning("No DungeonIcon found for dungeon {0}-{1}", areaConf.area, dungeonConf.dungeon);
                    }
                }
                // Index of the crown group within the area, matching the Counter-<area>-<index>
                // naming.
                int i = 0;
                foreach (var crownGroup in areaConf.Icrown_requirements)
                {
                    var crownId = LockId(areaConf.area, i);
                    var lockTransform = GetLockTransform(areaConf.area, i);
                    if (lockTransform != null)
                    {
                        var crownText = lockTransform.GetComponent<Text>();
                        // The badge stays visible while crowns are short or until its unlock
                        // animation was seen; needing 15 with 9 crowns shows 6.
                        if (playerData.crowns < crownGroup.crowns || !LockOpenSeen(crownId))
                        {
                            crownText.text = Math.Max(0, crownGroup.crowns - playerData.crowns).ToString();
                            lockTransform.parent.gameObject.SetActive(true);
                        }
                        else
                        {
                            lockTransform.parent.gameObject.SetActive(false);
                        }
                    }
                    i++;
                }


                // Called once per area, each call restarting the same animation toward the last
                // visited area; skipped while an unlock controls the scroll.
                if (!LockOpenAnimRunning())
                {
                    StartMoveAnimation(GetLastVisitedArea());
                }
            }
            if (leaderboards != null)
            {
                UpdateDungeonLeaderboards();
            }
            if (friendProgress != null)
            {
                UpdateFriendProgress();
            }
            // Both requests start on every Setup; their results replace the cached ones when they
            // succeed.
            StartCoroutine(MakeFriendProgressRequest());
            StartCoroutine(RequestDungeonTopLists(locations));

            openDungeonIndicator.gameObject.SetActive(false);
            openBossDungeonIndicator.gameObject.SetActive(false);
            // Icons for dungeons absent from the map data are handed to HideIfNotSetup.
            foreach (var icon in dungeons.Values)
            {
                icon.HideIfNotSetup();
            }
        }

        /// <summary>
        /// Clones the boss or normal template next to the icon, once per dungeon, and queues its
        /// removal in onHide. An icon at (100, 200) sized 80x60 with offset -10 puts the indicator
        /// at (140, 130).
        /// </summary>
        private void AddOpenDungeonIndicator(RectTransform iconTrans, IWorldMapArea areaConf, IWorldMapDungeon dungeonConf)
        {
            var indicatorId = DungeonName(areaConf.area, dungeonConf.dungeon);
            if (openDungeonIndicators.ContainsKey(indicatorId))
            {
                return;
            }

            var indicatorSrc = dungeonConf.boss_dungeon ? this.openBossDungeonIndicator.gameObject : this.openDungeonIndicator.gameObject;
            var indicator = GameObject.Instantiate(indicatorSrc);
            var indicatorTransform = indicator.GetComponent<RectTransform>();
            // Passing false keeps the clone's local values, so the localPosition set next is in
            // the icon parent's space.
            indicatorTransform.SetParent(iconTrans.parent, false);

            indicatorTransform.localPosition = new Vector3(
                iconTrans.localPosition.x + 0.5f * iconTrans.rect.width,
                iconTrans.localPosition.y - iconTrans.rect.height + openDungeonYOffset,
                0);
            indicator.SetActive(true);
            openDungeonIndicators.Add(indicatorId, indicator);

            onHide.Enqueue(() =>
            {
                openDungeonIndicators.Remove(indicatorId);
                GameObject.Destroy(indicator);
            });
        }

        private bool LockOpenAnimRunning()
        {
            return lockOpenCoroutine != null;
        }

        private bool LockOpenSeen(string crownId)
        {
            // Key combines player id and lock id, so each player sees each unlock once.
            return PlayerPrefs.GetInt(playerData.id + "_crown_anim_shown_" + crownId, 0) == 1;
        }
        private void StartLockOpenAnim(int area, string crownId, RectTransform crownRequirements)
        {
            // Only one unlock animation runs at a time; a new one ends the old.
            StopLockOpen();
            lockOpenCoroutine = StartCoroutine(LockOpenAnim(area, crownId, crownRequirements));
        }

        private static string LockId(int area, int index)
        {
            // Area 3, group 1 gives "3-1".
            return area + "-" + index;
        }

        private RectTransform GetLockTransform(int area, int groupIndex)
        {
            RectTransform lockTransform;
            if (locks.TryGetValue(LockId(area, groupIndex), out lockTransform))
            {
                return lockTransform;
            }
            // Looks up the amount text under Content/Counter-<area>-<index>/Bg; misses return null
            // and are not cached.
            lockTransform = transform.FindChild(string.Format("Content/Counter-{0}-{1}/Bg/Amount", area, groupIndex)) as RectTransform;
            if (lockTransform != null)
            {
                locks.Add(LockId(area, groupIndex), lockTransform);
            }
            return lockTransform;
        }

        /// <summary>
        /// Waits a frame so Setup's layout settles, hides open indicators, jumps the content to the
        /// last visited area and scrolls to the unlocked area. After scrollAnimDuration it explodes
        /// the counter, waits for the explosion to finish, restores the indicators and records the
        /// lock as seen.
        /// </summary>
        private IEnumerator LockOpenAnim(int area, string crownId, RectTransform crownRequirements)
        {
            yield return new WaitForEndOfFrame();
            foreach (var indicator in openDungeonIndicators.Values)
            {
                indicator.SetActive(false);
            }
            StopMoveAnimation();
            var scrollContent = scrollRect.content;
            var startPos = new Vector2(ItemPosition(GetLastVisitedArea()), scrollContent.anchoredPosition.y);
            scrollContent.anchoredPosition = startPos;
            // The current snap page index is passed as the start, so the scroll begins from where
            // the content now sits.
            StartMoveAnimation(area, snapTarget);
            yield return new WaitForSeconds(scrollAnimDuration);
            {
                (crownExplode.transform as RectTransform).anchoredPosition = crownRequirements.anchoredPosition;
                crownRequirements.gameObject.SetActive(false);
                crownExplode.StartAnim();
                MasterAudio.PlaySoundAndForget("DoorUnlock", 1f, 1f, 0f, "DoorUnlock2");
                MasterAudio.PlaySoundAndForget("UIFloorExplored", 1f, 1f, 0f, "UIFloorExplored2");
                MasterAudio.PlaySoundAndForget("UIImpact", 1f, 0.5f, 0.15f);
                yield return new WaitForEndOfFrame();
                while (crownExplode.IsRunning)
                {
                    yield return new WaitForEndOfFrame();
                }
                foreach (var indicator in openDungeonIndicators.Values)
                {
                    indicator.SetActive(true);
                }
                // Written only after the explosion, so an interrupted unlock replays next time.
                PlayerPrefs.SetInt(playerData.id + "_crown_anim_shown_" + crownId, 1);
                lockOpenCoroutine = null;
            }
        }

        private void StopLockOpen()
        {
            // The explosion object is hidden even when no animation is running.
            crownExplode.gameObject.SetActive(false);
            if (lockOpenCoroutine != null)
            {
                StopCoroutine(lockOpenCoroutine);
                lockOpenCoroutine = null;
            }
        }

        private IWorldMapDungeon FindDungeonConf(int area, int dungeon)
        {
            // First throws InvalidOperationException when no area or dungeon matches.
            var areaConf = worldMap.Iareas.Where(a => a.area == area).First();
            return areaConf.Idungeons.Where(d => d.dungeon == dungeon).First();
        }

        private string DungeonName(int area, int dungeon)
        {
            return string.Format("Dungeon-{0}-{1}", area, dungeon);
        }

        private void ValidateDungeonName(DungeonIcon icon)
        {
            // Only checks the prefix and three dash-separated parts, not that the parts are
            // numbers.
            var parts = icon.name.Split('-');
            if (!icon.name.StartsWith("Dungeon-") || parts.Length != 3)
            {
                UnityEngine.Debug.LogError(
                    "DungeonIcon name must follow form: `Dungeon-<area>-<dungeon>`. Name: " + icon.name +
                    " is invalid!", icon);
            }
        }

        /// <summary>
        /// Mirrors Main.Instance.unlockAll.
        /// </summary>
        public static bool CanEnterLockedDungeons
        {
            get
            {
                if (Main.Instance.unlockAll)
                {
                    return true;
                }
                return false;
            }
        }

        private void UpdateDungeonLeaderboards()
        {
            // Leaderboards for dungeons without a registered icon are skipped.
            foreach (var leaderboard in leaderboards)
            {
                DungeonIcon icon;
                if (dungeons.TryGetValue(DungeonName(leaderboard.location.area, leaderboard.location.dungeon),
                    out icon))
                {
                    icon.SetLeaderboard(leaderboard);
                }
            }
        }

        private IEnumerator RequestDungeonTopLists(List<DungeonLocation> locations)
        {
            var req = GameAPI.Instance.DungeonLeaderboards(new C2S_DungeonLeaderboards {locations = locations});
            yield return req.Start();
            var res = req.Response;
            // On failure the previously cached leaderboards remain in place.
            if (res.Ok)
            {
                leaderboards = res.Value.leaderboards;
                UpdateDungeonLeaderboards();
            }
        }


        private IEnumerator MakeFriendProgressRequest()
        {
            var request = GameAPI.Instance.FriendProgress(new C2S_FriendProgress {dummy = 1});
            yield return request.Start();
            var res = request.Response;
            if (res.Ok)
            {
                friendProgress = res.Value;
                UpdateFriendProgress();
            }
        }

        private void UpdateFriendProgress()
        {
            // Portraits are only added while active; a friend needs a Facebook or Game Center id
            // and a last finished dungeon, and the Facebook id wins when both exist.
            if (gameObject.activeSelf)
            {
                if (friendProgress != null && friendProgress.friends != null)
                {
                    foreach (var friend in friendProgress.friends)
                    {
                        if ((friend.fb_id != null || friend.gc_id != null) && friend.location != null && friend.location.last_dungeon_finished != null)
                        {
                            DungeonIcon icon;
                            var loc = friend.location.last_dungeon_finished;
                            if (dungeons.TryGetValue(DungeonName(loc.area, loc.dungeon), out icon))
                            {
                                icon.Social.ShowFriendPortrait(true);
                                if (friend.fb_id != null)
                                {
                                    icon.Social.AddFriendPortrait(UserPortraitType.FACEBOOK, friend.fb_id);
                                }
                                else if (friend.gc_id != null)
                                {
                                    icon.Social.AddFriendPortrait(UserPortraitType.UNITY_SOCIAL_API, friend.gc_id);
                                }
                            }
                        }
                    }
                }
            }

            // Runs even when inactive, after both callers ensured friendProgress is set.
            SetupGoldDrops();
        }

        /// <summary>
        /// Matches each drop to a friend by player id and skips drops with no matching friend. The
        /// icon comes from the drop's own location, else the friend's current, last finished or
        /// last visited dungeon; drops with none are skipped.
        /// </summary>
        private void SetupGoldDrops()
        {
            foreach (IGoldDropData gold in worldMap.Igold_drops)
            {
                // Copied per iteration so the click handler claims this drop.
                var goldDrop = gold;
                IDungeonLocation location = goldDrop.Ilocation;
                var player = friendProgress.friends.Where(f => goldDrop.Iplayer_info != null && f.id == goldDrop.Iplayer_info.id).FirstOrDefault();
                if (player == null) continue;
                if (location == null && player.location != null)
                {
                    location = player.location.current_dungeon;
                    if (location == null) location = player.location.last_dungeon_finished;
                    if (location == null) location = player.location.last_dungeon_visited;
                }
                if (location == null) continue;
                DungeonIcon icon;
                if (dungeons.TryGetValue(DungeonName(location.area, location.dungeon), out icon))
                {
                    icon.Social.ShowGoldDrop(true,
                        () =>
                        {
                            // The claim request needs the concrete GoldDropData.
                            StartCoroutine(GoldDropRequest((GoldDropData) goldDrop, icon));
                        });

                }
            }
        }

        private void ShowGoldDropInfo(IGoldDropData drop, DungeonIcon icon)
        {
            // The info tutorial appears once per device and closes itself after goldDropInfoTTL.
            if (PlayerPrefs.GetInt(UnitySingleton<GameAPI>.Instance.DeviceId + "gold_drop_tutorial_shown") < 1)
            {
                if (!goldDropInfo.gameObject.activeSelf)
                {
                    goldDropInfo.gameObject.SetActive(true);
                    goldDropInfoText.text = L10N.GetText("gold_drop.info");
                    StartCoroutine(CloseGoldDropTutorial());
                }
                PlayerPrefs.SetInt(UnitySingleton<GameAPI>.Instance.DeviceId + "gold_drop_tutorial_shown", 1);
            }

            // A popup with the gold amount and giver's portrait is created at the drop and
            // destroyed by the next onHide drain.
            var dropAmount = Instantiate(goldDropAmount);
            var dropTransform = (RectTransform)dropAmount.transform;
            dropTransform.position = icon.Social.goldDrop.position;
            dropTransform.SetParent(this.transform, false);
            dropAmount.gameObject.SetActive(true);
            var goldText = dropTransform.FindChild("Amount").GetComponent<Text>();
            goldText.text = drop.gold.ToString();

            var portrait = dropTransform.FindChild("Portrait").GetComponent<SocialPortrait>();
            PlayerInfoHelpers.SetupPortrait(portrait, drop.Iplayer_info);

            Action removeDropAmount = () =>
            {
                GameObject.Destroy(dropAmount);
            };
            onHide.Enqueue(removeDropAmount);
        }

        private IEnumerator CloseGoldDropTutorial()
        {
            yield return new WaitForSeconds(this.goldDropInfoTTL);
            this.goldDropInfo.gameObject.SetActive(false);
        }

        /// <summary>
        /// On success shows the popup, hides the drop icon, plays the sound and updates the player
        /// from the response; failures change nothing.
        /// </summary>
        private IEnumerator GoldDropRequest(GoldDropData goldDrop, DungeonIcon icon)
        {
            var req = GameAPI.Instance.ClaimGoldDrop(new C2S_ClaimGoldDrop {drop = goldDrop});
            yield return req.Start();
            var res = req.Response;
            if (res.Ok)
            {
                ShowGoldDropInfo(goldDrop, icon);
                icon.Social.ShowGoldDrop(false, null);
                MasterAudio.PlaySoundAndForget("CollectGold");
                Main.Instance.GameEngine.UpdatePlayer(res.Value.player);
            }
        }

        void LateUpdate()
        {
            var scrollContent = scrollRect.content;
            if (Input.GetMouseButton(0))
            {
                // Dragging cancels a move animation unless an unlock animation owns the scroll.
                if (moveAnimationWorker != null && !LockOpenAnimRunning())
                {
                    StopMoveAnimation();
                }
                float w = scrollContent.sizeDelta.x;
                float realPosition = -scrollContent.anchoredPosition.x;
                float sign = Math.Sign(scrollRect.velocity.x);

                // Biases rounding half a page in the drag direction. With 8 pages, w = 5120 and
                // content at -1000 moving left, round(1.5625 - 0.5) = 1.
                float posRounded = Mathf.Round(areaCount*realPosition/w + sign*0.5f);
                posRounded = posRounded < 0 ? 0 : posRounded;
                posRounded = posRounded >= areaCount - 1 ? areaCount - 1 : posRounded;

                // Position of the rounded page using w / areaCount as page width; page 1 gives
                // -640 here.
                realPosition = (-posRounded)*(w/areaCount);

                // Find the distance between scrollposition and the closest panel in the rounded position.
                float delta = (realPosition - scrollContent.anchoredPosition.x)/areaWidth;

                int targetIndex = (int) posRounded;
                if (Mathf.Abs(delta) > snapThreshold)
                {
                    // In the example delta = (-640 + 1000) / 640 = 0.5625, above 0.3, so the
                    // target moves to page 2.
                    targetIndex += (int) Mathf.Sign(delta);
                }

                targetIndex = Mathf.Max(targetIndex, 0);
                targetIndex = Mathf.Min(targetIndex, areaCount - 1);

                snapTarget = targetIndex;
            }

            if (!Input.GetMouseButton(0) && moveAnimationWorker == null)
            {
                // Velocity is proportional to the remaining distance: target -640 with content at
                // -700 gives 60 * 10 = 600.
                scrollRect.velocity = new Vector2(ItemPosition(snapTarget) - scrollContent.anchoredPosition.x, 0)* snapVelocity;
            }
        }

        /// <summary>
        /// Page 0 ignores snapOffset; other pages are shifted by it, so page 2 with offset 80 is at
        /// -1200.
        /// </summary>
        private float ItemPosition(int index)
        {
            if (index == 0) return 0;
            return -index*areaWidth + snapOffset;
        }
    }
}
