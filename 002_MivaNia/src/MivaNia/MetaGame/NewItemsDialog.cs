/*
 * Shows a dialog listing the shop items for one level, cloning a template row per item and sizing
 * the scroll content and dialog to fit. Show fills and opens it. A dismiss button press, once a
 * configured delay has passed, hides it, destroys the cloned rows, then runs the caller's
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using MivaNia.Messages;
using MivaNia.Util;

namespace MivaNia.MetaGame {
	public class NewItemsDialog : MonoBehaviour {
		public Text header;
		public GameObject itemRow;

		public Button[] dismissButtons;

		public ScrollRect scrollRect;
		public RectTransform dialogArea;
		public RectTransform scrollContent;

		Action onDismissDelegate;
		List<GameObject> itemRows = new List<GameObject>(5);
		float displayTime;

		public int minHeight = 400;
		public int maxHeight = 1100;

		public void Show(IEnumerable<IItemConfig> items, int level, Action onDismiss) {
			displayTime = Time.time;
			gameObject.SetActive(true);

			var rectTransform = transform as RectTransform;
			rectTransform.anchoredPosition = new Vector2(0, 0);
			MetaGameUI.Instance.PositionChild(transform);

			foreach (var button in dismissButtons) {
				// Clearing listeners first stops repeated Show calls from stacking duplicate
				// handlers.
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(OnDismissButtonPressed);
			}

			onDismissDelegate = onDismiss;

			header.text = L10N.GetText("newitems.title");

			int totalHeight = 0;

			// The template is active while cloning so the clones start active, and is hidden again
			// afterwards.
			itemRow.SetActive(true);

			foreach (var item in items.Where((item) => item.level == level && item.shop)) {

				var row = Instantiate(itemRow);
				var rowTransform = row.transform;
				itemRows.Add(row);

				rowTransform.SetParent(itemRow.transform.parent);
				rowTransform.localScale = Vector3.one;

				rowTransform.Find("Text").GetComponent<Text>().text = L10N.GetText(item.id);
				rowTransform.Find("Image").GetComponent<ItemIcon>().itemId = item.id;

				totalHeight += (int)rowTransform.GetComponent<LayoutElement>().preferredHeight;
			}

			scrollContent.sizeDelta = new Vector2(scrollContent.sizeDelta.x, totalHeight);
			// For example, rows totalling 300 give 400 + 300 = 700, while rows totalling 900 are
			// capped at maxHeight 1100.
			dialogArea.sizeDelta = new Vector2(dialogArea.sizeDelta.x, Mathf.Min(minHeight + totalHeight, maxHeight));

			itemRow.SetActive(false);
			// The layout is rebuilt first so the scroll position is applied to the resized
			// content.
			Canvas.ForceUpdateCanvases();
			scrollRect.normalizedPosition = Vector2.zero;
		}

		void OnDismissButtonPressed() {
			// Presses arriving before the delay since Show are ignored.
			if (Time.time < displayTime + Main.Instance.GameConfig.Ivariables.prevent_dialog_closing_delay) {
				return;
			}

			OnClose();

			if (null != onDismissDelegate) {
				onDismissDelegate();
			}
		}

		void OnClose() {
			gameObject.SetActive(false);

			foreach (var row in itemRows) {
				GameObject.Destroy(row);
			}

			itemRows.Clear();
		}

		void Awake() {
			gameObject.SetActive(false);
		}
	}
}
