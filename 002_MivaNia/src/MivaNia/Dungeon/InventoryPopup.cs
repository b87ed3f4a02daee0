/*
 * Drives a slide-up inventory panel whose slots are shown row by row up to a size, and passes slot
 * drags on to the drag controller. Motion is a small state machine: position is where the panel
 * rests, targetPosition is where it is animating to, and queuedTargetPosition is a move held until
 * an opening finishes. SetPosition feeds this machine, and FixedUpdate advances it, snapping the
 * panel, moving the arrow and toggling visibility. Drops from the items-found dialog are turned
 * into a bag and slot and raised as OnPickUpItem or OnGrabTorch.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TorvaRio.Math;
using MivaNia.Messages;
using DarkTonic.MasterAudio;
using MivaNia.Util;

namespace MivaNia.Dungeon {
	public class InventoryPopup : MonoBehaviour {
		public enum Position { Open, Halfway, Closed, };

		private Position position;
		private Position? targetPosition;
		private Position? queuedTargetPosition;
		private bool isHidden;

		RectTransform rectTransform;
		CanvasGroup canvasGroup;
		EquippedItem[] equippedItems;

		public Dock dock;
		public ItemDragController dragController;
		public ItemDragSource dragSource;
		public int maxRows;
		public int itemsPerRow;
		public Transform[] rows;
		public InventorySlot[] items;
		public Transform getMoreSpace;
		public float peekAmount = 40f;
		public RectTransform arrow;
		protected int size;
		protected float calculatedHeight;

		Func<float,float,float,float> animFunc;
		float animY0;
		float animY1;
		float animT0;
		float animLength;

		/// <summary>
		/// Both events start with an empty handler, so they can be raised with no subscribers.
		/// </summary>
		public event Action<string, ItemBagType, int> OnPickUpItem = (a, b, c) => { };
		public event Action<IntVec2, ItemBagType, int> OnGrabTorch = (a, b, c) => { };

		protected string tentativeItemId;
		protected int tentativeSlotIndex;

		protected virtual void Awake() {
			rectTransform = GetComponent<RectTransform>();
			canvasGroup = GetComponent<CanvasGroup>();

			isHidden = true;
			canvasGroup.alpha = 0;
			canvasGroup.blocksRaycasts = false;

			arrow.gameObject.SetActive(false);

			position = Position.Closed;
			targetPosition = null;
			queuedTargetPosition = null;
		}

		public void SetTentativeItem(int slotIndex, string itemId) {
			tentativeSlotIndex = slotIndex;
			tentativeItemId = itemId;
		}

		public void ResetTentativeItem() {
			tentativeItemId = null;
		}

		/// <summary>
		/// Rows and slots are toggled before CalculateHeight, which reads the rows' active flags.
		/// With 4 per row and size 6, rows 0 and 1 and slots 0 to 5 show, and row 2 hides. items
		/// needs maxRows*itemsPerRow entries.
		/// </summary>
		public void SetSize(int size) {
			this.size = size;

			equippedItems = new EquippedItem[size];

			for (int i = 0; i < maxRows; i++) {
				var row = rows[i];
				row.gameObject.SetActive(size > i*itemsPerRow);

				for (int k = 0; k < itemsPerRow; k++) {
					var item = items[i*itemsPerRow+k];
					item.gameObject.SetActive(size > i*itemsPerRow+k);
				}
			}

			CalculateHeight(size);
		}

		/// <summary>
		/// Stores the item first, because later drags read equippedItems by slot. A null item shows
		/// an empty slot, which may be locked.
		/// </summary>
		public void RefreshSlot(int slot, EquippedItem item, bool displayAmmo, int ammo, bool isLocked, Func<IItemConfig,bool> extraFilter) {
			equippedItems[slot] = item;
			if (item == null) {
				ResetItem(slot, isLocked, extraFilter);
			} else {
				SetItem(slot, item, displayAmmo, ammo, extraFilter);
			}
		}

		public void SetFillPct(int slot, float pct) {
			items[slot].SetFillPct(pct);
		}

		public virtual void RefreshStats(Stage stage, bool animate) {
		}

		public bool IsOpen {
			// True when resting open with nothing pending, or when already animating toward Open.
			get { return position == Position.Open && !targetPosition.HasValue || targetPosition.HasValue && targetPosition.Value == Position.Open; }
		}

		public bool IsPartlyOrFullyOpen {
			// Same rule as IsOpen, except that any state other than Closed counts.
			get { return position != Position.Closed && !targetPosition.HasValue || targetPosition.HasValue && targetPosition.Value != Position.Closed; }
		}

		public void SetOpen(bool v) {
			if (v) {
				SetPosition(Position.Open);
			} else {
				SetPosition(Position.Closed);
			}
		}

		void SetPosition(Position tgtPos) {
			// Already resting at the target, so the panel is just re-snapped to that spot.
			if (position == tgtPos && !targetPosition.HasValue) {
				float tgtY;

				if (position == Position.Open)
					tgtY = 0;
				else
				if (position == Position.Halfway)
					tgtY = -calculatedHeight + peekAmount;
				else
					tgtY = -calculatedHeight;

				rectTransform.anchoredPosition = new Vector2(0, tgtY);
			} else if (tgtPos == Position.Open || !targetPosition.HasValue || targetPosition.Value != Position.Open) {
				SetAnimParams(tgtPos);
				targetPosition = tgtPos;
				queuedTargetPosition = null;
				arrow.gameObject.SetActive(false);
			} else {
				queuedTargetPosition = tgtPos;
			}
		}

		void SetAnimParams(Position tgtPos) {
			if (tgtPos == Position.Open) {
				animFunc = EaseOutBack;
				animY0 = -calculatedHeight;
				animY1 = 0;
				animLength = 0.2f;
				// Back-dates the start so a panel that is already partly up resumes part-way along
				// the curve. With height 200 at y -100, the start moves 100 * 0.37 * 0.2 / 200 =
				// 0.037 s earlier. From fully closed the offset is 0.
				animT0 = Time.time - (Mathf.Clamp(rectTransform.anchoredPosition.y, -calculatedHeight, 0) + calculatedHeight) * 0.37f * animLength / calculatedHeight;
			} else {
				animFunc = EaseOutCube;
				// Closing or going halfway always starts from the current y, clamped to the
				// panel's range, and lasts 0.2 s.
				animY0 = Mathf.Clamp(rectTransform.anchoredPosition.y, -calculatedHeight, 0);
				animY1 = tgtPos == Position.Halfway ? -calculatedHeight + peekAmount : -calculatedHeight;
				animLength = 0.2f;
				animT0 = Time.time;
			}
		}

		void FixedUpdate() {
			if (targetPosition.HasValue) {
				float tgtY;

				if (targetPosition.Value == Position.Open)
					tgtY = 0;
				else
				if (targetPosition.Value == Position.Halfway)
					tgtY = -calculatedHeight + peekAmount;
				else
					tgtY = -calculatedHeight;

				float t = Time.time;
				// When the animation finishes, the rest position is committed and any queued move
				// becomes the new target, with its parameters taken from the just-snapped y.
				if (t >= animT0 + animLength) {
					position = targetPosition.Value;
					rectTransform.anchoredPosition = new Vector2(0, tgtY);

					if (queuedTargetPosition.HasValue) {
						SetAnimParams(queuedTargetPosition.Value);
					} else {
						// At rest, the arrow shows only when the panel is Open with nothing
						// queued.
						if (position == Position.Open) {
							arrow.gameObject.SetActive(true);
							arrow.anchoredPosition = new Vector2(arrow.anchoredPosition.x, 0);;
						}
					}

					targetPosition = queuedTargetPosition;
					queuedTargetPosition = null;
				} else {
					float v = animFunc(animY0, animY1, (t - animT0) / animLength);
					rectTransform.anchoredPosition = new Vector2(0, v);
				}
			}

			if (targetPosition.HasValue) {
				// While the panel moves, the arrow shows only at y 0 or above, which EaseOutBack
				// reaches near the end of an opening, and the arrow follows the overshoot.
				if (rectTransform.anchoredPosition.y >= 0) {
					if (!arrow.gameObject.activeSelf) {
						arrow.gameObject.SetActive(true);
					}
					arrow.anchoredPosition = new Vector2(arrow.anchoredPosition.x, rectTransform.anchoredPosition.y);
				} else {
					if (arrow.gameObject.activeSelf) {
						arrow.gameObject.SetActive(false);
					}
				}
			}

			// The panel is invisible and lets raycasts through only while it rests Closed with
			// nothing in motion.
			if (position != Position.Closed || targetPosition.HasValue) {
				if (isHidden) {
					isHidden = false;
					canvasGroup.alpha = 1;
					canvasGroup.blocksRaycasts = true;
				}
			} else {
				if (!isHidden) {
					isHidden = true;
					canvasGroup.alpha = 0;
					canvasGroup.blocksRaycasts = false;
				}
			}
		}

		/// <summary>
		/// Back easing over t 0..1 with s = 1.70158. It returns v0 at 0 and v1 at 1, and overshoots
		/// past v1 in between.
		/// </summary>
		float EaseOutBack(float v0, float v1, float t) {
			float s = 1.70158f;
			t--;
			float v = (v1-v0) * ( t*t*((s+1f)*t + s) + 1 ) + v0;
			return v;
		}

		/// <summary>
		/// Cubic ease-out. It returns v0 at t 0 and v1 at t 1, starting fast and finishing slowly
		/// with no overshoot.
		/// </summary>
		float EaseOutCube(float v0, float v1, float t) {
			t--;
			float v = (v1-v0) * (t*t*t + 1) + v0;
			return v;
		}

		/// <summary>
		/// Sums the top padding, the preferred height of each active row, spacing before every
		/// active row after index 0, the get-more-space row if shown, and the bottom padding. With
		/// padding 10 and 10, two 80-high rows and spacing 5, the result is 185.
		/// </summary>
		protected virtual void CalculateHeight(int size) {
			float height = 0;

			var vlg = GetComponent<VerticalLayoutGroup>();

			height += vlg.padding.top;

			for (int i = 0; i < rows.Length; i++) {
				if (rows[i].gameObject.activeSelf) {
					if (i > 0) {
						height += vlg.spacing;
					}
					height += rows[i].GetComponent<LayoutElement>().preferredHeight;
				}
			}

			if (getMoreSpace != null && getMoreSpace.gameObject.activeSelf) {
				height += vlg.spacing;
				height += getMoreSpace.GetComponent<LayoutElement>().preferredHeight;
			}

			height += vlg.padding.bottom;

			calculatedHeight = height;
		}

		protected virtual void ResetItem(int index, bool isLocked, Func<IItemConfig,bool> extraFilter) {
			var slot = items[index];
			slot.Set(this, index, null/* it's empty now */, false, 0);
			slot.SetLocked(isLocked);
			slot.SetExtraFilter(extraFilter);
		}

		protected virtual void SetItem(int index, EquippedItem item, bool displayAmmo, int ammo, Func<IItemConfig,bool> extraFilter) {
			var slot = items[index];
			slot.Set(this, index, item, displayAmmo, ammo);
			slot.SetLocked(false);
			slot.SetExtraFilter(extraFilter);
		}

		bool dragWindowExited;

		/// <summary>
		/// Stats refresh without animation at drag start and with animation at drag end.
		/// </summary>
		public void BeginDragFromInventorySlot(PointerEventData eventData, int index) {
			dragWindowExited = false;
			dragController.BeginDrag(dragSource, eventData, new DraggableItemContainer(equippedItems[index], index));
			RefreshStats(UnitySingleton<StageView>.Instance.CurrentStage, false);
		}

		public void DragFromInventorySlot(PointerEventData eventData, int index) {
			// The panel moves only during a drag of an inventory slot while the items-found dialog
			// is closed.
			bool isDraggingSlot = !UnitySingleton<Dialogs>.Instance.itemsFound.IsOpen && eventData.pointerDrag != null && eventData.pointerDrag.GetComponent<InventorySlot>() != null;

			if (isDraggingSlot) {
				// dragWindowExited stops each edge crossing from calling SetPosition again on
				// every drag frame. Moving above the rect's height drops the panel to Halfway, and
				// coming back below it or over the dock reopens it.
				if (!dragWindowExited) {
					Vector2 mousePos;
					RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out mousePos);

					if (mousePos.y > rectTransform.rect.height) {
						dragWindowExited = true;
						SetPosition(Position.Halfway);
					}
				} else {
					Vector2 mousePos;
					RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out mousePos);

					if (mousePos.y <= rectTransform.rect.height || RectTransformUtility.RectangleContainsScreenPoint(dock.GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera)) {
						dragWindowExited = false;
						SetPosition(Position.Open);
					}
				}
			}

			dragController.Drag(dragSource, eventData, new DraggableItemContainer(equippedItems[index], index));
		}

		public void EndDragFromInventorySlot(PointerEventData eventData, int index) {
			// Checks the rest position, so a panel still animating to Halfway is not closed here.
			if (position == Position.Halfway) {
				dock.CloseInventoryPopups();
			}
			dragController.EndDrag(dragSource, eventData, new DraggableItemContainer(equippedItems[index], index));
			RefreshStats(UnitySingleton<StageView>.Instance.CurrentStage, true);
		}

		public void DropToInventorySlot(PointerEventData eventData, int index) {
			// Only drops from an items-found dialog entry are handled, and the slot index is
			// mapped using this popup's own dragSource.
			var itemsFoundDialogItem = eventData.pointerDrag.GetComponent<ItemsFoundDialogItem>();
			if (itemsFoundDialogItem != null) {
				ItemBagType itemBag;
				int itemSlotIndex;
				if (GetItemBagAndSlotIndex(dragSource, index, out itemBag, out itemSlotIndex)) {
					// ItemsFound marks a found item here, TorchFound a torch; other sources are
					// ignored yet the drop sound still plays.
					if (itemsFoundDialogItem.source == ItemDragSource.ItemsFound) {
						OnPickUpItem(itemsFoundDialogItem.id, itemBag, itemSlotIndex);
					} else if (itemsFoundDialogItem.source == ItemDragSource.TorchFound) {
						OnGrabTorch(itemsFoundDialogItem.torchPos, itemBag, itemSlotIndex);
					}
					MasterAudio.PlaySoundAndForget("DropItem", 1f, 1f, 0f, "DropItem");
				}
			}
		}

		public void BeginDragFromItemsFoundDialog(IItemConfig itemCfg) {
			// Only the first size slots, which SetSize made visible, are told about the drag.
			for (int i = 0; i < size; i++) {
				items[i].BeginDragFromItemsFoundDialog(itemCfg);
			}
		}

		public void EndDragFromItemsFoundDialog(IItemConfig itemCfg) {
			for (int i = 0; i < size; i++) {
				items[i].EndDragFromItemsFoundDialog(itemCfg);
			}
		}

		public static bool GetItemBagAndSlotIndex(ItemDragSource source, int slotIndex, out ItemBagType itemBag, out int itemSlotIndex) {
			switch (source) {
				case ItemDragSource.Inventory: {
					itemBag = ItemBagType.Items;
					itemSlotIndex = slotIndex;
					return true;
				}

				case ItemDragSource.Spells: {
					itemBag = ItemBagType.Spells;
					itemSlotIndex = slotIndex;
					return true;
				}

				case ItemDragSource.Weapons: {
					// Weapons source index 0 is the first weapon, 1 the clothing bag slot, and 2
					// and up map back one, e.g. 2 gives Weapons slot 1.
					if (slotIndex == 0) {
						itemBag = ItemBagType.Weapons;
						itemSlotIndex = 0;
						return true;
					}
					if (slotIndex == 1) {
						itemBag = ItemBagType.Clothing;
						itemSlotIndex = 0;
						return true;
					}
					slotIndex--;
					itemBag = ItemBagType.Weapons;
					itemSlotIndex = slotIndex;
					return true;
				}
			}

			// Any other source has no bag, so the caller must check for the false return.
			itemBag = default(ItemBagType);
			itemSlotIndex = 0;
			return false;
		}
	}
}
