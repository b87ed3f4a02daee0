/*
 * Runs the shop screen. Show stores the engine and config from the start event, wires the tab and
 * back buttons, and opens the weapon tab. SwitchToTab filters item configs by the tab's item
 * class, or turns the shop coin items into priced configs on the gems tab. It then spreads them
 * over pooled shelves, giving each item a status, an owned count and a new flag. Clicking an item
 * opens the purchase UI and records the item as seen both in the engine and in a comma-separated
 * PlayerPrefs list. A finished purchase either equips the item or, for gem-priced entries, buys
 * coins through the server, and then returns to the garage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorvaRio.Debug;
using MivaNia.Engine;
using MivaNia.Util;
using MivaNia.Network;
using MivaNia.Messages;

namespace MivaNia.MetaGame
{
    public class Shop : MonoBehaviour, IGameEventHandler, IL10NChangedHandler
    {
        private static ILogger _log;

        public ShopPurchaseUI shopPurchaseUI;
        public SpriteContainer actorSprites;
        public GameObject ShelvePrefab;

        public Sprite[] shelveImages = new Sprite[5];
        public Color[] shelveBackgroundColors = new Color[5];
        public Sprite[] borders = new Sprite[5];

        private ShopTabButton[] tabButtons;
        private ShopTab selectedTab;
        private IGameConfig gameConfig;
        private RectTransform backButton;
        private List<IItemConfig> shownItems;
        private IHeroGarageEngine metaGame;
        private HeroIcon heroIcon;
        /// <summary>
        /// Item ids seen on this device, kept beside the server's seen list. Items in either list
        /// are not flagged as new.
        /// </summary>
        private HashSet<string> localSeenItems = new HashSet<string>();

        /// <summary>
        /// Shelves are created on demand and kept across tab switches; unused ones are only
        /// deactivated.
        /// </summary>
        private List<ShopShelve> shelvesInUse;


        void IL10NChangedHandler.LocalizationsChanged()
        {
            if (this.gameObject.activeSelf)
            {
                SetupTexts();
            }
        }

        //===================================================================
        private static ILogger log
        {
            get
            { return _log ?? (_log = Dbg.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)); }
        }

        //===================================================================
        public void Show(HeroGarageStartEvent eventData)
        {
            this.metaGame = eventData.Engine;
            this.gameConfig = eventData.Config;
			this.gameObject.Show();

            //setup UI
            SetupTexts();

            // Get seen items locally
            if (this.localSeenItems.Count == 0)
            {
                LoadLocalSeenItems();
            }

            this.tabButtons = transform.FindChild("Panel/Tabs").GetComponentsInChildren<ShopTabButton>();
            this.backButton = transform.FindChild("BackButton") as RectTransform;
            this.backButton.GetComponent<Button>().onClick.AddListener(this.OnBackButtonPressed);
            
            {
                int i = 0;
                foreach (var tabButton in this.tabButtons)
                {
                    // A fresh local is captured for each button, so each closure keeps its own
                    // index. The index is later cast to ShopTab, so button order must match the
                    // enum values.
                    var index = i++;
                    tabButton.OnClick = () => OnTabButtonPressed(index);
                }
            }

			this.heroIcon = transform.FindChild("Panel/Tabs/Hero").GetComponent<HeroIcon>();

            SwitchToTab(ShopTab.Weapon);
        }

        void LoadLocalSeenItems()
        {
            // An empty stored string splits into one empty element, which the check below drops.
            foreach (var item in PlayerPrefs.GetString(Main.LocalSeenItemsKey, string.Empty).Split(','))
            {
                if (!string.IsNullOrEmpty(item))
                {
                    this.localSeenItems.Add(item);
                }
            }
        }

        public void SelectTab(ShopTab tab)
        {
            SwitchToTab(tab);
        }

        public void Hide()
        {
			this.gameObject.Hide();
 		}

	    //===================================================================
	    void Awake()
	    {
	        // initially hidden
	        this.gameObject.Hide();
	    }

        private void Update()
        {
            if (Input.GetKeyDown (KeyCode.Escape)) 
            {
                // While the purchase dialog is open, Escape does not leave the shop.
                if (this.shopPurchaseUI.IsVisible) return;

                MetaGameUI.Instance.SwitchToGarage(null);
            }
        }

        private void SetupTexts()
        {
            // setup texts
            (transform.FindChild("Panel/Shopkeeper/Title").GetComponent<Text>()).text = L10N.GetText("shop.title");
            (transform.FindChild("Panel/Shopkeeper/banner1/Text").GetComponent<Text>()).text = L10N.GetText("shop.banner1");
            (transform.FindChild("Panel/Shopkeeper/banner2/Text").GetComponent<Text>()).text = L10N.GetText("shop.banner2");
        }

        //===================================================================
        private void OnBackButtonPressed()
        {
            MetaGameUI.Instance.SwitchToGarage(null);
        }

        private void OnSlotButtonPressed(ShopItem shopItem, string itemId)
        {
            log.Debug(@"OnSlotButtonPressed({0})", itemId);

            // The purchase UI receives the config from the current tab's list, and it calls
            // OnItemPurchased with this id when a purchase completes.
            this.shopPurchaseUI.Show(this.metaGame, this.shownItems.Find(i => i.id == itemId), () => OnItemPurchased(itemId));
            this.metaGame.MarkItemAsSeen(itemId);
            shopItem.MarkAsSeen();
            if (!this.localSeenItems.Contains(itemId))
            {
                this.localSeenItems.Add(itemId);
                // The whole set is rewritten as one comma-joined string, and only when the id is
                // new to it.
                PlayerPrefs.SetString(Main.LocalSeenItemsKey, string.Join(",", this.localSeenItems.ToArray()));
            }
        }

        private void OnItemPurchased(string itemId)
        {
            var itemConfig = this.shownItems.Find(i => i.id == itemId);
            log.Debug(@"OnItemPurchased({0})", itemConfig.id);
            // Items whose IsGemPriced() is false are equipped directly. Gem-priced entries, such
            // as the synthetic ones on the gems tab, need a server purchase instead.
            if (itemConfig.IsGemPriced() == false)
            {
                metaGame.EquipItem(itemConfig);
                MetaGameUI.Instance.SwitchToGarage(null);

                UnitySingleton<Tracking>.Instance.Track("purchase_item", "item", itemId);
            }
            else
            {
                StartCoroutine(PurchaseCoinItem(itemConfig));
            }
        }

        IEnumerator PurchaseCoinItem(IItemConfig itemConfig)
        {
            var req = GameAPI.Instance.BuyCoinsWithGems(new C2S_BuyCoinsWithGems
                {
                    item_id = itemConfig.id, 
                });
            yield return req.Start();
            var res = req.Response;
            // On success the player data returned by the server replaces the engine's player. The
            // switch back to the garage and the tracking call below run in either case.
            if (res.Ok) MivaNia.Main.Instance.GameEngine.UpdatePlayer(res.Value.player);
            else log.Warning("Ooops! Failed to purchase coin item " + itemConfig.id);

            MetaGameUI.Instance.SwitchToGarage(null);

            UnitySingleton<Tracking>.Instance.Track("purchase_item", "item", itemConfig.id);
        }

        private void OnTabButtonPressed(int pressedIndex)
        {
            log.Debug(@"OnTabButtonPressed({0})", pressedIndex);
            SwitchToTab((ShopTab)pressedIndex);
        }

        private ItemClass TabItemClass()
        {
            switch (this.selectedTab)
            {
                case ShopTab.Weapon: return ItemClass.weapon;
                case ShopTab.Clothing: return ItemClass.clothing;
                case ShopTab.Item: return ItemClass.item;
                case ShopTab.Magic: return ItemClass.magic;
            // Any tab without its own class, the gem tab included, maps to food.
            default: return ItemClass.food;
            }
        }

        private void SwitchToTab(ShopTab tab)
        {
            // The shelf list is created on the first tab switch and reused afterwards.
            this.shelvesInUse = this.shelvesInUse ?? new List<ShopShelve>();
            var heroConfig = this.metaGame.SelectedHero;
            if (heroConfig != null)
            {
                this.heroIcon.HeroId = heroConfig.id;
            }

            this.selectedTab = tab;

            // The tab's numeric value selects the highlighted button and indexes
            // shelveBackgroundColors, shelveImages and borders, so each array needs an entry for
            // every tab value.
            int pressedIndex = (int)tab;
            {
                for (int i = 0; i < this.tabButtons.Count(); ++i)
                {
                    this.tabButtons[i].SetActive(i == pressedIndex);
                }
            }

            // Update list of all items
            {
                var playerData = this.metaGame.PlayerData;
                var itemClass = TabItemClass();
                if (this.gameConfig != null)
                {
                    if (MivaNia.Main.Instance.unlockAll)
                    {
                        this.shownItems = this.gameConfig.Iitems.Where(i => i.itemclass == itemClass).ToList();
                    }
                    else
                    {
                        // Without unlockAll, only items of this class that are marked chest or
                        // shop are listed.
                        this.shownItems = this.gameConfig.Iitems.Where(i => i.itemclass == itemClass && (i.chest || i.shop)).ToList();
                    }
                }
                else
                {
                    this.shownItems = new List<IItemConfig>();
                }

				if (tab == ShopTab.Gems)
				{
					// The gems tab replaces the filtered list with one config per shop coin item,
					// carrying the gem price in the gold field and marked as a shop item.
					this.shownItems = new List<IItemConfig>();
					foreach (var coinConfig in this.gameConfig.Ishop_coin_items)
					{
						this.shownItems.Add(new ItemConfig()
						{
                            id = coinConfig.id,
                            gold = coinConfig.gem_price,
                            shop = true,
						});
					}
				}

				int itemsPerShelve = 4;
                // At least four shelves are always used. For example, 10 items need ceil(10/4) = 3
                // shelves but get 4, and 17 items give ceil(4.25) = 5.
                int numShelves = Math.Max(Mathf.CeilToInt(this.shownItems.Count / (float)itemsPerShelve), itemsPerShelve);
                while (this.shelvesInUse.Count < numShelves)
                {
                    var go = GameObject.Instantiate(this.ShelvePrefab);
                    // New shelves are wired to OnSlotButtonPressed and named by their position in
                    // the pool.
                    go.GetComponent<ShopShelve>().OnItemClicked = OnSlotButtonPressed;
                    go.transform.SetParent(this.transform.FindChild("Panel/T"));
                    go.transform.localScale = Vector3.one;
                    go.name = "shelve-" + this.shelvesInUse.Count;
                    this.shelvesInUse.Add(go.GetComponent<ShopShelve>());
                }

                for (int i = 0; i < this.shelvesInUse.Count; ++i)
                {
                    var shelf = this.shelvesInUse[i];
                    shelf.gameObject.SetActive(i < numShelves);
                }

                for (int i = 0; i < numShelves; ++i)
                {
                    var go = this.shelvesInUse[i];
                    var shelve = go.GetComponent<ShopShelve>();
                    // Every active shelf gets a ribbon, and only the last one gets the footer.
                    shelve.SetShelveLook(shelveBackgroundColors[pressedIndex], shelveImages[pressedIndex], /* addRibbon: */ true, i == numShelves - 1/* last one, add footer*/);
                    shelve.ResetItems();
                    shelve.gameObject.SetActive(true);
                }

                int currentSlot = 0;
                int highestHeroLevel = playerData.HighestHeroLevel();
                foreach (var item in this.shownItems)
                {
                    var shelf = this.shelvesInUse[currentSlot];

                    // Compute slot status
                    ShopItemStatus itemStatus;
                    var count = 0;
                    var newItem = false;
                    // Status order: a non-chest item above the highest hero level is Highlevel. A
                    // chest item the player has no shop entry for is ChestLocked. unlockAll skips
                    // both checks.
                    if (!MivaNia.Main.Instance.unlockAll && !item.chest && item.level > highestHeroLevel)
                    {
                        itemStatus = ShopItemStatus.Highlevel;
                    }
                    else if (!MivaNia.Main.Instance.unlockAll && item.chest && !playerData.Ishop_items.Any(x => x.item_id == item.id))
                    {
                        itemStatus = ShopItemStatus.ChestLocked;
                    }
                    else
                    {
                        var playerItem = playerData.Ishop_items.FirstOrDefault(it => it.item_id == item.id);
                        // count is how many of this item the player owns, or 0 when there is no
                        // entry.
                        count = playerItem != null ? playerItem.count : 0;
                        if (item.IsGemPriced())
                        {
                            // Affordability only matters when nothing is owned. For example, with
                            // a price of 300 and 200 gems, count 0 gives CantAfford, while count 1
                            // gives Available.
                            if (count < 1 && item.gold > this.metaGame.PlayerData.gems)
                            {
                                itemStatus = ShopItemStatus.CantAfford;
                            }
                            else
                            {
                                itemStatus = ShopItemStatus.Available;
                            }
                        }
                        else
                        {
                            if (count < 1 && item.gold > this.metaGame.PlayerData.gold)
                            {
                                itemStatus = ShopItemStatus.CantAfford;
                            }
                            else
                            {
                                itemStatus = ShopItemStatus.Available;
                            }
                        }

                        // An item is new only if neither the server's seen list nor the local set
                        // has its id. Locked and high-level items are never marked new.
                        if (!playerData.Iseen_items.Any(id => id == item.id) && !localSeenItems.Contains(item.id))
                        {
                            newItem = true;
                        }
                    }

                    // AddItem returns false when the shelf is full. The item then goes to the next
                    // shelf, and if there is no next shelf the loop logs an error and stops
                    // placing items.
                    if (!shelf.AddItem(item, itemStatus, count, newItem))
                    {
                        // Try next shelf
						if (currentSlot + 1 >= shelvesInUse.Count)
						{
							log.Error("Out of shelve space in shop...");
							break;
						}
                        ++currentSlot;
                        this.shelvesInUse[currentSlot].AddItem(item, itemStatus, count, newItem);
                        // We should have enough shelves...
                    }
                }//foreach

                var icon = transform.FindChild("Panel/T/border").GetComponent<Image>();
                icon.sprite = borders[pressedIndex];
            }
        }

        /// <summary>
        /// Insertion sort by ascending level. Because the shift uses a strict greater-than, items
        /// of equal level keep their order; for example, levels 3,1,3,2 become 1,2,3,3 with the two
        /// 3s unchanged in order.
        /// </summary>
        private void SortItems(List<IItemConfig> list)
        {
            for (int i = 1; i < list.Count; ++i)
            {
                var selected = list[i];
                int j = i - 1;
                while (j >= 0 && list[j].level > selected.level)
                {
                    list[j + 1] = list[j];
                    --j;
                }
                list[j + 1] = selected;
            }
        }
    }


}
