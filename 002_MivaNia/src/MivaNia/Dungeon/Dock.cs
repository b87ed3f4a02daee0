/*
 * Drives the dungeon HUD dock. It shows HP and energy bars, quick weapon and clothing icons, and
 * the ammo and spell cooldown readouts. It also manages three popups (backpack, spells,
 * equipment), picked by toggles so that only one is open at a time. Init sizes the popups from the
 * hero's containers and then calls Refresh, which reads the Stage's hero and pushes that state
 * into every widget. Nothing here polls the hero, so Refresh must be called again after each
 * change. The skip-turn button only raises OnSkipTurn for outside subscribers, and visibility is
 * held in the CanvasGroup.
 */
using System;
using MivaNia.Messages;
using MivaNia.Util;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;


namespace MivaNia.Dungeon { 
public class Dock : UnitySingleton<Dock>
    {
        /// <summary>
        /// Starts with an empty delegate, so the button listener can invoke it without a null check
        /// even when nobody has subscribed.
        /// </summary>
        public event Action OnSkipTurn = delegate { };

        public Text hpText;
        public Slider hpSlider;

        public Text energyText;
        public Slider energySlider;

        public Button skipTurnButton;

        public ButtonToggle backpackToggle;
        public ButtonToggle spellsToggle;
        public ButtonToggle equipmentToggle;

        public InventoryPopup inventory;
        public InventoryPopup spells;
        public WeaponsPopup weapons;

        public ItemIcon weapon1;
        public ItemIcon weapon2;
        public ItemIcon clothing;
        public GameObject weapon1LockedIndicator;
        public GameObject weapon2LockedIndicator;
        public Text ammoCount;
        public Text cooldown;

        public RectTransform draggedItem;

        public PickUpTutorialArrow pickUpTutorial;
        public ItemInfoPopup itemInfo;
        public InventoryNotificationPopup notification;

        /// <summary>
        /// Both components are fetched in Awake from this GameObject; IsVisible, SetVisible and
        /// Refresh fail if either is missing.
        /// </summary>
        private CanvasGroup canvasGroup;
        private Animator animator;

        /// <summary>
        /// Sets a known starting state before Start: the three popups stay active because their
        /// open or closed state goes through SetOpen, while the drag, tutorial, info and
        /// notification overlays start hidden.
        /// </summary>
        private void Awake()
        {
            draggedItem.gameObject.SetActive(false);
            pickUpTutorial.gameObject.SetActive(false);
            inventory.gameObject.SetActive(true);
            spells.gameObject.SetActive(true);
            weapons.gameObject.SetActive(true);
            itemInfo.gameObject.SetActive(false);
            notification.gameObject.SetActive(false);

            animator = GetComponent<Animator>();
            canvasGroup = GetComponent<CanvasGroup>();
        }
	
        private void Start()
        {
            // Turning a toggle on opens its popup and closes the other two; turning it off closes
            // every popup.
            backpackToggle.onValueChanged.AddListener(delegate(bool v)
            {
                if (v) OpenBackpack();
                else CloseInventoryPopups();
            });
            spellsToggle.onValueChanged.AddListener(delegate (bool v) {
                if (v) OpenSpells();
                else CloseInventoryPopups();
            });
            equipmentToggle.onValueChanged.AddListener(delegate(bool v)
            {
                if (v) OpenEquipment();
                else CloseInventoryPopups();
            });

            skipTurnButton.onClick.AddListener(delegate
            {
                OnSkipTurn();
            });
        }

