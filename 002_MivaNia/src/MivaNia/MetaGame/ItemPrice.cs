/*
 * Displays an item's price label, switching between a gold or gem icon with a numeric price and a
 * localized free-count text, and tinting it by affordability.
 */
using UnityEngine;
using UnityEngine.UI;
using MivaNia.Util;

namespace MivaNia.MetaGame {
	public class ItemPrice : MonoBehaviour {

		public Text text;
		public Color cantAffordColor;
		public Color gemColor;
		public Image goldIcon;
		public Image gemIcon;

		private Color textDefColor;
		/// <summary>
		/// Keeps the default color from being captured twice, so a tinted color never becomes the
		/// default.
		/// </summary>
		private bool inited;

		void Awake() {
			Init();
		}

		public void Init() {
			if (!inited) {
				textDefColor = text.color;
				inited = true;
			}
		}

		public void Show(bool canAfford, int price, int numFree, bool gemPrice = false) {
			gameObject.SetActive(true);
			Init();
			// With any free uses, both icons are hidden.
			goldIcon.gameObject.SetActive(numFree <= 0 && !gemPrice);
			gemIcon.gameObject.SetActive(numFree <= 0 && gemPrice);
			if (numFree > 0) {
				text.text = string.Format(L10N.GetText("shop.price.n_free", numFree));
			} else {
				text.text = price.ToString();
			}
			Color colorToBe = gemPrice ? gemColor : textDefColor;
			// Unaffordable always shows cantAffordColor, even for gem prices.
			text.color = canAfford ? colorToBe : cantAffordColor;
		}

		public void Hide() {
			gameObject.SetActive(false);
		}

	}

}
