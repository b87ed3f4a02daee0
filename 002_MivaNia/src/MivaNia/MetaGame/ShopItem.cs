/*
 * Displays one shop slot. Use fills it from an item config and status, choosing between a
 * grayscale locked look and a price tag, and Reset empties it. An empty itemId marks a free slot,
 * which IsUsed reports. Clicks on the slot are forwarded to the icon's button, whose listeners
 * receive the slot's current item id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using MivaNia.Util;
using MivaNia.Messages;

namespace MivaNia.MetaGame
{
    public class ShopItem : MonoBehaviour, IPointerClickHandler
    {
        public GameObject newIndicator;
        public ItemPrice price;
        public MivaNia.Util.ItemIcon icon;
        public Animator iconAnimator;
        public Image iconImage;

        private Button button;
        public float grayscaleBrightness = 0.5f;

        Color grayscaleColor
        {
            // An opaque gray at the given brightness; the default 0.5 gives mid gray.
            get { return new Color(grayscaleBrightness, grayscaleBrightness, grayscaleBrightness, 1f); }
        }

        public void Reset()
        {
            this.gameObject.SetActive(false);
            // Clearing the id is what makes IsUsed report the slot as free.
            this.icon.itemId = string.Empty;
            this.icon.isGrayscale = false;
            this.iconImage.color = Color.white;
        }

        public bool IsUsed()
        {
            return !string.IsNullOrEmpty(this.icon.itemId);
        }

        public void Use(IItemConfig item, ShopItemStatus itemStatus, int numFree, bool isNew)
        {
            this.gameObject.SetActive(true);
            this.newIndicator.SetActive(isNew);
            this.iconAnimator.Play(isNew ? "ShopItemFloat" : "ShopItemStill");

            this.icon.itemId = item.id;
            // The look is reset before applying the status, so a reused slot does not keep a
            // previous item's grayscale or price.
            this.icon.isGrayscale = false;
            this.iconImage.color = Color.white;
            this.price.Hide();

            if (itemStatus == ShopItemStatus.Highlevel)
            {
                // Item too high level
                this.icon.isGrayscale = true;
                this.iconImage.color = grayscaleColor;
            }
            else if (itemStatus == ShopItemStatus.ChestLocked)
            {
                // Locked
                this.icon.isGrayscale = true;
                this.iconImage.color = grayscaleColor;
            }
            else if (itemStatus == ShopItemStatus.CantAfford)
            {
                // CantAfford and Available both show the price and differ only in the first
                // argument passed to the price display.
                this.price.Show(false, item.gold, numFree, item.IsGemPriced());
            }
            else if (itemStatus == ShopItemStatus.Available)
            {
                this.price.Show(true, item.gold, numFree, item.IsGemPriced());
            }
        }

        public void MarkAsSeen()
        {
            this.newIndicator.SetActive(false);
            this.iconAnimator.Play("ShopItemStill");
        }

        public void AddClickListener(System.Action<string> action)
        {
            // The button may be fetched here if this runs before Awake.
            this.button = this.button ?? this.icon.GetComponent<Button>();
            this.button.onClick.AddListener(() =>
            {
                // The id is read when the click happens, so a reused slot reports its current
                // item.
                action(this.icon.itemId);
            });
        }

        void Awake()
        {
            this.button = this.icon.GetComponent<Button>();
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // The event is marked used before invoking the icon button's listeners.
            eventData.Use();

            button.onClick.Invoke();
        }
    }
}
