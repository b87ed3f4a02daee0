/*
 * Drives the hero garage screen. It shows the selected hero's level, xp, traits, skill, equipped
 * items, lives and energy, and turns slot taps into shop visits or sell dialogs. Show must follow
 * Setup, since nearly every redraw reads the game engine's config. Show takes the garage engine
 * from the start event, builds the hero wheel and selects the last used hero; after that, game
 * events redraw the stat and slot panels. The nullable override fields let the return-from-dungeon
 * coroutine keep pre-dungeon xp and level on screen while the reward counters animate them upward.
 * Server calls (leaving the garage, buying lives, refilling energy, refreshing the player) run as
 * coroutines and pass their replies back through the game engine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TorvaRio.Debug;

using MivaNia;
using MivaNia.Engine;
using MivaNia.MetaGame;
using MivaNia.Network;
using MivaNia.Messages;
using MivaNia.Util;
using MivaNia.Dungeon;
using UnityEngine.EventSystems;

namespace MivaNia.MetaGame {
public class HeroGarageUI : MonoBehaviour, IGameEventHandler<HeroGarageEquipEvent>, IGameEventHandler<HeroGarageUnequipEvent>, IGameEventHandler<GamePlayerDataUpdatedEvent>, IGameEventHandler<HeroGarageSelectHeroEvent>, IGameEventHandler<HeroGarageStatsChangeEvent>, IL10NChangedHandler {
	private static TorvaRio.Debug.ILogger _log;
	/// <summary>
	/// Creates the logger on first use, named after the declaring class, and reuses it on later
	/// calls.
	/// </summary>
	private static TorvaRio.Debug.ILogger log {
		get {
			if (_log != null)
				return _log;
			return _log = Dbg.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
		}
	}

    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one returned.
    /// </summary>
    public static HeroGarageUI Instance { get; private set; }
    public IHeroGarageEngine GarageEngine {get{return garageEngine;}}
    
    /// <summary>
    /// Minimum title heights applied in Show. The taller one is used during the first-time flow,
    /// when the stat, equip, ability and lives sections are hidden.
    /// </summary>
    public int ftueTitleHeight = 250;
    public int titleHeight = 150;

    public Button gotoGameButton;
    public Button gotoGameButton2;
    public Button getLivesButton;

    public Transform slotPrefab;
    public HeroScroll scrollWheel;

    public TraitUpgradeOverlay traitUpgradeOverlay;
    public HeroLockedOverlay heroLockedOverlay;
    public SoulIcon soulIcon;
    public GameObject soulIconGradient;
    public ShopSellUI sellItemUI;
    public GameObject upgradeTraitButtonContainer;
    public Button upgradeTraitButton;
    public TraitUpgradeSelectionDialog upgradeSelection;

    public Transform herostatsSection;
    public Transform equipSection;
    public Transform abilitiesSection;
    public Transform livesSection;
    public GameObject ftueBottom;
    public GameObject bottom;

    public Transform statsBox;

    public Text title;
    public LayoutElement titleLayoutElement;
    public Text getMoreSpace;
    public Text playButtonText;
    public Text getLivesButtonText;
    public Text getLivesButtonGemPrice;

    public Text armorValue;
    public Text accuracyValue;
    public Text evasionValue;
    public Text meleeHurtValue;
    public Text rangedHurtValue;
    public Text magicValue;

    public Text xpLabel;
    public Text levelLabel;
    public Text strenghtLabel;
    public Text agilityLabel;
    public Text intelligenceLabel;
    public Text healthLabel;

    public Slider xpSlider;
    public Slider strenghtSlider;
    public Slider brainsSlider;
    public Slider agilitySlider;

    public Text rightHandLabel;
    public Text leftHandLabel;
    public Text bodyLabel;
    public Text backpackLabel;
    public RectTransform backpackSlots;
    public Text spellsLabel;
    public Text equipLabel;
    public Text armorLabel;
    public Text accuracyLabel;
    public Text evasionLabel;
    public Text meleeHurtLabel;
    public Text rangedHurtLabel;
    public Text magicLabel;
    public Text raceName;

    public Text levelValue;
    public Text xpValue;
    public Text xpMaxValue;

    public Transform skills;
    public Text skillsLabel;
    public Text skillName;
    public Text skillDescription;
    public Image skillIcon;
    public Button skillInfoButton;
    public GameObject skillInfo;
    public Text skillInfoText;

    public Text hpValue;
    public Text strenghtValue;
    public Text agilityValue;
    public Text intelligenceValue;
    public Text livesLabel;
    public Text livesValue;

    /// <summary>
    /// One image per life icon. SetupLives gives the first `lives` images the full sprite and the
    /// rest the empty one.
    /// </summary>
    public Image[] livesImages;

    public GarageSlotBehaviour body;
    public GarageSlotBehaviour leftArm;
    public GarageSlotBehaviour rightArm;
    public SlotsFullOverlay slotsFullOverlay;

    /// <summary>
    /// A button's position in this array is the magic slot index passed to the garage engine and
    /// used by SetSprite.
    /// </summary>
    public GarageSlotBehaviour[] magicButtons;

    public RectTransform energyRefill;
    public Text energyRefillTimeLeft;
    public Button energyRefillButton;
    public Text energyRefillButtonText;
    public Text energyRefillButtonCost;

	public GameObject heroStatsArea;

    public bool DebugNewItemsDialog = false;

    public Button heroLockedButton1;

    private IHeroGarageEngine garageEngine;
    private IGameEngine gameEngine;
    private IHeroConfig selectedHero;
    private List<IHeroConfig> herosVisibleInMenu;
    /// <summary>
    /// Grown on demand by EnsureBackpackButtons and never shrunk. A button's list position is its
    /// backpack slot index.
    /// </summary>
    private List<GarageSlotBehaviour> backpackButtons;

    /// <summary>
    /// One-shot action that LateUpdate runs once and then clears.
    /// </summary>
    private Action onNextLateUpdate;

    /// <summary>
    /// When set, these replace the hero progress values in SetupStats, so the screen can show
    /// pre-dungeon numbers during the reward animation. Null means the live progress is used.
    /// </summary>
    private int? overrideHeroXp;
    private int? overrideHeroLevel;
    private bool? overrideHeroCanUpgradeTrait;

    private ScrollRect scrollRect;
#pragma warning disable
    private bool returnToGarageRunning = false;
#pragma warning restore
    /// <summary>
    /// Handles of running coroutines, kept so that a new run can stop the previous one.
    /// </summary>
    private Coroutine slotsFullRoutine;
    private Coroutine energyRefillCorutine;

    /// <summary>
    /// Redraws only while the garage is visible. Stats and lives also need a selected hero, because
    /// SetupStats dereferences it.
    /// </summary>
    void IL10NChangedHandler.LocalizationsChanged () {
        if (gameObject.activeSelf) {
            SetupTexts();
            if (selectedHero != null) {
                SetupStats();
                SetupLives();
            }
        }
    }

	/// <summary>
	/// Hides the garage-open dialog whenever the garage itself is disabled.
	/// </summary>
	private void OnDisable () {
        UnitySingleton<MetaGameUI>.Instance.garageOpenDialog.gameObject.SetActive(false);
	}

    public void Setup(IGameEngine gameEngine) {
        this.gameEngine = gameEngine;
        
    }
    
    /// <summary>
    /// Order matters here. The scroll wheel must be set up before OnScrollWheelSlotSelected,
    /// because that method indexes herosVisibleInMenu. The overrides are cleared first so that an
    /// earlier return sequence cannot leave stale xp or level on screen.
    /// </summary>
    public void Show(HeroGarageStartEvent eventData) {
        garageEngine = eventData.Engine;
        overrideHeroXp = null;
        overrideHeroLevel = null;
        overrideHeroCanUpgradeTrait = null;

        gameObject.Show();
        EnableCanvas();

        SetupScrollWheel();
        SetupTexts();
        SetupSlots();
        SetupLives();

        scrollWheel.RefreshIcons();
        energyRefill.gameObject.SetActive(false);

        overrideHeroXp = null;
        overrideHeroLevel = null;

        // Drops any gold or gem overrides left on the status bar, so it shows real amounts again.
        UnitySingleton<MetaGameUI>.Instance.statusBar.OverrideGoldAmount = null;
        UnitySingleton<MetaGameUI>.Instance.statusBar.OverrideGemsAmount = null;

        // During the first playthrough the detailed sections are hidden and the title gets the
        // taller first-time height.
        bool isFtue = garageEngine.PlayerData.FirstTimePlaying();
        equipSection.gameObject.SetActive(!isFtue);
        abilitiesSection.gameObject.SetActive(!isFtue);
        livesSection.gameObject.SetActive(!isFtue);
        herostatsSection.gameObject.SetActive(!isFtue);
        titleLayoutElement.minHeight = isFtue ? ftueTitleHeight : titleHeight;

        UnitySingleton<MetaGameUI>.Instance.garageOpenDialog.gameObject.SetActive(false);

        // GetLastSelectedHeroIndex falls back to 0, so a hero gets selected here as long as the
        // config lists at least one.
        OnScrollWheelSlotSelected(GetLastSelectedHeroIndex());
		
        // The reward sequence runs only when coming straight out of a dungeon with exit data.
        // Otherwise the wheel just plays its scroll animation.
        if (!eventData.DidReturnFromWorldMap && eventData.DungeonExitObject != null) {
            StartCoroutine(ReturnToGarageSequence(eventData.DungeonExitObject));
        } else {
            scrollWheel.RunScrollAnimation();
        }

        if (eventData.FadeIn) {
            this.GetComponent<Animator>().Play("HeroGarage_FadeIn");
        }


        // Menu reverb and the playlist restart are skipped when coming back from the world map.
        if (!eventData.DidReturnFromWorldMap) {
            DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("ReverbMenu", this.transform.position);
            DarkTonic.MasterAudio.PlaylistController.InstanceByName ("PlaylistController1", true).ChangePlaylist("Menu", true);
            DarkTonic.MasterAudio.PlaylistController.InstanceByName("PlaylistController1", true).RestartPlaylist();
        }
    }

    public void DisableCanvas() {
        GetComponent<Canvas>().enabled = false;
    }

    /// <summary>
    /// Does nothing while the component or its object is inactive.
    /// </summary>
    public void EnableCanvas() {
        if (!isActiveAndEnabled) return;
        GetComponent<Canvas>().enabled = true;
    }

    /// <summary>
    /// Replays the dungeon outcome. It pins gold, xp and level to their pre-dungeon values, shows
    /// the soul circle and chest dialogs in turn, animates the rewards into place, and then shows
    /// the level-up or the revive and first-death dialogs. Each dialog is awaited by polling its
    /// visibility every frame, so the steps do not overlap. The status bar and input stay locked
    /// until the end, when returnToGarageRunning is cleared and HeroUnlockRoutine may continue.
    /// </summary>
    private IEnumerator ReturnToGarageSequence(DungeonExitObject dungeonExitObject) {
        returnToGarageRunning = true;
        DarkTonic.MasterAudio.PlaylistController.InstanceByName("PlaylistController1", true).ChangePlaylist("Menu", true);
        DarkTonic.MasterAudio.PlaylistController.InstanceByName("PlaylistController1", true).FadeToVolume(1f, 3f);
        DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("ReverbMenu", this.transform.position);

        var exit = dungeonExitObject.exitEvent;

        scrollWheel.HideSelected();
        UnitySingleton<StatusBar>.Instance.SetInteractable(false);

        // Set hero level and xp to before dungeon
        UnitySingleton<MetaGameUI>.Instance.statusBar.OverrideGoldAmount = exit.goldBeforeDungeon;
        int xp = exit.xpBeforeDungeon;
        int level = exit.levelBeforeDungeon;

        overrideHeroXp = xp;
        overrideHeroLevel = level;
        // Trait-button visibility is also pinned to the old level until the end of the sequence.
        overrideHeroCanUpgradeTrait = garageEngine.CanUpgradeTraitOnLevel(level);

        // First throws if the config has no entry for this level. At max level there is no level+1
        // entry, so nextLevelData falls back to the current level's data.
        var currentLevelData = gameEngine.Config.Ilevels.Where(p => p.level == level).First();
        var nextLevelData = gameEngine.Config.Ilevels.Where(p => p.level == level + 1).FirstOrDefault() ?? currentLevelData;

        levelValue.text = level.ToString(); // Set level to previous value
        xpValue.text = xp.ToString();
        xpMaxValue.text = string.Format("/ {0}", nextLevelData.xp);
        xpSlider.maxValue = nextLevelData.xp;
        xpSlider.minValue = 0;
        xpSlider.value = xp;

        // Scroll to the top
        scrollRect.verticalNormalizedPosition = 1;

        // The soul circle dialog appears only when this area's circle changed, and not after
        // dungeon 1 of area 1.
        if (exit.soulCircles != null) {
            int area = exit.areaIndex;
            if (area == 1 && exit.dungeonIndex == 1) {
                // do not show circle scores for the first dungeon
            } else {
                var circleData = exit.soulCircles.Where(c => c.area == area).FirstOrDefault();
                if (circleData != null) {
                    var newCircleData = gameEngine.PlayerData.GetCircleData(area);
                    var config = gameEngine.Config.Isoul_circles.Where(c => c.area == area).First();
                    var changeSet = SoulCircleChangeSet.From(circleData, newCircleData, config);
                    if (changeSet.HasChanges) {
                        UnitySingleton<SoulCircleDialog>.Instance.Show(gameEngine.Config, gameEngine.PlayerData, circleData, newCircleData, area);
                        // Polls every frame until the soul circle dialog closes before moving on
                        // to the chest.
                        while (UnitySingleton<SoulCircleDialog>.Instance.IsVisible) {
                            yield return null;
                        }
                    }
                }
            }
        }

        var response = dungeonExitObject.exitResponse;
        // A chest item from the exit response is shown together with its "new" flag, and the
        // sequence waits until that dialog is closed.
        if (!string.IsNullOrEmpty(response.received_chest_item)) {
            UnitySingleton<MetaGameUI>.Instance.chestDialog.Show(response.received_chest_item, response.received_chest_item_is_new);
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("UIFalling");
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("UIImpact", 1, 1, 0.45f);
            while (UnitySingleton<MetaGameUI>.Instance.chestDialog.gameObject.activeSelf)
                yield return null;
        }
        
        // The input blocker stays on for the rest of the sequence and is turned off only after the
        // final dialogs.
        UnitySingleton<MetaGameUI>.Instance.inputBlocker.SetActive(true);
        if (exit.survived) {
            // Only a hero that survived drops back into its slot. After a failed run the hero is
            // revived further down instead.
            scrollWheel.DropSelected();
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("UIFalling", volumePercentage: 0.5F, pitch: 2F);
            yield return new WaitForSeconds(0.5f);
        }

        // Clamped at zero, so a loss of gold or xp shows as 0 rather than as a negative reward.
        int goldDiff = Math.Max(0, exit.gold - exit.goldBeforeDungeon);
        int xpDiff = Math.Max(0, exit.xp - exit.xpBeforeDungeon);
        UnitySingleton<MetaGameUI>.Instance.dungeonRewardsDialog.transform.Find("Box1/XPBag/Amount").GetComponent<Text>().text = xpDiff.ToString();
        UnitySingleton<MetaGameUI>.Instance.dungeonRewardsDialog.transform.Find("Box1/GoldBag/Amount").GetComponent<Text>().text = goldDiff.ToString();

        var nextLevelInfo = UnitySingleton<MetaGameUI>.Instance.dungeonRewardsDialog.transform.Find("Box2");

        // False only at max level, where nextLevelData fell back to the current level. In that
        // case Box2, which holds the unlock list, is hidden.
        bool displayNextLevelInfo = nextLevelData.level > level;
        if (displayNextLevelInfo) {
            nextLevelInfo.gameObject.SetActive(true);
            nextLevelInfo.Find("Text").GetComponent<Text>().text = string.Format(MivaNia.Util.L10N.GetText("herogarage.return_from_dungeon.next_level_unlocks"), nextLevelData.level);
            // Picks the shop items that unlock at the next level; they fill the Item1, Item2, ...
            // children in order.
            var items = gameEngine.Config.Iitems.Where(item => (item.level == nextLevelData.level && item.shop)).ToList();

            // Walks Item1, Item2, ... until Find returns null, so the prefab decides how many icon
            // slots exist. Slots past the item count are hidden, and items past the slot count get
            // no icon.
            for (int i = 0; ; i++) {
                var t = nextLevelInfo.Find("Unlocks/Items/Item" + (i + 1));
                if (t != null) {
                    t.gameObject.SetActive(items.Count > i);
                    if (items.Count > i) {
                        t.GetComponent<ItemIcon>().itemId = items [i].id;
                    }
                } else {
                    break;
                }
            }
        } else {
            nextLevelInfo.gameObject.SetActive(false);
        }

        // HeroProgress already holds the post-dungeon level, so comparing it with the pre-dungeon
        // level tells whether a level-up happened.
        bool didLevelUp = garageEngine.HeroProgress.level > level;

        int targetLevel = garageEngine.HeroProgress.level;
        level = exit.levelBeforeDungeon;

        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("UIImpact", 0.5f, 1.5f);
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("UIFoundStuff", 1f, 1f, 0.3f);

        // Start counters
        UnitySingleton<MetaGameUI>.Instance.dungeonRewardsDialog.Show(
            exit.goldBeforeDungeon, 
            exit.gold, 
            (int v) => {
                // The tick sound plays only when the counted value rises above the current
                // override.
                if (UnitySingleton<MetaGameUI>.Instance.statusBar.OverrideGoldAmount == null || UnitySingleton<MetaGameUI>.Instance.statusBar.OverrideGoldAmount < v ) 
                    DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("UICounter", 1f);
                UnitySingleton<MetaGameUI>.Instance.statusBar.OverrideGoldAmount = v;
                return true;
            }, 
            () => {
                UnitySingleton<MetaGameUI>.Instance.statusBar.OverrideGoldAmount = null;
            },
            exit.xpBeforeDungeon, 
            exit.xp,
            (int v) => {
                // Stops the xp counter at the next level's threshold when a level-up is due.
                // Example: at level 3 with 500 xp needed, counting from 420 toward 560 halts at
                // 500. At max level nextLevelData.level equals level, so counting runs to the end.
                if(nextLevelData.level > level && v >= nextLevelData.xp) {
                    return false;
                }
                if(overrideHeroXp == null || overrideHeroXp < v ) 
                    DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("UICounter", 1f);
                overrideHeroXp = v;
                xpValue.text = v.ToString();
                xpSlider.value = v;
                return true;
            }, 
            () => {
                overrideHeroXp = null;
                overrideHeroLevel = null;
            },
            !didLevelUp
        );
        // Dismissing is blocked while the counters run. Without a level-up it stays blocked for an
        // extra delay afterwards.
        UnitySingleton<MetaGameUI>.Instance.dungeonRewardsDialog.AllowDismiss = false;
        // Wait for level up to popup if player did level up
        while(UnitySingleton<MetaGameUI>.Instance.dungeonRewardsDialog.IsRunning) {
            yield return null;
        }


        // The gold override is cleared here as well as in the counter's finish callback, so the
        // status bar shows the real amount from this point on.
        UnitySingleton<MetaGameUI>.Instance.statusBar.OverrideGoldAmount = null;

        if (!didLevelUp) {
            // Waits half of prevent_dialog_closing_delay before the rewards dialog may be
            // dismissed. When unlock items are listed, the dialog stays until the player closes
            // it; otherwise it closes on its own.
            yield return new WaitForSeconds(0.5f * UnitySingleton<Main>.Instance.GameConfig.Ivariables.prevent_dialog_closing_delay);
            UnitySingleton<MetaGameUI>.Instance.dungeonRewardsDialog.AllowDismiss = true;
            if (displayNextLevelInfo) {
                while (UnitySingleton<MetaGameUI>.Instance.dungeonRewardsDialog.gameObject.activeSelf)
                    yield return null;
            } else {
                UnitySingleton<MetaGameUI>.Instance.dungeonRewardsDialog.gameObject.SetActive(false);
            }
        } else {
            // Shows the level-up for level+1 and chains the new-items dialog for that level. The
            // coroutine then waits until both are closed before dropping the overrides and
            // redrawing the real stats.
            UnitySingleton<MetaGameUI>.Instance.levelUp.Show(gameEngine, level + 1, selectedHero.id, () => {
                UnitySingleton<MetaGameUI>.Instance.newItems.Show(gameEngine.Config.Iitems, level + 1, null);
            });
            while(UnitySingleton<MetaGameUI>.Instance.levelUp.gameObject.activeSelf || UnitySingleton<MetaGameUI>.Instance.newItems.gameObject.activeSelf)
                yield return null;
                
            overrideHeroXp = null;
            overrideHeroLevel = null;
            SetupStats();
        }

        // After a failed run the hero is revived on the wheel. The first-death dialog appears only
        // when this was the player's first failed dungeon.
        if (!exit.survived) {
            yield return new WaitForSeconds(0.2f);
			scrollWheel.ReviveSelected();

            var playerData = gameEngine.PlayerData;
            if (playerData.Istats.failed_dungeons == 1) {
                yield return new WaitForSeconds(0.5f);
                UnitySingleton<MetaGameUI>.Instance.firstTimeDeathDialog.Show(null);
            }
        }

        // Waits on the first-death dialog in both outcomes, though it is only opened after a
        // failed run.
        while(UnitySingleton<MetaGameUI>.Instance.firstTimeDeathDialog.gameObject.activeSelf) 
            yield return null;

        overrideHeroCanUpgradeTrait = null;
        // The overrides are gone at this point, so the trait button now reflects the post-dungeon
        // level.
        if(!upgradeTraitButtonContainer.activeSelf && garageEngine.CanUpgradeTrait()) {
            upgradeTraitButtonContainer.SetActive(true);
        }

        // The garage-open dialog appears after the very first dungeon run, won or lost.
        if(gameEngine.PlayerData.Istats.completed_dungeons + gameEngine.PlayerData.Istats.failed_dungeons == 1) {
            UnitySingleton<MetaGameUI>.Instance.garageOpenDialog.Show();
        }

        UnitySingleton<MetaGameUI>.Instance.inputBlocker.SetActive(false);
        UnitySingleton<StatusBar>.Instance.SetInteractable(true);
        returnToGarageRunning = false;
    }
    
    /// <summary>
    /// Can be called at any time, because the routine itself waits for a running return sequence.
    /// </summary>
    public void StartUnlock(string hero_id) {
        StartCoroutine(HeroUnlockRoutine(hero_id));
    }

    /// <summary>
    /// Waits, checking at the end of each frame, for a return-to-garage sequence to finish, then
    /// rebuilds the wheel and selects the unlocked hero. IndexOf(null) gives -1 when the id is not
    /// found, and the first hero is chosen instead.
    /// </summary>
    private IEnumerator HeroUnlockRoutine(string hero_id) {
        while (returnToGarageRunning) {
            // Wait until return to garage dialogs are processed
            yield return new WaitForEndOfFrame();
        }
        SetupScrollWheel();
        int slot = herosVisibleInMenu.IndexOf(herosVisibleInMenu.Where(h => h.id == hero_id).FirstOrDefault());
        if (slot < 0) {
            slot = 0;
        }
        OnScrollWheelSlotSelected(slot);
        // Stats are recalculated before the redraw so the newly unlocked hero's panels show
        // current values.
        garageEngine.CalculateHeroStats();
        SetupStats();
        SetupSlots();
        SetupLives();

        scrollWheel.RefreshIcons();
    }

    public void Hide() {
        gameObject.Hide();
    }

    public void HandleEvent(HeroGarageEquipEvent eventData) {
        OnItemEquipped(eventData.Item, eventData.SlotType, eventData.SlotIndex);
    }

    public void HandleEvent(HeroGarageUnequipEvent eventData) {
        OnItemUnequipped(eventData.Item, eventData.SlotType, eventData.SlotIndex);
    }

    /// <summary>
    /// Ignored while the garage is hidden. Otherwise it recomputes hero stats and redraws stats,
    /// slots, lives and wheel icons.
    /// </summary>
    public void HandleEvent(GamePlayerDataUpdatedEvent eventData) {
        if (!gameObject.activeSelf)
            return;

        garageEngine.CalculateHeroStats();
        SetupStats();
        SetupSlots();
        SetupLives();

        scrollWheel.RefreshIcons();
    }

    /// <summary>
    /// Stores the new hero before calling SetupStats, which reads selectedHero. The bounce
    /// animation plays only when switching between two different heroes, not on the first
    /// selection.
    /// </summary>
    public void HandleEvent(HeroGarageSelectHeroEvent eventData) {
        var oldHero = selectedHero == null ? null : selectedHero.id;
        selectedHero = eventData.Hero;
        SetupStats();
        SetupSlots();
        scrollWheel.RefreshIcons();

        if (oldHero != null && oldHero != selectedHero.id) {
            herostatsSection.GetComponent<Animator>().Play("HeroGarageStatsBounce");
        }
    }

    /// <summary>
    /// Writes the six combat values from the event straight to their labels, without going through
    /// SetupStats.
    /// </summary>
    public void HandleEvent(HeroGarageStatsChangeEvent eventData) {
        rangedHurtValue.text = eventData.RangedHurt.ToString();
        magicValue.text = eventData.Magic.ToString();
        armorValue.text = eventData.Armor.ToString();
        accuracyValue.text = eventData.Accuracy.ToString();
        evasionValue.text = eventData.Evasion.ToString();
        meleeHurtValue.text = eventData.MeleeHurt.ToString();
    }

    public void OnGetMoreSpacePressed() {
        UnitySingleton<MetaGameUI>.Instance.SwitchToShop(ShopTab.Gems);
    }
    
    /// <summary>
    /// Stops a running highlight routine before starting another, so only one overlay loop is
    /// active at a time.
    /// </summary>
    public void ShowSlotFullInfo(ItemClass itemClass) {
        if(slotsFullRoutine != null) {
            StopCoroutine(slotsFullRoutine);
        }
        slotsFullRoutine = StartCoroutine(SlotFullRoutine(itemClass));
    }

    public void SendCheatRequest(C2S_Cheat cheatRequest) {
        StartCoroutine(Cheat(cheatRequest));
    }

    private void ResetSlotsFullOverlay() {
        slotsFullOverlay.CloseFromTap();
    }

    /// <summary>
    /// Highlights the slots of the full item class and shows the matching overlay: the body for
    /// clothing, both hands for weapons, every spell slot for magic, and every backpack slot
    /// otherwise. It then polls every 0.1 s until the player taps the overlay closed or leaves the
    /// garage. Finally it hides the overlay, removes the highlights and clears its handle.
    /// </summary>
    private IEnumerator SlotFullRoutine(ItemClass itemClass) {
        var slots = new List<GarageSlotBehaviour>();
        if (itemClass == ItemClass.clothing) {
            body.SetHighlighted(true);
            slots.Add(body);
            slotsFullOverlay.Show(SlotsFullOverlay.Mode.Body);
        } else if (itemClass == ItemClass.weapon) {
            leftArm.SetHighlighted(true);
            rightArm.SetHighlighted(true);
            slots.Add(leftArm);
            slots.Add(rightArm);
            slotsFullOverlay.Show(SlotsFullOverlay.Mode.Hands);
        } else if (itemClass == ItemClass.magic) {
            foreach (var slot in magicButtons) {
                slot.SetHighlighted(true);
                slots.Add(slot);
            }
            slotsFullOverlay.Show(SlotsFullOverlay.Mode.Spells);
            
        } else {
            foreach (var backpack in backpackButtons) {
                GarageSlotBehaviour slot = backpack.GetComponent<GarageSlotBehaviour>();
                slot.SetHighlighted(true);
                slots.Add(slot);
            }
            slotsFullOverlay.Show(SlotsFullOverlay.Mode.Backpack);
        }
        bool overlayClosedByUser = false;
        // The callback is replaced on each run, so only the latest routine hears the tap.
        slotsFullOverlay.OnCloseFromTap = () => {
            overlayClosedByUser = true;
        };
        // The first wait comes before the loop, so the overlay is always up for at least 0.1 s.
        yield return new WaitForSeconds(0.1f);
        while (UnitySingleton<MetaGameUI>.Instance.InGarage && !overlayClosedByUser)
            yield return new WaitForSeconds(0.1f);

        slotsFullOverlay.Hide();
        foreach (var slot in slots) {
            slot.SetHighlighted(false);
        }
        slotsFullRoutine = null;
    }

    /// <summary>
    /// Wires every fixed button once: the left arm is weapon slot 0, the right arm weapon slot 1,
    /// the body armor slot 0, and each magic button its array index. The object is hidden at the
    /// end, so the garage starts closed until Show.
    /// </summary>
    void Awake () {
        Instance = this;

        leftArm.GetComponent<Button>().onClick.AddListener(delegate() {
            OnEquipButtonPressed(EquipSlotType.weapon, 0);
        });

        rightArm.GetComponent<Button>().onClick.AddListener(delegate() {
            OnEquipButtonPressed(EquipSlotType.weapon, 1);
        });

        body.GetComponent<Button>().onClick.AddListener(delegate() {
            OnEquipButtonPressed(EquipSlotType.armor, 0);
        });
        
        // The game is paused while the trait selection dialog is open. It is resumed from both the
        // dialog's close callback and its OnHide event.
        upgradeTraitButton.onClick.AddListener(delegate() {
            UnitySingleton<Main>.Instance.Pause();
            upgradeSelection.Show(gameEngine, garageEngine, () => {
                UnitySingleton<Main>.Instance.Continue();
            });
        });
        upgradeSelection.OnHide += () => {
            UnitySingleton<Main>.Instance.Continue();
        };

        int i  = 0;
        foreach (var button in magicButtons) {
            // Copied into a per-iteration local so each listener keeps its own slot index instead
            // of the final counter value.
            int index = i++;
            button.GetComponent<Button>().onClick.AddListener(delegate() {
                OnEquipButtonPressed(EquipSlotType.magic, index);
            });
        }

        gotoGameButton2.onClick.AddListener(GotoGamePressed);
        gotoGameButton.onClick.AddListener(GotoGamePressed);
        getLivesButton.onClick.AddListener(GetLivesPressed);


        scrollRect = GetComponent<ScrollRect>();
        // Any scroll closes the skill info popup.
        scrollRect.onValueChanged.AddListener((_v) => {
            if (skillInfo.gameObject.activeSelf) {
                skillInfo.SetActive(false);
            }
        });

        skillInfoButton.onClick.AddListener(() => {
            skillInfo.SetActive(!skillInfo.activeSelf);
        });

        skillInfo.GetComponent<Button>().onClick.AddListener(() => {
            skillInfo.SetActive(false);
        });

        heroLockedButton1.onClick.AddListener(OpenSoulCircle);
        gameObject.Hide();
    }

    private void OpenSoulCircle() {
        UnitySingleton<SoulCircleUI>.Instance.Show(1);
    }

    /// <summary>
    /// Refreshes lives when the garage is re-enabled, but only once a hero has been selected.
    /// </summary>
    private void OnEnable() {
        if (selectedHero != null) {
            SetupLives();
        }
    }

    /// <summary>
    /// Fills every static label from the localization table. The lives price is read from config,
    /// so Setup must have run first.
    /// </summary>
    private void SetupTexts() {
        title.text = MivaNia.Util.L10N.GetText("herogarage.title");
        playButtonText.text = MivaNia.Util.L10N.GetText("herogarage.play_button");
        getLivesButtonText.text = MivaNia.Util.L10N.GetText("herogarage.get_lives_button");
        getLivesButtonGemPrice.text = gameEngine.Config.Ivariables.purchase_lives_price_gems.ToString();
        getMoreSpace.text = MivaNia.Util.L10N.GetText("herogarage.get_more_space");

        // level progression
        levelLabel.text = MivaNia.Util.L10N.GetText("herogarage.stats.level");
        xpLabel.text = MivaNia.Util.L10N.GetText("herogarage.stats.xp");
        strenghtLabel.text = MivaNia.Util.L10N.GetText("herogarage.stats.strength");
        agilityLabel.text = MivaNia.Util.L10N.GetText("herogarage.stats.agility");
        intelligenceLabel.text = MivaNia.Util.L10N.GetText("herogarage.stats.brains");
        healthLabel.text = MivaNia.Util.L10N.GetText("herogarage.label.health");

        // inventory
        leftHandLabel.text = MivaNia.Util.L10N.GetText("herogarage.label.left_hand");
        rightHandLabel.text = MivaNia.Util.L10N.GetText("herogarage.label.right_hand");
        bodyLabel.text = MivaNia.Util.L10N.GetText("herogarage.label.body");
        backpackLabel.text = MivaNia.Util.L10N.GetText("herogarage.label.backpack");
        spellsLabel.text = MivaNia.Util.L10N.GetText("herogarage.label.spells");

        // stats
        equipLabel.text = MivaNia.Util.L10N.GetText("herogarage.equip.title");
        armorLabel.text = MivaNia.Util.L10N.GetText("ability.armor");
        accuracyLabel.text = MivaNia.Util.L10N.GetText("ability.accuracy");
        evasionLabel.text = MivaNia.Util.L10N.GetText("ability.evasion");
        meleeHurtLabel.text = MivaNia.Util.L10N.GetText("ability.melee_hurt");
        rangedHurtLabel.text = MivaNia.Util.L10N.GetText("ability.ranged_hurt");
        magicLabel.text = MivaNia.Util.L10N.GetText("ability.magic");

        upgradeTraitButton.transform.FindChild("Text").GetComponent<Text>().text = MivaNia.Util.L10N.GetText("herogarage.upgrade_trait");
    }

    /// <summary>
    /// Redraws the hero panel from the garage engine's progress, using the override values where
    /// they are set. Each call first stops the energy countdown and hides the trait and locked
    /// overlays, then shows only the ones the selected hero needs.
    /// </summary>
    private void SetupStats () {
        var progress = garageEngine.HeroProgress;
        var playerData = garageEngine.PlayerData;
        int heroLevel = overrideHeroLevel != null ? overrideHeroLevel.Value : progress.level;
        int heroXp = overrideHeroXp != null ? overrideHeroXp.Value : progress.xp;
        var currentLevelData = gameEngine.Config.Ilevels.Where(p => p.level == heroLevel).First();
        // At max level there is no next entry, so the xp bar's maximum becomes the current level's
        // xp.
        var nextLevelData = gameEngine.Config.Ilevels.Where(p => p.level == heroLevel + 1).FirstOrDefault() ?? currentLevelData;

        // While the return sequence holds an override, it decides the trait button. Otherwise the
        // garage engine does.
        upgradeTraitButtonContainer.SetActive(overrideHeroCanUpgradeTrait != null ? overrideHeroCanUpgradeTrait.Value : garageEngine.CanUpgradeTrait());
        raceName.text = L10N.GetText("herogarage.stats.title", L10N.GetText(selectedHero.id));
        levelValue.text = heroLevel.ToString();
        xpValue.text = heroXp.ToString();

        // The trait area stays hidden until some hero has passed level 1.
        heroStatsArea.SetActive(playerData.HighestHeroLevel() > 1);
        
        xpMaxValue.text = string.Format("/ {0}", nextLevelData.xp);
        xpSlider.maxValue = nextLevelData.xp;
        xpSlider.minValue = 0;
        xpSlider.value = heroXp;

        strenghtValue.text = "" + progress.strength;
        agilityValue.text = "" + progress.agility;
        intelligenceValue.text = "" + progress.brains;
        hpValue.text = "" + currentLevelData.hp;

        strenghtSlider.maxValue = gameEngine.Config.Ivariables.max_trait_value;
        strenghtSlider.minValue = 0;
        strenghtSlider.value = progress.strength;
        
        agilitySlider.maxValue = gameEngine.Config.Ivariables.max_trait_value;
        agilitySlider.minValue = 0;
        agilitySlider.value = progress.agility;
        
        brainsSlider.maxValue = gameEngine.Config.Ivariables.max_trait_value;
        brainsSlider.minValue = 0;
        brainsSlider.value = progress.brains;

        skillDescription.text = MivaNia.Util.L10N.GetText(progress.id + ".skill_description");
        skillsLabel.text = MivaNia.Util.L10N.GetText("herogarage.label.skills");
        skillName.text = MivaNia.Util.L10N.GetText(progress.id + ".skill");
        skillIcon.sprite = UnitySingleton<Icons>.Instance.GetSkillIcon(garageEngine.SelectedHero.skill);
        skills.gameObject.Show();
        // The skill description is shown only during the first playthrough, or for a locked hero
        // when unlockAll is off.
        skillDescription.gameObject.SetActive(playerData.FirstTimePlaying() || (progress.locked && !UnitySingleton<Main>.Instance.unlockAll));

        skillInfoText.text = MivaNia.Util.L10N.GetText(progress.id + ".skill_description");
        skillInfo.SetActive(false);


        ClearEnergyRefill();
        traitUpgradeOverlay.Hide();
        heroLockedOverlay.Hide();
        bottom.SetActive(!playerData.FirstTimePlaying());
        ftueBottom.SetActive(playerData.FirstTimePlaying());


        // hero locking

        if ((!UnitySingleton<Main>.Instance.unlockAll) && progress.locked) {
            // Hero is locked, show locked overlay
            skillInfoButton.interactable = false;

            // Find soul circle unlocking this hero and show it
            var circleConfig = gameEngine.Config.Isoul_circles.Where(c => c.hero_left == progress.id || c.hero_right == progress.id).FirstOrDefault();
            // Listeners are removed before adding, so repeated redraws do not stack click
            // handlers. The soul icon is hidden during the first playthrough.
            if (circleConfig != null && playerData.FirstTimePlaying() == false) {
                soulIconGradient.SetActive(true);
                soulIcon.Setup(gameEngine.PlayerData, circleConfig);
                soulIcon.gameObject.SetActive(true);
                var soulIconButton = soulIcon.gameObject.GetComponent<Button>();
                soulIconButton.onClick.RemoveAllListeners();
                soulIconButton.onClick.AddListener(() => {
                    UnitySingleton<SoulCircleUI>.Instance.Show(circleConfig.area);
                });
            } else {
                soulIcon.gameObject.SetActive(false);
                soulIconGradient.SetActive(false);
            }

            heroLockedOverlay.Show();
            bottom.SetActive(!playerData.FirstTimePlaying());
            ftueBottom.SetActive(playerData.FirstTimePlaying());
        } else {
            // A hero below the initial energy gets the refill countdown, and a pending trait
            // upgrade gets its overlay.
            if (progress.energy < gameEngine.Config.Ivariables.initial_energy)
                SetupEnergyRefill(progress);

            if (progress.Itrait_upgrade != null) {
                traitUpgradeOverlay.Show(gameEngine, progress, gameEngine.Config);
            }
        
            skillInfoButton.interactable = !playerData.FirstTimePlaying();
        }
    }


	private void SetupEnergyRefill(IHeroProgress progress) {
		energyRefillCorutine = StartCoroutine (EnergyRefillCounter (progress));
	}

	/// <summary>
	/// Counts down to full energy once a second, updating the predicted energy on the wheel and the
	/// gem price of an instant refill. Example: last replenished at 1000, initial energy 5, energy
	/// 3 and 600 s per unit give full energy at 1000 + 2 × 600 = 2200. When that time is reached,
	/// it asks the server for a fresh player, syncs the server time offset and hides the panel.
	/// </summary>
	private IEnumerator EnergyRefillCounter(IHeroProgress progress) {
		energyRefill.gameObject.SetActive (true);
		// The countdown panel takes the title's place; ClearEnergyRefill brings the title back.
		title.gameObject.SetActive (false);

		var variables = gameEngine.Config.Ivariables;

		int energyFullAt = progress.last_energy_replenished_at + (variables.initial_energy - progress.energy) * variables.energy_replenishment_seconds_per_unit;
		// Priced as Stage.GetEnergyFillUpPrice prices it: every started gem's worth of time is a gem.
		int secondsPerGem = Math.Max(1, variables.energy_fill_up_cost_seconds_per_gem);
        energyRefillButton.onClick.RemoveAllListeners();
        // The cost is recomputed from the remaining seconds at tap time, the same way the label
        // computes it. The request starts only if the player holds enough gems, and the countdown
        // is stopped right away.
        energyRefillButton.onClick.AddListener(() => {
            long fillTimeLeft = Math.Max(0, energyFullAt - ClientTimeUtils.CurrentSecondsSinceEpoch);
            // Rounds up. With 60 s per gem, 121 s left costs (121 + 59) / 60 = 3 gems, and 0 s
            // left costs 0.
            int refillCost = (int)((fillTimeLeft + secondsPerGem - 1) / secondsPerGem);
            if (gameEngine.PlayerData.gems >= refillCost) {
                StartCoroutine(RequestEnergyRefill(progress.id, refillCost, (int)fillTimeLeft, variables.initial_energy - progress.energy));
                ClearEnergyRefill();
            }
        });

		while (progress.energy < variables.initial_energy) {
			long now = ClientTimeUtils.CurrentSecondsSinceEpoch;
			long energyFullIn = energyFullAt - now;

			if (energyFullIn <= 0) {
				break;
			}

			// Energy gained so far is the elapsed seconds divided by seconds per unit in whole
			// units, capped at the initial energy. With the numbers above at time 1700: 3 + 700 /
			// 600 = 4.
			int energyNow = Mathf.FloorToInt(Mathf.Min(
                progress.energy + (now - progress.last_energy_replenished_at) / variables.energy_replenishment_seconds_per_unit, // Calculate current energy by the seconds
				variables.initial_energy
			));

            long energyRefillCost = (energyFullIn + secondsPerGem - 1) / secondsPerGem;

			scrollWheel.SetPredictedEnergy(progress.id, energyNow);

			energyRefillTimeLeft.text = TimeFormat.FormatDuration(energyFullIn);
			energyRefillButtonText.text = L10N.GetText("garage.energy_refill_button");
			energyRefillButtonCost.text = energyRefillCost.ToString();

			yield return new WaitForSeconds(1);
			energyFullIn -= 1;
		}

        // The predicted energy is set to full before the server reply arrives.
        scrollWheel.SetPredictedEnergy(progress.id, variables.initial_energy);
        var request = UnitySingleton<GameAPI>.Instance.UpdatePlayer(new C2S_UpdatePlayer { player_id = garageEngine.PlayerData.id });
        yield return request.Start();
        var response = request.Response;
        if (response.Ok) {
            ClientTimeUtils.UpdateServerTimeDifference(response.Value.server_time);
            gameEngine.UpdatePlayer(response.Value.player);
        }
        energyRefill.gameObject.SetActive(false);
        energyRefillCorutine = null;
    }

    /// <summary>
    /// On success the engine takes the returned player and the wheel shows the hero's energy from
    /// that reply. The refill is then tracked with its price, fill time and energy amount.
    /// </summary>
    private IEnumerator RequestEnergyRefill(string hero_id, int energyRefillCost, int fillUpTime, int energyAmount) {
		var req = UnitySingleton<GameAPI>.Instance.RefillEnergy(new C2S_RefillEnergy { hero_id = hero_id, refill_cost = energyRefillCost});
		yield return req.Start ();
		var res = req.Response;
		if (res.Ok) {
			var msg = res.Value;
			gameEngine.UpdatePlayer(msg.player);
            var hero = msg.player.hero_progress.Find(h => h.id == hero_id);
            scrollWheel.SetPredictedEnergy(hero.id, hero.energy);
            UnitySingleton<Tracking>.Instance.Track("refill_energy", "gem_price", energyRefillCost.ToString(), "fill_up_time", fillUpTime.ToString(), "energy_amount", energyAmount.ToString());
		}
	}

	/// <summary>
	/// The panel is hidden only when a countdown was running, but the title is restored in every
	/// case.
	/// </summary>
	private void ClearEnergyRefill() {
		title.gameObject.SetActive (true);
		if (energyRefillCorutine != null) {
			StopCoroutine (energyRefillCorutine);
			energyRefillCorutine = null;
			energyRefill.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Runs the queued action once, then clears it so it does not repeat.
	/// </summary>
	private void LateUpdate() {
        if(onNextLateUpdate != null) {
            onNextLateUpdate();
            onNextLateUpdate = null;
        }
	}


    /// <summary>
    /// Ring buffer of the last ten corner taps. Each entry stores 0 for the left half or 1 for the
    /// right half, plus the tap time; cheatTouchQueuePtr is the next write position.
    /// </summary>
    private Tuple<int, float>[] cheatTouchQueue = new Tuple<int, float>[10];
    private int cheatTouchQueuePtr;
    /// <summary>
    /// Tap patterns are read oldest first. Four left taps grant gold, four right taps grant gems,
    /// and the eight-tap pattern resets progress.
    /// </summary>
    private readonly int[] cheatGoldSeq = new[] { 0, 0, 0, 0 };
    private readonly int[] cheatGemsSeq = new[] { 1, 1, 1, 1 };
    private readonly int[] resetPlayerSeq = new[] { 0, 0, 1, 1, 0, 1, 0, 1 };
    
	private void Update() {
        HandleCheats();
    }

    /// <summary>
    /// Records a tap for each mouse press in the top tenth of the screen. If the previous entry is
    /// more than 0.5 s older than this tap, it is cleared, which breaks any pattern across the gap.
    /// So each tap in a pattern must follow the one before within half a second.
    /// </summary>
    private void HandleCheats () {
        if (Input.GetMouseButtonDown(0)) {
            float now = Time.time;
            int qLen = cheatTouchQueue.Length;
            // Upper Corners
            if ((Input.mousePosition.y > 0.9f * Screen.height)) {
                int touch = Input.mousePosition.x < 0.5f * Screen.width ? 0 : 1;
                cheatTouchQueue[cheatTouchQueuePtr] = Tuple.Create(touch, now);
                int prev = (cheatTouchQueuePtr + qLen - 1) % qLen;
                var pt = cheatTouchQueue[prev];
                if (pt != null && now - pt.Item2 > 0.5f) {
                    // Remove old (but keep current)
                    cheatTouchQueue[prev] = null;
                }
                cheatTouchQueuePtr = (cheatTouchQueuePtr + 1) % qLen;
            }

            // Compares the newest seq.Length entries, walking back from the last written slot,
            // against the pattern read from its end. A null entry fails the match.
            Func<int[],bool> matches = (seq) => {
                for (int i = 0; i < seq.Length; i++) {
                    var t = cheatTouchQueue[(cheatTouchQueuePtr - 1 - i + qLen) % qLen];
                    if (t == null || t.Item1 != seq[seq.Length - 1 - i])
                        return false;
                }
                return true;
            };

            bool cheated = false;
            if (matches(cheatGoldSeq)) {
                StartCoroutine(Cheat(new C2S_Cheat { gold = 1000 }));
                cheated = true;
            }
            if (matches(cheatGemsSeq)) {
                StartCoroutine(Cheat(new C2S_Cheat { gems = 100 }));
                cheated = true;
            }
            if (matches(resetPlayerSeq)) {
                StartCoroutine(ResetProgress());
                cheated = true;
            }
            // After any match the whole buffer is cleared, so the same taps cannot trigger again.
            if (cheated) {
                for (int i = 0; i < qLen; i++) {
                    cheatTouchQueue[i] = null;
                }
            }
        }
    }


	/// <summary>
	/// Resets all heroes on the server. On success it deletes every PlayerPrefs key and quits the
	/// application.
	/// </summary>
	private IEnumerator ResetProgress() {
		var request = UnitySingleton<GameAPI>.Instance.ResetProgress(new C2S_ResetProgress { reset_all_heros = true });
		yield return request.Start();
        var response = request.Response;
        if(response.Ok) {
            gameEngine.UpdatePlayer(response.Value.Iplayer);
			PlayerPrefs.DeleteAll();
			Application.Quit();
		}
	}

    /// <summary>
    /// Makes sure soul_counters is a list rather than null before the request is sent.
    /// </summary>
    private IEnumerator Cheat(C2S_Cheat cheatRequest) {
        if(cheatRequest.soul_counters == null) {
            cheatRequest.soul_counters = new List<SoulCounter>();
        }
        var request = UnitySingleton<GameAPI>.Instance.Cheat(cheatRequest);
        yield return request.Start();
        var response = request.Response;
        if (response.Ok) {
            gameEngine.UpdatePlayer(response.Value.Iplayer);
        }
    }
    /// <summary>
    /// Selects the slot in the garage engine first. An empty slot opens the shop tab for its type.
    /// A filled slot closes the slots-full overlay and opens the sell dialog with OnSellItem as its
    /// callback.
    /// </summary>
    private void OnEquipButtonPressed(EquipSlotType type, int index) {
        log.Debug("OnEquipButtonPressed {0}, {1}", type, index);

        garageEngine.SelectEquipSlot(type, index);

        if (!garageEngine.IsSlotInUse(type, index)) {
            switch (type) {
            case EquipSlotType.weapon:
                UnitySingleton<MetaGameUI>.Instance.SwitchToShop(ShopTab.Weapon);
                break;
            case EquipSlotType.armor:
                UnitySingleton<MetaGameUI>.Instance.SwitchToShop(ShopTab.Clothing);
                break;
            case EquipSlotType.backpack:
                UnitySingleton<MetaGameUI>.Instance.SwitchToShop(ShopTab.Item);
                break;
            case EquipSlotType.magic:
                UnitySingleton<MetaGameUI>.Instance.SwitchToShop(ShopTab.Magic);
                break;
            }
        } else {
            ResetSlotsFullOverlay();
            sellItemUI.Show(garageEngine, type, index, OnSellItem);
        }
    }
    
    /// <summary>
    /// Sells by looking up the item in the given slot and unequipping it through the garage engine.
    /// </summary>
    private void OnSellItem(EquipSlotType slotType, int index) {
        var item = garageEngine.GetItemAt(slotType, index);
        garageEngine.UnequipItem(item);
    }

    private void OnItemEquipped(IItemConfig item, EquipSlotType slotType, int index) {
        log.Debug("Place {0} to slot {1}/{2}", item.id, slotType, index);
        SetSprite(slotType, index, item.id);
    }
    
    private void OnItemUnequipped(IItemConfig item, EquipSlotType slotType, int index) {
        log.Debug("Unequip {0} from slot {1}/{2}", item.id, slotType, index);
        SetSprite(slotType, index, null);
    }

    /// <summary>
    /// Armor goes to the body slot; weapon index 0 goes to the left arm and any other index to the
    /// right arm. Backpack and magic indices are bounds-checked, and an out-of-range index is
    /// logged. A null id clears the icon.
    /// </summary>
    private void SetSprite(EquipSlotType slotType, int index, string itemId) {
        if (slotType == EquipSlotType.armor) {
            body.SetIcon(itemId);
        } else if (slotType == EquipSlotType.weapon) {
            if (index == 0) {
                leftArm.SetIcon(itemId);
            } else {
                rightArm.SetIcon(itemId);
            }
        } else if (slotType == EquipSlotType.backpack) {
            if (index >= 0 && index < backpackButtons.Count) {
                backpackButtons[index].SetIcon(itemId);
            } else {
                log.Warning("Unable to equip item to backpack slot " + index);
            }

        } else if (slotType == EquipSlotType.magic) {
            if (index >= 0 && index < magicButtons.Length) {
                magicButtons[index].SetIcon(itemId);
            } else {
                log.Warning("Unable to equip magic item to slot " + index);
            }
        }
    }

    /// <summary>
    /// Redraws all slots from scratch. The backpack is sized to at least initial_backpack, every
    /// icon is cleared, and then each equipped item is placed again.
    /// </summary>
    private void SetupSlots() {

        int backpackSize = Math.Max(gameEngine.Config.Ivariables.initial_backpack, garageEngine.HeroProgress.backpack_size);

        EnsureBackpackButtons(backpackSize);

        // Clear sprites
        for (var i = 0; i < backpackButtons.Count; i++) {
            backpackButtons[i].HideIcon();
        }

        foreach (var magicButton in magicButtons) {
            magicButton.HideIcon();
        }

        body.HideIcon();
        leftArm.HideIcon();
        rightArm.HideIcon();

        // Setup sprites
        var equippedItems = garageEngine.GetEquippedItems();
        foreach (var item in equippedItems) {
            OnItemEquipped(item.Iitem, item.slot_type, item.slot_index);
        }
    }

    /// <summary>
    /// Shows the "full" text at or above max_lives. Otherwise it stops any LifeCounter started by
    /// name and starts it again.
    /// </summary>
    private void SetupLives() {
        var data = garageEngine.PlayerData;
        livesLabel.text = MivaNia.Util.L10N.GetText("herogarage.lives");
		if (data.lives >= gameEngine.Config.Ivariables.max_lives) {
            livesValue.text = MivaNia.Util.L10N.GetText("herogarage.lives.full");
        } else {
            StopCoroutine("LifeCounter");
            StartCoroutine("LifeCounter");
        }

        // Example: with 2 lives and 3 images, images 1 and 2 get the life sprite and image 3 the
        // empty one.
        int livesIndex = 1;
        foreach (var image in livesImages) {
            image.sprite = livesIndex <=  data.lives ? 
                UnitySingleton<MetaGameUI>.Instance.life : UnitySingleton<MetaGameUI>.Instance.nolife;
            livesIndex++;
        }

        // With no lives, the play button is swapped for the buy-lives button. Once lives return,
        // the play button comes back.
        if (data.lives <= 0) {
            gotoGameButton.gameObject.SetActive(false);
            getLivesButton.gameObject.SetActive(true);
        }

        if (getLivesButton.gameObject.activeSelf && data.lives > 0) {
            gotoGameButton.gameObject.SetActive(true);
            getLivesButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Updates the timer text every second until next_life_at, then asks the server for the player
    /// so the life count stays in step with it. After a failed request it waits for the API's retry
    /// delay and starts a fresh counter.
    /// </summary>
    private IEnumerator LifeCounter() {
        // Wait for time
        while (ClientTimeUtils.CurrentSecondsSinceEpoch < garageEngine.PlayerData.next_life_at) {
            livesValue.text = FormatLifeTimer(garageEngine.PlayerData.next_life_at);
            yield return new WaitForSeconds(1);
        }

        // Fetch updated player from server in order to keep life
        // counter synchronized.
        var request = UnitySingleton<GameAPI>.Instance.UpdatePlayer(
            new C2S_UpdatePlayer { player_id = garageEngine.PlayerData.id });
        yield return request.Start();
        var response = request.Response;
        if (response.Ok) {
            gameEngine.UpdatePlayer(response.Value.player);
        } else {
            log.Warning("UpdatePlayer request failed! Waiting for 2s and then retrying");
            yield return UnitySingleton<GameAPI>.Instance.WaitAfterRequestFailed();
            StartCoroutine(LifeCounter());
        }
    }

    /// <summary>
    /// Clamped at zero, so a target time already passed shows no time left rather than a negative
    /// duration.
    /// </summary>
    private string FormatLifeTimer(long targetTime) {
        long now = ClientTimeUtils.CurrentSecondsSinceEpoch;
        long timeLeft = Math.Max(0, targetTime - now);

        return TimeFormat.FormatDuration(timeLeft);
    }

    /// <summary>
    /// Adds buttons from the prefab until there are at least `amount` of them; existing buttons are
    /// kept.
    /// </summary>
    private void EnsureBackpackButtons(int amount) {
        if (backpackButtons == null) {
            backpackButtons = new List<GarageSlotBehaviour>();
        }

        while (backpackButtons.Count < amount) {
            var itemButton = Instantiate(slotPrefab.gameObject);
            RectTransform rect = itemButton.transform as RectTransform;
            Button btn = itemButton.GetComponent<Button>();
            int index = backpackButtons.Count;

            itemButton.name = string.Format("slot-{0}", index);
            rect.SetParent(backpackSlots);
            // SetParent keeps the world transform by default, so the local scale is reset to 1
            // after parenting.
            rect.localScale = Vector3.one;

            // index is a per-button local, so each listener sends its own backpack slot.
            btn.onClick.AddListener(delegate() {
                OnEquipButtonPressed(EquipSlotType.backpack, index);
            });
            
            var slot = itemButton.GetComponent<GarageSlotBehaviour>();
            slot.HideIcon();
            backpackButtons.Add(slot);
        }
    }

    /// <summary>
    /// If no weapon is equipped, the player is asked to confirm, except during the first
    /// playthrough.
    /// </summary>
    private void GotoGamePressed() {
        bool showConfirmation = !garageEngine.GetEquippedItems().Any(
            i => i.slot_type == EquipSlotType.weapon);
        
        if (showConfirmation && !garageEngine.PlayerData.FirstTimePlaying()) {
            UnarmedDialog.Instance.Show(GotoGame);
        } else {
            GotoGame();
        }
    }

    /// <summary>
    /// Does nothing with zero lives. Starting the coroutine by name after stopping it by name keeps
    /// a second tap from adding a parallel request.
    /// </summary>
    private void GotoGame() {
        if (garageEngine.PlayerData.lives > 0) {
            UnitySingleton<Tracking>.Instance.FTUE("garage_open_worldmap");
            StopCoroutine("GotoGameCoroutine");
            StartCoroutine("GotoGameCoroutine");
        }
    }

    /// <summary>
    /// Keeps retrying ExitHeroGarage after each failed request while the loading screen is up. The
    /// request carries the pending equip actions and the selected hero. When the server rejects
    /// them, the player it returns is still applied and the out-of-sync screen is shown.
    /// </summary>
    private IEnumerator GotoGameCoroutine() {
        UnitySingleton<LoadingScreen>.Instance.Show(true);
        while (true) {
            var request = UnitySingleton<GameAPI>.Instance.ExitHeroGarage(
                new C2S_ExitHeroGarage { actions = garageEngine.GetEquipActions(), selected_hero = selectedHero.id });
            yield return request.Start();
            var response = request.Response;
            if (response.Ok) {
                var result = response.Value;
                UnitySingleton<LoadingScreen>.Instance.Hide();
                if (result.success) {
                    garageEngine.Exit();
                    gameEngine.UpdateWorldMapData(result.world_map);
                    gameEngine.UpdatePlayer(result.player);
                } else {
                    log.Error("FUUU! Unable to complete transaction on server! OMG!");
                    gameEngine.UpdatePlayer(result.player);
                    UnitySingleton<Main>.Instance.ShowOutOfSync();
                }
                UnitySingleton<LoadingScreen>.Instance.Hide();
                break;
            } else {
                log.Warning("ExitHeroGarage request failed!");
                yield return UnitySingleton<GameAPI>.Instance.WaitAfterRequestFailed();
            }
        }
    }

    /// <summary>
    /// Buying lives applies the returned player only on success; nothing is shown on failure.
    /// </summary>
    private void GetLivesPressed() {
        StartCoroutine("GetLivesCoroutine");
    }

    private IEnumerator GetLivesCoroutine() {
        var request = UnitySingleton<GameAPI>.Instance.PurchaseLives(new C2S_PurchaseLives { });
        yield return request.Start();
        var response = request.Response;
        if (response.Ok) {
            var result = response.Value;
            gameEngine.UpdatePlayer(result.player);
            UnitySingleton<Tracking>.Instance.Track("purchase_lives");
        }
    }

    /// <summary>
    /// The index must be valid for herosVisibleInMenu, so SetupScrollWheel has to have run first.
    /// </summary>
    private void OnScrollWheelSlotSelected(int index) {
        garageEngine.SelectHero(index, herosVisibleInMenu[index]);
    }

    /// <summary>
    /// Every configured hero is listed in config order, and the wheel starts on the last selected
    /// hero.
    /// </summary>
    private void SetupScrollWheel() {
        herosVisibleInMenu = gameEngine.Config.Iheros.ToList();

        scrollWheel.Setup(herosVisibleInMenu, gameEngine, (index) => {
            OnScrollWheelSlotSelected(index);
        }, GetLastSelectedHeroIndex());
    }

    /// <summary>
    /// Returns the position of the player's last selected hero, or 0 when none is stored or that
    /// hero is not in the list.
    /// </summary>
    private int GetLastSelectedHeroIndex() {
        string lastSelectedHeroId = garageEngine.PlayerData.last_selected_hero;
        if (!string.IsNullOrEmpty(lastSelectedHeroId)) {
            int index = herosVisibleInMenu.IndexOf(
                herosVisibleInMenu.Where(h => h.id == lastSelectedHeroId).FirstOrDefault());
            if (index >= 0) {
                return index;
            }
        }
        return 0;
    }

    /// <summary>
    /// Uses the same fallback as the index lookup, so it returns the first hero when nothing
    /// matches.
    /// </summary>
    private IHeroConfig GetLastSelectedHero() {
        int index = GetLastSelectedHeroIndex();
        return herosVisibleInMenu[index];
    }
}
}
