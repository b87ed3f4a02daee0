/*
 * Shows a purchase dialog for one shop item and decides whether pressing buy runs the caller's
 * purchase callback. Show stores the engine, the item and the callback, then calls Setup. Setup
 * reads player data to fill the texts, pick item or spell art, count free copies, compute
 * canAffordItem and choose between the buy and locked buttons. OnBuyPressed acts on the
 * canAffordItem value from the latest Setup. Every button path ends in Hide, which re-enables the
 * status bar that Show disabled, and a localization change reruns Setup so the texts follow the
 * new language.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MivaNia.Messages;
using MivaNia.Util;
using MivaNia;
using System.Linq;

namespace MivaNia.MetaGame
{
    /// <summary>
    /// Buy dialog for one shop item: shows stats, price, free copies and locked state, and runs the
    /// purchase callback when the player can afford it (and, for an item, has a free slot for it).
    /// </summary>
    public class ShopPurchaseUI : MonoBehaviour, IDragHandler, IL10NChangedHandler
    {
        public Sprite background_items;
        public Sprite background_spells;
        public Sprite banner_items;
        public Sprite banner_spells;
        public Sprite iconbg_items;
        public Sprite iconbg_spells;
        public Sprite armor_on;
        public Sprite armor_off;
        public Sprite damage_on;
        public Sprite damage_off;
        public Sprite ornament_up_items;
        public Sprite ornament_up_spells;
        public Sprite ornament_down_items;
        public Sprite ornament_down_spells;
        /// <summary>
        /// Only color_on has an initializer (white); the other three colors in this declaration
        /// come from the Inspector or keep their default value.
        /// </summary>
        public Color textColorHasGold, textColorNoGold, color_off, color_on = Color.white;
        public Color shadow_items, shadown_spells;
        public Color stats_on;
        public Transform stats;
        public Text damageTitle, damageValue;
        public Text armorValue, armorTitle, brainsValue, brainsTitle, agilityTitle, agilityValue, strengthTitle, strengthValue;
        public Text titleText, descriptionText;
        public Text buyText;
        public Button buyButton;
        public GameObject buyButtonGold;
        public GameObject buyButtonFree;
        public Text buyButtonFreeText;
        public GameObject buyButtonGems;
        public Text buyButtonGemsText;
        public Button lockedButton;
        public Text lockedButtonText;
        public Image armorBackground;
        public Image damageBackground;
        public Image containerBackground;
        public Image bannerBackground;
        public Image iconBackground;
        public Shadow3D shadow3D;
        public ItemIcon itemIcon;
        public Image ornament_up;
        public Image ornament_down;

        public string buySound = "UIBuy";
        public string cantBuySound = "UITap";

        public bool IsVisible { get; private set; }

        /// <summary>
        /// Set by Show; OnBuyPressed calls it only when the item is affordable and either gem
        /// priced or equippable.
        /// </summary>
        System.Action purchaseDelegate;
        IHeroGarageEngine metaGame;
        IItemConfig item;

        /// <summary>
        /// Cached by Setup so that OnBuyPressed uses the same verdict the player was shown.
        /// </summary>
        bool canAffordItem;

        /// <summary>
        /// Captured in Awake from the gems text's starting color, because Setup overwrites that
        /// color with textColorNoGold when the item is unaffordable and needs the original to
        /// restore it.
        /// </summary>
        Color textColorHasGems;

        #region IDragHandler implementation
        /// <summary>
        /// Handling drags here and marking the event used keeps drags on the dialog from being
        /// passed on to a parent's drag handler.
        /// </summary>
        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            eventData.Use();
        }
        #endregion
        
        #region IL10NChangedHandler implementation
        void IL10NChangedHandler.LocalizationsChanged()
        {
            // Setup dereferences item and metaGame, so there is nothing to refresh before the
            // first Show.
            if (item != null)
            {
                Setup();
            }
        }
        #endregion

        /// <summary>
        /// Armor and shields report zero damage here even if their config has a damage value, which
        /// also grays out the damage row in Setup.
        /// </summary>
        static int DisplayedDamage(IItemConfig cfg)
        {
            if (cfg.IsArmor() || cfg.IsShield())
                return 0;
            else
                return cfg.damage;
        }

        public void Show(IHeroGarageEngine engine, IItemConfig item, System.Action onPurchase)
        {
            // Disabled here and re-enabled in Hide, so the status bar cannot be used while the
            // dialog is open.
            StatusBar.Instance.SetInteractable(false);

            metaGame = engine;
            purchaseDelegate = onPurchase;

            gameObject.Show();

            // Clears any earlier offset so the dialog opens at its anchor position each time.
            var r = (RectTransform)transform;
            r.anchoredPosition = Vector2.zero;
            
            // item and metaGame must be set before Setup, which reads both.
            this.item = item;
            Setup();

            IsVisible = true;
        }

        public void Hide()
        {
            StatusBar.Instance.SetInteractable(true);
            gameObject.Hide();

            IsVisible = false;
        }

        void Awake()
        {
            // Tapping the background or the locked button only closes the dialog; only the buy
            // button can lead to a purchase.
            buyButton.onClick.AddListener(OnBuyPressed);
            lockedButton.onClick.AddListener(OnBackgroundPressed);
            this.GetComponent<Button>().onClick.AddListener(OnBackgroundPressed);
            textColorHasGems = buyButtonGemsText.color;
            // Starts hidden; Hide also makes the status bar interactable, so StatusBar.Instance
            // must exist by the time Awake runs.
            Hide();
        }

        void Update()
        {
            // Escape, which Unity also reports for the Android back key, closes the dialog without
            // buying.
            if (Input.GetKeyDown(KeyCode.Escape))
                Hide();
        }

        /// <summary>
        /// Always false, so in Setup only Main.Instance.unlockAll bypasses the level and chest
        /// locks.
        /// </summary>
        public static bool CanPurchaseLockedItems
        {
            get
            {                
                return false;
            }
        }
        
        void Setup()
        {
            // Only the magic class uses the spell art; every other class uses the item art.
            if (item.itemclass == ItemClass.magic)
            {
                containerBackground.sprite = background_spells;
                iconBackground.sprite = iconbg_spells;
                bannerBackground.sprite = banner_spells;
                shadow3D.color = shadown_spells;
                ornament_up.sprite = ornament_up_spells;
                ornament_down.sprite = ornament_down_spells;
            }
            else
            {
                containerBackground.sprite = background_items;
                iconBackground.sprite = iconbg_items;
                bannerBackground.sprite = banner_items;
                shadow3D.color = shadow_items;
                ornament_up.sprite = ornament_up_items;
                ornament_down.sprite = ornament_down_items;
            }

            titleText.text = L10N.GetText(item.id);
            descriptionText.text = L10N.GetText(string.Format("{0}.desc", item.id));

            itemIcon.itemId = item.id;

            var playerData = metaGame.PlayerData;

            // Free copies come from the first Ishop_items entry whose item_id matches; with no
            // entry the count stays zero.
            int numFreeItems = 0;
            foreach (var shop_item in playerData.Ishop_items)
            {
                if (shop_item.item_id == item.id)
                {
                    numFreeItems = shop_item.count;
                    break;
                }
            }

            // Gem-priced items compare the player's gems with item.gold, which holds the price in
            // either currency. Example: no free copies, gem priced, price 50, gems 40 gives false;
            // with one free copy it is true whatever the balance.
            canAffordItem = numFreeItems > 0 || (item.IsGemPriced() ? playerData.gems >= item.gold : playerData.gold >= item.gold);

            buyText.color = canAffordItem ? textColorHasGold : textColorNoGold;
            buyText.text = item.gold.ToString();

            buyButton.enabled = true;

            // Exactly one price badge is shown: the free one when copies exist, otherwise gems or
            // gold depending on pricing. Example: two free copies of a gem item show only the free
            // badge.
            buyButtonFree.SetActive(numFreeItems > 0);
            buyButtonGems.SetActive(numFreeItems <= 0 && item.IsGemPriced());
            buyButtonGold.SetActive(numFreeItems <= 0 && !item.IsGemPriced());
            buyButtonGemsText.color = canAffordItem ? textColorHasGems : textColorNoGold;
            buyButtonGemsText.text = item.gold.ToString();

            damageTitle.text = L10N.GetText("shop.dialog.damage");
            damageValue.text = DisplayedDamage(item).ToString();
            armorTitle.text = L10N.GetText("shop.dialog.armor");
            armorValue.text = item.armor.ToString();
            strengthValue.text = string.Format("+{0}", item.strength);
            strengthTitle.text = L10N.GetText("shop.dialog.strength");
            brainsValue.text = string.Format("+{0}", item.brains);
            brainsTitle.text = L10N.GetText("shop.dialog.brains");
            agilityTitle.text = L10N.GetText("shop.dialog.agility");
            agilityValue.text = string.Format("+{0}", item.agility);

            var heroProgress = metaGame.HeroProgress;

            // locked?
            bool canPurchaseLockedItems = CanPurchaseLockedItems || Main.Instance.unlockAll;

            // Non-chest items are locked while their level exceeds the highest hero level; for
            // example, a level 5 item with a best hero at level 4 shows the locked text with 5.
            if (
                !canPurchaseLockedItems &&
                !item.chest &&
                item.level > playerData.HighestHeroLevel()
            )
            {
                lockedButtonText.text = L10N.GetText("shop.dialog.locked", item.level);
                buyButton.gameObject.SetActive(false);
                lockedButton.gameObject.SetActive(true);
            }
            else if(!canPurchaseLockedItems &&
                    item.chest &&
                    !playerData.Ishop_items.Any(x => x.item_id == item.id))
            {
                lockedButtonText.text = L10N.GetText("shop.dialog.locked_chest");
                buyButton.gameObject.SetActive(false);
                lockedButton.gameObject.SetActive(true);
            }
            else
            {
                buyButton.gameObject.SetActive(true);
                lockedButton.gameObject.SetActive(false);
            }

            // agi
            if (item.agility > 0)
            {
                // A positive stat lights its title with color_on and its value with stats_on; a
                // zero or negative stat grays out both.
                agilityTitle.color = color_on;
                agilityValue.color = stats_on;
            }
            else
            {
                agilityTitle.color = color_off;
                agilityValue.color = color_off;
            }

            // Strength
            if (item.strength > 0)
            {
                strengthTitle.color = color_on;
                strengthValue.color = stats_on;
            }
            else
            {
                strengthTitle.color = color_off;
                strengthValue.color = color_off;
            }

            // Brains
            if (item.brains > 0)
            {
                brainsTitle.color = color_on;
                brainsValue.color = stats_on;
            }
            else
            {
                brainsTitle.color = color_off;
                brainsValue.color = color_off;
            }

            // armor
            if (item.armor > 0)
            {
                // Armor and damage swap their background sprite and use color_on for the value as
                // well, unlike the three attribute stats.
                armorBackground.sprite = armor_on;
                armorTitle.color = color_on;
                armorValue.color = color_on;
            }
            else
            {
                armorBackground.sprite = armor_off;
                armorTitle.color = color_off;
                armorValue.color = color_off;
            }

            // damage
            if (DisplayedDamage(item) > 0)
            {
                damageBackground.sprite = damage_on;

                damageTitle.color = color_on;
                damageValue.color = color_on;
            }
            else
            {
                damageBackground.sprite = damage_off;

                damageTitle.color = color_off;
                damageValue.color = color_off;
            }
        }

        void OnBackgroundPressed()
        {
            Hide();
        }

        void OnBuyPressed()
        {
            // Unaffordable presses only play a sound; the dialog still closes below on every path.
            // A coin pack is not equipped, so only items need a free slot.
            if (canAffordItem)
            {
                // Gem-priced items skip the free-slot check; other items must pass CanEquipItem
                // before the callback runs.
                if (item.IsGemPriced() || metaGame.CanEquipItem(item))
                {
                    DarkTonic.MasterAudio.MasterAudio.PlaySound(buySound);
                    purchaseDelegate();
                }
                else
                {
                    DarkTonic.MasterAudio.MasterAudio.PlaySound(cantBuySound);
                    // With no free slot, the player is sent to the garage and, once the switch is
                    // done, shown which slot class is full; no purchase happens.
                    MetaGameUI.Instance.SwitchToGarage(() => {
                        MetaGameUI.Instance.ShowSlotFullInfo(item.itemclass);
                    });
                }
            }
            else
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySound(cantBuySound);
            }
            
            // Runs on every path, so a refused purchase also closes the dialog.
            Hide();
        }
    }
}
