/*
 * Lights up a drop area while an inventory slot or a found-item entry is dragged over it, and
 * plays a hover sound each time the highlight turns on.
 */
using TorvaRio;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MivaNia.Dungeon {
public class UseItemArea : MonoBehaviour,
	IPointerEnterHandler, IPointerExitHandler {

	private Transform highlight;

	void Awake() {
		highlight = transform.FindChild("Highlight");
		if (highlight != null) {
			CanvasGroup cg = highlight.gameObject.AddComponent<CanvasGroup>();
			cg.alpha = 1;
			// The highlight does not block raycasts, so showing it does not take pointer events
			// away from this area.
			cg.blocksRaycasts = false;
			cg.interactable = false;
			highlight.gameObject.SetActive(false);
		}
	}

	void OnEnable() {
		// Turning the highlight off plays no sound.
		SetHighlight(false);
	}

	public void OnPointerEnter(PointerEventData eventData) {
		if (eventData.pointerDrag != null) {
			InventorySlot slot = eventData.pointerDrag.GetComponent<InventorySlot>();
			ItemsFoundDialogItem itemFound = eventData.pointerDrag.GetComponent<ItemsFoundDialogItem>();
			if ((slot != null) || (itemFound != null)) {
				SetHighlight(true);
			}
		}
	}

	public void OnPointerExit(PointerEventData eventData) {
		SetHighlight(false);
	}

	private void SetHighlight(bool h) {
		if (highlight != null) {
			highlight.gameObject.SetActive(h);
		}

		if (h) {
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("UISlotHover");
		}
	}
}
}
