/*
 * Shows a world map popup for one dungeon and lets the player enter it, help a camping ally with
 * energy, or log in to Facebook. Open stores the player, config, area, dungeon and leaderboard,
 * shows the object and calls Setup, which fills every part of the panel from that stored state.
 * LocalizationsChanged runs Setup again with the same state. Leaderboard rows are cloned at run
 * time and removed through the onHide list, which Hide and each Setup pass run and clear. The
 * enter, locked, background and Escape paths all end in Hide, and only the enter and locked
 * buttons also invoke the callback given to Open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Facebook.Unity;

using System.Linq;
using System.Collections;
using System.Collections.Generic;
using MivaNia;
using MivaNia.Network;
using MivaNia.Messages;
using MivaNia.Util;

namespace MivaNia.MetaGame
{
    public class WorldMapPopup : UnitySingleton<WorldMapPopup>, IDragHandler, IL10NChangedHandler
    {
        /// <summary>
        /// Implementing IDragHandler makes this popup the handler for drags that start on it, so
        /// Unity does not pass those drags on to a drag handler higher in the hierarchy. The event
        /// is then marked used.
        /// </summary>
        public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            eventData.Use();
        }

        void IL10NChangedHandler.LocalizationsChanged()
        {
            // dungeonConfig is null until Open runs, so a language change before the first Open
            // does nothing. Later changes rebuild the whole panel, leaderboard rows included.
            if (dungeonConfig != null)
            {
                Setup();
            }
        }

        public Text dungeonTitle;
        public Text dungeonNum;
        public Text completionPercentage;
        public GameObject score100;
        public Text numFloors;
        public Text floors;

        public Image icon;

        public Button enter;
        public Button locked;
        public Button background;
        public Button popupbg;

        public GameObject enterSalesman;
        public GameObject enterAlly;

        public GameObject lockedSalesman;

        public GameObject soulsArea;

        public GameObject camping;
        public GameObject ghost;

        public SocialPortrait campingPortrait;
        public HeroIcon campingHero;
        public Text camperName;
        public ItemIcon[] camperItems;

        public Button allyButton;
        public Text allyButtonText;
        public Text allyText1;
        public Text allyText2;
        public GameObject giveEnergyBubble;
        public GameObject energyThankYou;
        public Text energyThanksText1;
        public Text energyThanksText2;
        public GameObject energyTimer;
        public Text energyTimerText1;
        public Text energyTimerText2;
        public Text energyTimerTime;

        public SocialPortrait ghostPortrait;
        public HeroIcon ghostHero;
        public Text ghostName;
        public ItemIcon[] ghostItems;

        public GameObject highscores;
        public GameObject highscoresTemplate;

        public ActorIcon[] monsterIcons;
        public ActorIcon[] monsterLockedIcons;

        public Button facebookButton;

        public Image soulIcon;

        public bool IsVisible { get; private set; }

        IWorldMapArea areaConfig;
        IWorldMapDungeon dungeonConfig;
        /// <summary>
        /// Cleanup actions, at present one Destroy per cloned leaderboard row. Both Hide and Setup
        /// invoke them and then clear the list.
        /// </summary>
        List<System.Action> onHide = new List<System.Action>();
        System.Action OnEnterButtonClicked;
        IGhostData camper;
        IGhostData ghoster;
        IGameConfig gameConfig;
        DungeonLeaderboard leaderboard;
        IPlayerData playerData;
        IVariableConfig variables;
        /// <summary>
        /// Set by Open. When false, Setup hides both the enter and the locked button, whatever the
        /// dungeon state.
        /// </summary>
        bool showEnter;

        public void Open(IPlayerData player, IGameConfig config, IWorldMapArea area, IWorldMapDungeon dungeon, Sprite dungeonIcon, DungeonLeaderboard lb, bool showEnter, System.Action onEnterButtonClicked)
        {
            this.showEnter = showEnter;
            gameConfig = config;
            variables = config.Ivariables;
            playerData = player;
            leaderboard = lb;
            icon.sprite = dungeonIcon;
            dungeonConfig = dungeon;
            areaConfig = area;
            OnEnterButtonClicked = onEnterButtonClicked;
            
            // The object is shown before Setup, so the energy timer coroutine that Setup may start
            // can run on an active object.
            gameObject.Show();

            Setup();
            IsVisible = true;

            RectTransform rectTransform = (RectTransform)gameObject.transform;
            rectTransform.anchoredPosition = Vector2.zero;
        }

        public void Hide()
        {
            foreach (var action in onHide)
            {
                action();
            }
            // Clearing after the loop keeps a second Hide from destroying the same rows again.
            onHide.Clear();

            gameObject.Hide();
            IsVisible = false;
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (IsVisible)
            {
                // Updates the login button on pause and resume, so it matches a login state that
                // may have changed while the app was paused.
                facebookButton.gameObject.SetActive(!global::Facebook.Unity.FB.IsLoggedIn);
            }
        }
        void Setup()
        {
            facebookButton.gameObject.SetActive(!global::Facebook.Unity.FB.IsLoggedIn);

            dungeonTitle.text = GetDungeonName();
            dungeonNum.text = dungeonConfig.dungeon.ToString();
            numFloors.text = dungeonConfig.stages.ToString();
            // The plural label is used only for more than one stage, so 0 and 1 both read as
            // singular.
            floors.text = dungeonConfig.stages > 1 ? L10N.GetText("worldmap.popup.floors") : L10N.GetText("worldmap.popup.floor");

            if (dungeonConfig.state == WorldMapDungeonState.finished || dungeonConfig.state == WorldMapDungeonState.visited) {
                completionPercentage.text = string.Format("{0}%", dungeonConfig.completion_percentage.ToString());
            } else {
                completionPercentage.text = L10N.GetText("worldmap.popup.unvisited");
            }

            // A score of 100 swaps the percentage text for the score100 object, whether or not the
            // state is visited or finished.
            if (dungeonConfig.completion_percentage == 100) {
                score100.SetActive(true);
                completionPercentage.gameObject.SetActive(false);
            } else {
                score100.SetActive(false);
                completionPercentage.gameObject.SetActive(true);
            }

            // Resets every optional section to hidden, so a repeated Setup on a different dungeon
            // leaves nothing from the previous one.
            enterSalesman.gameObject.SetActive(false);
            lockedSalesman.gameObject.SetActive(false);
            ghost.SetActive(false);
            camping.SetActive(false);
            foreach (var monster in monsterIcons) {
                monster.gameObject.SetActive(false);
            }
            foreach (var monster in monsterLockedIcons) {
                monster.gameObject.SetActive(false);
            }

            // Boss dungeons and dungeon 1 of area 1 never show the souls area.
            if (!dungeonConfig.boss_dungeon && !(dungeonConfig.area == 1 && dungeonConfig.dungeon == 1)) {
                List<string> monsters = dungeonConfig.Imonsters.ToList();
                int soulCount = 0;
                // Walks monsters and icon slots by the same index, stopping at the shorter list.
                // For monsters [a, ghost, b] and two slots, only a and ghost are checked and b is
                // never reached. Skipped entries leave their slot hidden instead of shifting later
                // monsters forward.
                for (int idx = 0; idx < monsters.Count() && idx < monsterIcons.Length; idx++) {

                    if (monsters[idx] != "ghost" && !playerData.AllSoulsCollected(monsters[idx], gameConfig)) {
                        // A monster counts as collected if any counter in any soul circle has its
                        // race id. It then shows the normal icon, and otherwise the locked icon in
                        // the same slot.
                        bool collected = playerData.Isoul_circles.SelectMany(c => c.Icounters).Where(c => c.race_id == monsters[idx]).Any();
                        monsterIcons[idx].ActorId = monsters[idx];
                        monsterIcons[idx].gameObject.SetActive(collected);

                        monsterLockedIcons[idx].ActorId = monsters[idx];
                        monsterLockedIcons[idx].gameObject.SetActive(!collected);
                        soulCount++;
                    }
                }
                soulsArea.SetActive(soulCount > 0);
            } else {
                soulsArea.SetActive(false);
            }

            // Runs before new rows are cloned, so rows from an earlier pass do not pile up under
            // the new ones.
            foreach (var action in onHide) {
                action();
            }
            onHide.Clear();

            if (leaderboard != null && leaderboard.entries.Any()) {
                highscores.gameObject.SetActive(true);
                highscoresTemplate.gameObject.SetActive(false);

                int place = 1;
                foreach (var entry in leaderboard.entries) {
                    // The template stays hidden and is used only as a source for clones. Each
                    // clone is switched on and placed under the template's parent.
                    GameObject entryObj = Instantiate(highscoresTemplate);
                    entryObj.gameObject.SetActive(true);
                    Transform entryTransform = entryObj.transform;
                    entryTransform.SetParent(highscoresTemplate.transform.parent);
                    // SetParent keeps the world transform by default, so the local scale is reset
                    // to one to match the other rows.
                    entryTransform.localScale = Vector3.one;
                    entryTransform.Find("Position").GetComponent<Text>().text = string.Format("{0}.", place);
                    entryTransform.Find("Portrait/Score").GetComponent<Text>().text = string.Format("{0}%", entry.completion_percentage);
                    var portrait = entryTransform.Find("Portrait").GetComponent<SocialPortrait>();
                    if (entry.player_info != null) {
                        PlayerInfoHelpers.SetupPortrait(portrait, entry.player_info);
                    } else {
                        portrait.Clear();
                    }

                    // Each clone is destroyed on Hide, or when Setup runs again before rebuilding
                    // the rows.
                    onHide.Add(() => { Destroy(entryObj); });
                    place++;
                }
            } else {
                highscores.gameObject.SetActive(false);
            }

            enterAlly.gameObject.SetActive(false);
            // Both buttons call ButtonClicked, so the locked button is a label swap and does not
            // block entry. WorldMapUI.CanEnterLockedDungeons turns the swap off.
            if (!WorldMapUI.CanEnterLockedDungeons && dungeonConfig.state == WorldMapDungeonState.locked) {
                enter.gameObject.SetActive(false);
                locked.gameObject.SetActive(true);
                locked.transform.GetComponentInChildren<Text>().text = L10N.GetText("worldmap.popup.locked");
            } else {
                enter.gameObject.SetActive(true);
                locked.gameObject.SetActive(false);
                enter.transform.GetComponentInChildren<Text>().text = L10N.GetText("worldmap.popup.enter");
            }

            if (!showEnter) {
                enter.gameObject.SetActive(false);
                locked.gameObject.SetActive(false);
            }

            // A camper takes precedence over ghosts, and only the first inhabitant or ghost is
            // shown.
            if (dungeonConfig.Iinhabitants.Any()) {
                IPlayerData myPlayer = Main.Instance.GameEngine.PlayerData;
                IVariableConfig myVariables = Main.Instance.GameConfig.Ivariables;
                camping.SetActive(true);
                energyTimer.gameObject.SetActive(false);
                energyThankYou.gameObject.SetActive(false);
                allyButton.gameObject.SetActive(true);
                camper = dungeonConfig.Iinhabitants.First();
                campingHero.HeroId = camper.Ihero.id;
                IPublicPlayerInfo player = camper.Iplayer_info;
                camperName.text = player.gc_name ?? player.name;
                PlayerInfoHelpers.SetupPortrait(campingPortrait, player);

                // All item slots are hidden first, then filled up to the smaller of the equipped
                // item count and the slot count, so slots left over from a previous dungeon go
                // dark.
                foreach (var item in camperItems) {
                    item.gameObject.SetActive(false);
                }
                var equippedItems = camper.Ihero.Iequipped_items.ToList();
                for (int idx = 0; idx < equippedItems.Count && idx < camperItems.Length; idx++) {
                    camperItems[idx].itemId = equippedItems[idx].Iitem.id;
                    camperItems[idx].gameObject.SetActive(true);
                }

                // While a donation cooldown is running, the help bubble is replaced by a countdown
                // updated once per second.
                if (TimeUntilNextEnergyDonation() > 0) {
                    giveEnergyBubble.gameObject.SetActive(false);
                    energyTimer.gameObject.SetActive(true);
                    StartCoroutine(ShowEnergyDelayTimer());
                } else {
                    giveEnergyBubble.gameObject.SetActive(true);
                    allyText1.text = L10N.GetText("worldmap.popup.ally_text_1");
                    allyText2.text = L10N.GetText("worldmap.popup.ally_text_2");
                    allyButtonText.text = L10N.GetText("worldmap.popup.ally_text_help");
                }

            } else if (dungeonConfig.Ighosts.Any()) {
                ghost.SetActive(true);
                ghoster = dungeonConfig.Ighosts.First();
                IPublicPlayerInfo player = ghoster.Iplayer_info;
                ghostName.text = player.PlayerName(true);
                PlayerInfoHelpers.SetupPortrait(ghostPortrait, player);

                foreach (var item in ghostItems) {
                    item.gameObject.SetActive(false);
                }
                var equippedItems = ghoster.Ihero.Iequipped_items.ToList();
                for (int idx = 0; idx < equippedItems.Count && idx < ghostItems.Length; idx++) {
                    ghostItems[idx].itemId = equippedItems[idx].Iitem.id;
                    ghostItems[idx].gameObject.SetActive(true);
                }
            }
        }

        void AllyButtonClicked()
        {
            // The thank-you bubble appears at once, before the donation request completes, and
            // stays up whether or not the server accepts it.
            giveEnergyBubble.gameObject.SetActive(false);
            energyThankYou.gameObject.SetActive(true);
            StartCoroutine(GiveEnergy());
        }

        void ButtonClicked()
        {
            // Hide runs first so the row cleanup happens before the callback, which may open other
            // UI.
            Hide();
            OnEnterButtonClicked();
        }

        void BackgroundClicked()
        {
            Hide();
        }

        void FacebookClicked()
        {
            FBLogin.PromptForLogin(OnLoginComplete);
        }

        void OnLoginComplete()
        {
            // Login completion is passed to Main. The button's visibility is updated on the next
            // Setup or application pause.
            Main.Instance.OnFacebookLoginComplete();
        }

        void Awake()
        {
            RectTransform rectTransform = gameObject.transform as RectTransform;
            rectTransform.anchoredPosition = new Vector2(0f, 0f);

            // The popup starts hidden and waits for Open. Listeners are attached here once, so
            // Setup can run repeatedly without adding duplicate handlers.
            WorldMapPopup.Instance.gameObject.SetActive(false);
            locked.onClick.AddListener(ButtonClicked);
            enter.onClick.AddListener(ButtonClicked);
            background.onClick.AddListener(BackgroundClicked);
            popupbg.onClick.AddListener(BackgroundClicked);
            allyButton.onClick.AddListener(AllyButtonClicked);
            facebookButton.onClick.AddListener(FacebookClicked);
        }
        void Update()
        {
            // Unity calls Update only while the object is active, so Escape closes the popup only
            // while it is shown.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Hide();
            }
        }

        string GetDungeonName()
        {
            if (dungeonConfig == null) {
                return string.Empty;
            }

            // The localization key is built from area and dungeon numbers, so area 2, dungeon 5
            // looks up "dungeon_2_5".
            string key = string.Format("dungeon_{0}_{1}", dungeonConfig.area, dungeonConfig.dungeon);
            return L10N.GetText(key);
        }

        int TimeUntilNextEnergyDonation()
        {
            // energy_donate_delay is multiplied by 60 before being added to a seconds-since-epoch
            // value, so it is treated as minutes. Example: last donation 1000, delay 30 gives
            // 2800. At time 2000 the result is 800, and at 3000 it is clamped to 0.
            long donatedUntil = playerData.last_energy_donation_at + variables.energy_donate_delay * 60;
            return (int)Mathf.Max(donatedUntil - ClientTimeUtils.CurrentSecondsSinceEpoch, 0f);
        }

        IEnumerator ShowEnergyDelayTimer()
        {
            // Loops while the popup is active, and keeps running after the countdown reaches 0,
            // showing a zero duration. The bubble is not swapped back until Setup runs again.
            while (gameObject.activeSelf) {
                int timeLeft = TimeUntilNextEnergyDonation();
                energyTimerTime.text = TimeFormat.FormatDuration(timeLeft);
                yield return new WaitForSeconds(1f);
            }
        }

        IEnumerator GiveEnergy()
        {
            // Uses the camper stored by the last Setup.
            GameAPIRequestDonateEnergy req = GameAPI.Instance.DonateEnergy(new C2S_DonateEnergy { camper_id = camper.id });
            yield return req.Start();
            GameAPIResponse<S2C_DonateEnergy> res = req.Response;
            // On success the server's player data replaces the local copy, which drives the
            // cooldown, and the map and game engine are updated from it. A failed response changes
            // nothing.
            if (res.Ok) {
                playerData = res.Value.player;
                WorldMapUI.Instance.Refresh(res.Value.world_map);
                Main.Instance.GameEngine.UpdatePlayer(playerData);
            }
        }
    }
}
