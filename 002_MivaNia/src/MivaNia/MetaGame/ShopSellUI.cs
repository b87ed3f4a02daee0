/*
 * Shows a dialog for the item in one equipment slot and offers either to sell it or to return it,
 * depending on what the engine allows. Show stores the slot, index, engine and callback, builds
 * the texts from them, positions the dialog and disables the status bar until Hide. Pressing sell
 * hands the stored slot and index back to the caller's callback, which decides what the action
 * does.
 */
using UnityEngine;
using UnityEngine.UI;
using MivaNia.Util;

namespace MivaNia.MetaGame
{
    public class ShopSellUI : MonoBehaviour
    {
        public Text itemName;
        public ItemIcon itemIcon;
        public Text description;

        public Button sellButton;
        public Button backgroundButton;

        public bool IsVisible { get; private set; }

        System.Action<MivaNia.Messages.EquipSlotType, int> sellItemDelegate;
        IHeroGarageEngine metaGame;

        MivaNia.Messages.EquipSlotType slot;
        int slotIndex;

        public void Show(IHeroGarageEngine engine, MivaNia.Messages.EquipSlotType slot, int slotIndex, System.Action<MivaNia.Messages.EquipSlotType, int> onSellItem)
        {
            // Stored before SetupTexts, which looks up the item by this slot and index.
            this.slot = slot;
            this.slotIndex = slotIndex;

            metaGame = engine;
            sellItemDelegate = onSellItem;

            gameObject.Show();

            SetupTexts();

            MetaGameUI.Instance.PositionChild(transform);

            StatusBar.Instance.SetInteractable(false);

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
            backgroundButton.onClick.AddListener(OnBackgroundPressed);
            sellButton.onClick.AddListener(OnSellPressed);
            Hide();
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Hide();
            }
        }

        void SetupTexts()
        {
            var item = metaGame.GetItemAt(slot, slotIndex);
            itemName.text = L10N.GetText(item.id);
            description.text = L10N.GetText(string.Format("{0}.desc", item.id));

            var sellText = sellButton.GetComponentInChildren<Text>();

            itemIcon.itemId = item.id;

            // When the engine allows selling, the description names the item and its resale value
            // and the button shows the sell label; otherwise the description covers unequipping
            // and the button shows the return label.
            if (metaGame.CanSellItem(slot, slotIndex))
            {
                description.text = L10N.GetText("shop.dialog.desc_sell", L10N.GetText(item.id), metaGame.GetItemResaleValue(item));
                sellText.text = L10N.GetText("shop.dialog.sell");
            }
            else
            {
                description.text = L10N.GetText("shop.dialog.desc_unequip", L10N.GetText(item.id));
                sellText.text = L10N.GetText("shop.dialog.return");
            }
        }

        void OnBackgroundPressed()
        {
            Hide();
        }

        void OnSellPressed()
        {
            // The same callback serves both sell and return, and it receives the slot and index
            // captured by the last Show.
            sellItemDelegate(slot, slotIndex);
            Hide();
        }
    }
}
