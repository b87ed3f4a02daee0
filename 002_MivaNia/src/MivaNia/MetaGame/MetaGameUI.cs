/*
 * Coordinates the meta-game screens as a singleton: the hero garage, shop, world map and the
 * dialogs positioned under its top bar. Setup registers this object and its panels with the event
 * dispatcher, which then calls the HandleEvent overloads as the game flow changes. Garage entry
 * shows the garage and shop and then switches to the garage, while world map events show or hide
 * the map. Dungeon events keep an inDungeon flag that, together with inGarage, decides when Escape
 * opens the client settings.
 */
using UnityEngine;
using System;

using MivaNia;
using MivaNia.Util;
using MivaNia.Engine;
using MivaNia.Messages;
using MivaNia.Dungeon;

namespace MivaNia.MetaGame
{
    public class MetaGameUI : UnitySingleton<MetaGameUI>, IGameEventHandler
    {
        public Shop shop;
        public WorldMapUI worldMap;
        public HeroGarageUI garage;
        public StatusBar statusBar;
        public TraitUpgradeSelectionDialog traitUpgradeDialog;
        public LevelUpDialog levelUp;
        public SoulCircleUI soulCircle;
    	public NewItemsDialog newItems;
        public GarageOpenDialog garageOpenDialog;
        public MetaGameDialog firstTimeDeathDialog;
        public HeroGarageDungeonRewardsDialog dungeonRewardsDialog;
        public HeroGarageChestDialog chestDialog;

        /// <summary>
        /// A Vector3 assigned to a Vector2 keeps only x and y; y is the gap left above dialogs
        /// placed by PositionChild.
        /// </summary>
        public Vector2 subMenuPosition = new Vector3(0, 80);

        public Sprite life;
        public Sprite nolife;

        int referenceScreenWidth;
        public float animDuration = 0.3f;
        Action onTransionComplete;
        bool inDungeon;
        /// <summary>
        /// Starts true and is only changed by SwitchToGarage and SwitchToShop.
        /// </summary>
        bool inGarage = true;
        public bool InGarage { get { return inGarage; } }

        public GameObject inputBlocker;

    	IMainFlow mainFlow;
    	IGameEngine gameEngine;
        IGameConfig gameConfig;

        /// <summary>
        /// Must run before any events are dispatched, since the handlers need the engine and the
        /// registrations. The garage is given the engine directly.
        /// </summary>
        public void Setup(IMainFlow mainFlow, IGameEngine gameEngine, IDispatcher eventDispatcher)
    	{
    		this.mainFlow = mainFlow;
    		this.gameEngine = gameEngine;

            inputBlocker.SetActive(false);

            eventDispatcher.Register(this);
            eventDispatcher.Register(garage);
            eventDispatcher.Register(shop);
            eventDispatcher.Register(statusBar);
            eventDispatcher.Register(soulCircle);
            eventDispatcher.Register(worldMap);

            garage.Setup(gameEngine);
        }

        public void HandleEvent(HeroGarageStartEvent eventData)
        {
            // Keeps the config carried by the event.
            gameConfig = eventData.Config;

            // Both panels are shown first, then SwitchToGarage deactivates the shop object,
            // leaving only the garage visible.
            garage.Show(eventData);
            shop.Show(eventData);

            // Records the current width of this rect, rounded to whole units.
            referenceScreenWidth = Mathf.RoundToInt((transform as RectTransform).rect.width);

            SwitchToGarage();

            // World map icons are refreshed only while the map is active and enabled.
            if (worldMap.isActiveAndEnabled)
                worldMap.SetupIcons(gameEngine.WorldMap);

            inDungeon = false;

        }

        public void HandleEvent(HeroGarageExitEvent eventData)
        {
            garage.Hide();
            shop.Hide();
        }

        public void HandleEvent(WorldMapStartEvent eventData)
        {
            // Config and player data come from Main, while the engine and map data come from the
            // event.
            var currentConfig = Main.Instance.GameConfig;
            var playerData = Main.Instance.GameEngine.PlayerData;

            worldMap.Show(playerData, currentConfig, eventData.Engine, eventData.MapData);
        }
        public void HandleEvent(WorldMapExitEvent eventData)
        {
            worldMap.Hide();
        }

        public void HandleEvent(DungeonEnteredEvent eventData)
        {
            inDungeon = true;
        }

        public void HandleEvent(DungeonExitedEvent eventData)
        {
            inDungeon = false;
        }

        /// <summary>
        /// Switches immediately with no animation; the callback, if any, runs synchronously before
        /// returning.
        /// </summary>
        public void SwitchToGarage(Action onTransitionCompleteAction = null)
        {
            shop.gameObject.SetActive(false);
            inGarage = true;
            garage.gameObject.SetActive(true);

            if (onTransitionCompleteAction != null)
            {
                onTransitionCompleteAction();
            }
        }

        public void ShowSlotFullInfo(ItemClass itemClass)
        {
            garage.ShowSlotFullInfo(itemClass);
        }

        public void SwitchToShop(ShopTab tab)
        {
            // The tab is selected before the shop object is activated.
            shop.SelectTab(tab);
            garage.gameObject.SetActive(false);
            inGarage = false;
            shop.gameObject.SetActive(true);
        }

        public void PositionChild(Transform transform)
        {
            PositionChild(transform as RectTransform);
        }

        public void PositionChild(RectTransform trans)
        {
            RectTransform parent = trans.parent as RectTransform;
            // Anchors the child to the parent's top edge, inset by subMenuPosition.y and filling
            // the rest of the height. Example: parent height 1080 with y 80 gives an inset of 80
            // and a height of 1000.
            trans.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, subMenuPosition.y, parent.rect.height - subMenuPosition.y);
        }

        void Update()
        {
    		// Escape opens settings only on the garage screen, outside a dungeon, and while
    		// neither the soul circle, the sell-item panel nor the world map is showing.
    		if (Input.GetKeyDown(KeyCode.Escape) && inGarage && !inDungeon && !soulCircle.Visible
    			&& !garage.sellItemUI.IsVisible && !worldMap.IsVisible)
            {
                ClientSettings.Instance.Show();
            }
        }
    }
}
