/*
 * Shows the player's gold, gems and lives in a bar, refreshed on garage and player-data events
 * once Setup registers it with the dispatcher. The engine arrives with HeroGarageStartEvent, and
 * until then UpdateStats does nothing. Gold and gem amounts can be overridden, and setting an
 * override refreshes the display at once.
 */
using UnityEngine;
using UnityEngine.UI;
using MivaNia.Engine;
using MivaNia.Messages;
using MivaNia.Network;
using MivaNia.Util;
using DarkTonic.MasterAudio;

namespace MivaNia.MetaGame
{
    public class StatusBar :
        UnitySingleton<StatusBar>,
        IGameEventHandler
    {
        IHeroGarageEngine metaGame;

        public Button gemButton;
        public Button goldButton;
        public Button livesButton;

        /// <summary>
        /// When set, this is shown instead of the player's gold; setting it to null goes back to
        /// the real amount.
        /// </summary>
        int? overrideGoldAmount;

        public int? OverrideGoldAmount {
            get {
                return overrideGoldAmount;
            }
            set {
                overrideGoldAmount = value;
                UpdateStats();
            }
        }

        int? overrideGemsAmount;

        public int? OverrideGemsAmount {
            get {
                return overrideGemsAmount;
            }
            set {
                overrideGemsAmount = value;
                UpdateStats();
            }
        }

        public void Setup(IDispatcher eventDispatcher)
        {
            eventDispatcher.Register(this);
        }

        public void SetInteractable(bool state)
        {
            livesButton.interactable = state;
            goldButton.interactable = state;
            gemButton.interactable = state;
        }

        public void HandleEvent(HeroGarageStartEvent eventData)
        {
            gameObject.Show();
            metaGame = eventData.Engine;
            UpdateStats();
        }

        public void HandleEvent(HeroGarageEquipEvent eventData)
        {
            // Events are ignored while the bar is inactive, and UpdateStats deactivates it during
            // first play, so it then stays hidden until the next HeroGarageStartEvent.
            if (!gameObject.activeSelf) {
                return;
            }

            UpdateStats();
        }

        public void HandleEvent(HeroGarageUnequipEvent eventData)
        {
            if (!gameObject.activeSelf) {
                return;
            }

            UpdateStats();
        }

        public void HandleEvent(GamePlayerDataUpdatedEvent eventData)
        {
            if (!gameObject.activeSelf) {
                return;
            }

            UpdateStats();
        }

        public void HandleEvent(HeroGarageExitEvent eventData)
        {
            gameObject.Hide();
        }

        /// <summary>
        /// All three buttons open the shop on its gems tab.
        /// </summary>
        public void OnGoldTapped()
        {
            MetaGameUI.Instance.SwitchToShop(ShopTab.Gems);
        }

        public void OnGemsTapped()
        {
            MetaGameUI.Instance.SwitchToShop(ShopTab.Gems);
        }

        public void OnLivesTapped()
        {
            MetaGameUI.Instance.SwitchToShop(ShopTab.Gems);
        }

        void Awake()
        {
            // Starts hidden; HeroGarageStartEvent shows it.
            StatusBar.Instance.gameObject.Hide();
            goldButton.onClick.AddListener(OnGoldTapped);
            gemButton.onClick.AddListener(OnGemsTapped);
            livesButton.onClick.AddListener(OnLivesTapped);
        }

        void UpdateStats()
        {
            if (metaGame == null) {
                return;
            }

            var playerData = metaGame.PlayerData;

            transform.FindChild("Gold/Amount").GetComponent<Text>().text = overrideGoldAmount.HasValue ? overrideGoldAmount.Value.ToString() : playerData.gold.ToString();
            transform.FindChild("Gems/Amount").GetComponent<Text>().text = overrideGemsAmount.HasValue ? overrideGemsAmount.Value.ToString() : playerData.gems.ToString();
            // Sprites are set in order on the images under Lives: 5 images and 3 lives give three
            // life sprites, then two nolife sprites.
            var livesImages = transform.FindChild("Lives").GetComponentsInChildren<Image>();
            var livesIndex = 1;

            foreach (var lifeImage in livesImages) {
                lifeImage.sprite = livesIndex <= playerData.lives ? MetaGameUI.Instance.life : MetaGameUI.Instance.nolife;
                livesIndex++;
            }

            // show/hide status bar in tutorial
            gameObject.SetActive(!playerData.FirstTimePlaying());
        }
    }
}