        /// <summary>
        /// Reads interactable rather than alpha, so it reports whatever SetVisible last chose.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return canvasGroup.interactable;
            }
        }

        /// <summary>
        /// Hides by making the group transparent and non-interactive, leaving the GameObject and
        /// its children active.
        /// </summary>
        public void SetVisible(bool v)
        {
            if (v)
            {
                canvasGroup.alpha = 1;
                canvasGroup.interactable = true;
            }
            else
            {
                canvasGroup.alpha = 0;
                canvasGroup.interactable = false;
            }
        }

        /// <summary>
        /// Popups must be sized before Refresh, because Refresh fills slots 0 to Size-1. The
        /// weapons popup holds weapon plus clothing slots, and Refresh puts weapons at indices 0
        /// and 2 and clothing at 1.
        /// </summary>
        public void Init(Stage stage)
        {
            inventory.SetSize(stage.Hero.Items.Size);
            spells.SetSize(stage.Hero.Spells.Size);
            weapons.SetSize(stage.Hero.Weapons.Size + stage.Hero.Clothing.Size);

            Refresh(stage);
            CloseInventoryPopups();
            draggedItem.gameObject.SetActive(false);
            pickUpTutorial.gameObject.SetActive(false);
            itemInfo.gameObject.SetActive(false);
            notification.gameObject.SetActive(false);
        }
        
        public void Refresh(Stage stage)
        {
            SetHP(stage.Hero.MaxHP, stage.Hero.HP);
            // Energy is clamped to 0 only for display; the low-energy flag below compares the
            // unclamped value.
            SetEnergy(stage.Hero.MaxEnergy, Math.Max(0, stage.Hero.Energy));

            // Both warnings are inclusive: an HP exactly equal to the configured threshold already
            // sets HealthLow.
            animator.SetBool("HealthLow", stage.Hero.HP <= stage.GameConfig.Ivariables.display_low_hp_warning_at);
            animator.SetBool("EnergyLow", stage.Hero.Energy <= stage.GameConfig.Ivariables.display_low_energy_warning_at);

            // An empty slot passes null, which makes SetImageOrHide hide the quick icon.
            SetImageOrHide(weapon1, stage.Hero.Weapons.IsSlotEmpty(0) ? null : stage.Hero.Weapons.Get(0).Id);
            SetImageOrHide(weapon2, stage.Hero.Weapons.IsSlotEmpty(1) ? null : stage.Hero.Weapons.Get(1).Id);
            // Ammo text is updated even while hidden, and it shows only when the hero has at least
            // one ranged weapon.
            ammoCount.gameObject.SetActive(stage.Hero.GetRangedWeaponCount() > 0);
            ammoCount.text = stage.Hero.RangedAmmo.ToString();
            cooldown.gameObject.SetActive(stage.Hero.SpellCooldown > 0);
            cooldown.text = stage.Hero.SpellCooldown.ToString();

            // The fill is the spent share of the cooldown. For example, cooldown 1 of max 4 gives
            // 1 - 0.25 = 0.75. With no cooldown or a max of 0 the fill is 1, which also avoids
            // dividing by zero.
            var cooldownFill = stage.Hero.SpellCooldown > 0 && stage.Hero.SpellCooldownMax > 0 ? 1f - (float)stage.Hero.SpellCooldown / stage.Hero.SpellCooldownMax : 1f;
            spellsToggle.offButton.GetComponent<SetImageFillPercentage>().fillPercentage = cooldownFill;

            // The lock indicators are crossed: a two-handed weapon in one slot lights the locked
            // indicator on the other slot.
            var w1TwoHanded = !stage.Hero.Weapons.IsSlotEmpty(0) && stage.Hero.Weapons.Get(0).Config.IsTwoHandedWeapon();
            var w2TwoHanded = !stage.Hero.Weapons.IsSlotEmpty(1) && stage.Hero.Weapons.Get(1).Config.IsTwoHandedWeapon();
            weapon1LockedIndicator.gameObject.SetActive(w2TwoHanded);
            weapon2LockedIndicator.gameObject.SetActive(w1TwoHanded);

            SetImageOrHide(clothing, stage.Hero.Clothing.IsSlotEmpty(0) ? null : stage.Hero.Clothing.Get(0).Id);
            for (int i = 0; i < stage.Hero.Items.Size; i++)
            {
                inventory.RefreshSlot(i, stage.Hero.Items.Get(i), false, 0, false, null);
            }

            // Every spell slot gets the same cooldown flag, count and fill, since the cooldown
            // belongs to the hero, not to a spell.
            for (int i = 0; i < stage.Hero.Spells.Size; i++)
            {
                spells.RefreshSlot(i,
                    stage.Hero.Spells.Get(i),
                    stage.Hero.SpellCooldown > 0,
                    stage.Hero.SpellCooldown,
                    false,
                    null);
                spells.SetFillPct(i, cooldownFill);
            }

            // From here a null from Get counts as an empty slot.
            var w1 = stage.Hero.Weapons.Get(0);
            var w2 = stage.Hero.Weapons.Get(1);
            var w2IsTwoHanded = w2 != null && w2.Config.IsTwoHandedWeapon();
            var w1IsTwoHanded = w1 != null && w1.Config.IsTwoHandedWeapon();
            Func<IItemConfig, bool> w1SlotFilter = null;
            // When the other slot holds a one-handed ranged weapon, this slot accepts only
            // non-ranged items or items with that same id. For example, a ranged weapon with id A
            // in slot 1 lets slot 0 take melee items or another A, but no other ranged weapon.
            if (!w2IsTwoHanded && w2 != null && w2.Config.IsRangedWeapon())
            {
                w1SlotFilter = cfg => !cfg.IsRangedWeapon() || cfg.id == w2.Config.id;
            }
            Func<IItemConfig, bool> w2SlotFilter = null;
            if (!w1IsTwoHanded && w1 != null && w1.Config.IsRangedWeapon())
            {
                w2SlotFilter = cfg => !cfg.IsRangedWeapon() || cfg.id == w1.Config.id;
            }
            var w1RangedOrTorch = w1 != null && (w1.Config.IsRangedWeapon() || w1.Config.IsBurningTorch());
            var w2RangedOrTorch = w2 != null && (w2.Config.IsRangedWeapon() || w2.Config.IsBurningTorch());
            // Tick count is 0 for ordinary weapons. Ranged weapons show the hero's shared
            // RangedAmmo, and burning torches show the item's own Ticks.
            var w1Ticks = !w1RangedOrTorch ? 0 : w1.Config.IsRangedWeapon() ? stage.Hero.RangedAmmo : w1.Ticks;
            // Weapon 1 goes to popup slot 0 and weapon 2 to slot 2; each is locked when the
            // opposite weapon is two-handed.
            weapons.RefreshSlot(0, w1, w1RangedOrTorch, w1Ticks, w2IsTwoHanded, w1SlotFilter);
            var w2Ticks = !w2RangedOrTorch ? 0 : w2.Config.IsRangedWeapon() ? stage.Hero.RangedAmmo : w2.Ticks;
            weapons.RefreshSlot(2, w2, w2RangedOrTorch, w2Ticks, w1IsTwoHanded, w2SlotFilter);
            weapons.RefreshSlot(1, stage.Hero.Clothing.Get(0), false, 0, false, null);
            weapons.RefreshStats(stage, false);
        }

        /// <summary>
        /// Flashes the equipment popup's slot when that popup is open, otherwise the dock's quick
        /// icon; slot indices follow the layout used in Refresh.
        /// </summary>
        public void FlashWeapon1(string animTrigger)
        {
            if (equipmentToggle.isOn)
            {
                weapons.items[0].FlashIcon(animTrigger);
            }
            else
            {
                weapon1.GetComponent<Animator>().SetTrigger(animTrigger);
            }
        }

        public void FlashWeapon2(string animTrigger)
        {
            if (equipmentToggle.isOn)
            {
                weapons.items[2].FlashIcon(animTrigger);
            }
            else
            {
                weapon2.GetComponent<Animator>().SetTrigger(animTrigger);
            }
        }

        public void FlashClothing(string animTrigger)
        {
            if (equipmentToggle.isOn)
            {
                weapons.items[1].FlashIcon(animTrigger);
            }
            else
            {
                clothing.GetComponent<Animator>().SetTrigger(animTrigger);
            }
        }

        /// <summary>
        /// Scales screen pixels to the parent rect's size without any offset. For example, a
        /// 1920-pixel-wide screen with a 960-wide rect maps x = 1000 to 500.
        /// </summary>
        public Vector2 ScreenToUIPos(Vector2 screenPos)
        {
            var rect = transform.parent.GetComponent<RectTransform>().rect;
            return new Vector2(screenPos.x * rect.width / Screen.width, screenPos.y * rect.height / Screen.height);
        }

        /// <summary>
        /// A null or empty id hides the icon; any other id shows it and hands the id to the icon.
        /// </summary>
        private void SetImageOrHide(ItemIcon itemIcon, string itemId)
        {
            if (!string.IsNullOrEmpty(itemId))
            {
                itemIcon.gameObject.SetActive(true);
                itemIcon.itemId = itemId;
            }
            else
            {
                itemIcon.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Text and slider are both optional. maxValue is set before value because Slider clamps
        /// value to its current range, so an HP above the old max would otherwise be cut.
        /// </summary>
        private void SetHP(int max, int hp)
        {
            if (hpText != null) hpText.text = hp.ToString();

            if (hpSlider != null)
            {
                hpSlider.maxValue = max;
                hpSlider.value = hp;
            }
        }

        private void SetEnergy(int max, int energy)
        {
            if (energyText != null) energyText.text = energy.ToString();

            if (energySlider != null)
            {
                energySlider.maxValue = max;
                energySlider.value = energy;
            }
        }

        /// <summary>
        /// Closes all popups and clears all toggles; Init also uses this to start from a closed
        /// dock.
        /// </summary>
        public void CloseInventoryPopups()
        {
            inventory.SetOpen(false);
            spells.SetOpen(false);
            weapons.SetOpen(false);
            backpackToggle.isOn = false;
            spellsToggle.isOn = false;
            equipmentToggle.isOn = false;
        }

        /// <summary>
        /// Each Open method sets all three toggle and popup pairs, so one popup ends up open and
        /// the other two closed.
        /// </summary>
        public void OpenBackpack()
        {
            backpackToggle.isOn = true;
            inventory.SetOpen(true);
            spellsToggle.isOn = false;
            spells.SetOpen(false);
            equipmentToggle.isOn = false;
            weapons.SetOpen(false);
        }

        public void OpenSpells()
        {
            backpackToggle.isOn = false;
            inventory.SetOpen(false);
            spellsToggle.isOn = true;
            spells.SetOpen(true);
            equipmentToggle.isOn = false;
            weapons.SetOpen(false);
        }

        public void OpenEquipment()
        {
            backpackToggle.isOn = false;
            inventory.SetOpen(false);
            spellsToggle.isOn = false;
            spells.SetOpen(false);
            equipmentToggle.isOn = true;
            weapons.SetOpen(true);
        }
    }
}
