/*
 * Runs the chest popup that reveals an item. Show fills in the icon and the localized name, and
 * the Animator waits in the closed-chest state until the player taps. The first tap plays the
 * opening animation and its sounds. Once that animation has played through, Update reveals the
 * new-item notice if the item is new, and a further tap hides the dialog.
 */
using MivaNia.Util;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MivaNia.MetaGame
{
	public class HeroGarageChestDialog : MonoBehaviour, IPointerClickHandler, IDragHandler
	{
		private Animator animator;
		public ItemIcon itemIcon;
		public Text itemName;
		public GameObject itemIsNewDialog;
		private string itemId;
		private bool itemIsNew;
		private bool itemIsNewTextDisplayed;

		void IPointerClickHandler.OnPointerClick (PointerEventData e)
		{
			// The layer 0 state decides what a tap does, so taps made while the chest is still
			// opening are ignored.
			var currState = animator.GetCurrentAnimatorStateInfo (0);
			if (currState.IsName ("TreasureChest")) {
				animator.Play ("TreasureChestOpen");

				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("UITap");
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("DoorUnlock");
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("RangedBlock", 0.5f, 1.0f, 0.07f);
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("CollectChest", 1.0f, 1.0f, 0.56f, "Collect1");
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("CollectChest", 1.0f, 1.0f, 0.56f, "Collect2");

			} else if (currState.IsName ("TreasureChestOpen") && currState.normalizedTime > 1.0f) {
				gameObject.Hide ();
			}
		}

		void IDragHandler.OnDrag (PointerEventData eventData)
		{
			eventData.Use ();
		}

		private void Awake ()
		{
			animator = GetComponent<Animator> ();
			gameObject.Hide ();
		}

		public void Show (string itemId, bool itemIsNew)
		{
			this.itemId = itemId;
			this.itemIsNew = itemIsNew;
			gameObject.Show ();
			UnitySingleton<MetaGameUI>.Instance.PositionChild (transform);
			itemIcon.itemId = itemId;
			// The item id is also the localization key for the item's name.
			itemName.text = L10N.GetText (itemId);
			itemIsNewDialog.SetActive (false);
			itemIsNewTextDisplayed = false;
		}

		private void Update ()
		{
			// Runs once per Show, because the flag stops the notice and its sound from repeating.
			if (itemIsNew && !itemIsNewTextDisplayed) {
				var currState = animator.GetCurrentAnimatorStateInfo (0);
				if (currState.IsName ("TreasureChestOpen") && currState.normalizedTime > 1.0f) {
					itemIsNewDialog.SetActive (true);
					itemIsNewTextDisplayed = true;

					DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("UINewStuff");
				}
			}
		}
	}
}
