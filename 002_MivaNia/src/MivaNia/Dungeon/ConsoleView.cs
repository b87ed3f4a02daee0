/*
 * Scrolling log of maxRows reusable rows, where row 0 is the newest message. Each Add first shifts
 * every visible row down one place through CopyFrom, then writes the new message into row 0 with
 * full alpha and zero age. Update ages each visible row. A row keeps its position-based alpha for
 * lingerTime, then fades to zero over fadeOutTime and is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.Dungeon
{

	public class ConsoleView : MonoBehaviour
	{

		public GameObject itemPrefab;

		/// <summary>
		/// The row count is read only in Awake; changing it later does not resize the arrays.
		/// </summary>
		public int maxRows = 15;
		public int fadeBeginRow = 1;
		public float fadeAmount = 0.9f;
		public float lingerTime = 4f;
		public float fadeOutTime = 0.4f;

		private ConsoleItem[] itemObjs;
		private float[] rowT;
		private CanvasGroup canvasGroup;

		void Awake ()
		{
			itemObjs = new ConsoleItem[maxRows];
			rowT = new float[maxRows];

			// Row 0 reuses the prefab object itself, so that object must already sit under this
			// view.
			itemObjs [0] = itemPrefab.GetComponent<ConsoleItem> ();
			for (int i = 1; i < itemObjs.Length; i++) {
				GameObject obj = Instantiate (itemPrefab);
				obj.transform.SetParent (transform, false);
				// Each clone is moved to the first sibling position, so later rows come earlier in
				// the hierarchy than row 0.
				obj.transform.SetSiblingIndex (0);
				itemObjs [i] = obj.GetComponent<ConsoleItem> ();
			}
			for (int i = 0; i < itemObjs.Length; i++) {
				itemObjs [i].gameObject.SetActive (false);
			}

			canvasGroup = GetComponent<CanvasGroup> ();
		}

		public void Clear ()
		{
			for (int i = 0; i < itemObjs.Length; i++) {
				itemObjs [i].gameObject.SetActive (false);
			}
		}

		/// <summary>
		/// Walking from the second-to-last row upward copies each row before it is overwritten; the
		/// last row's content is dropped.
		/// </summary>
		private void RotateItems ()
		{
			// index 1 gets overwritten by index 0.
			for (int i = itemObjs.Length - 2; i >= 0; i--) {
				if (itemObjs [i].gameObject.activeSelf) {
					itemObjs [i + 1].CopyFrom (itemObjs [i]);
					itemObjs [i + 1].gameObject.SetActive (true);
					// The age moves with the message, so a shifted row keeps fading on its
					// original schedule.
					rowT [i + 1] = rowT [i];
					itemObjs [i + 1].GetComponent<CanvasGroup> ().alpha = CalcAlpha (i + 1);
				}
			}
		}

		public void Add (string txt)
		{
			RotateItems ();
			itemObjs [0].Set (txt);
			itemObjs [0].gameObject.SetActive (true);
			itemObjs [0].GetComponent<CanvasGroup> ().alpha = 1f;
			rowT [0] = 0;
		}

		public void Add (string txt, ConsoleExtraItem extra1)
		{
			RotateItems ();
			itemObjs [0].Set (txt, extra1);
			itemObjs [0].gameObject.SetActive (true);
			itemObjs [0].GetComponent<CanvasGroup> ().alpha = 1f;
			rowT [0] = 0;
		}

		public void Add (string txt, ConsoleExtraItem extra1, ConsoleExtraItem extra2)
		{
			RotateItems ();
			itemObjs [0].Set (txt, extra1, extra2);
			itemObjs [0].gameObject.SetActive (true);
			itemObjs [0].GetComponent<CanvasGroup> ().alpha = 1f;
			rowT [0] = 0;
		}

		public bool IsVisible {
			get {
				// Visibility is read from the interactable flag, which SetVisible changes together
				// with alpha.
				return canvasGroup.interactable;
			}
		}

		public void SetVisible (bool v)
		{
			if (v) {
				canvasGroup.alpha = 1;
				canvasGroup.interactable = true;
			} else {
				canvasGroup.alpha = 0;
				canvasGroup.interactable = false;
			}
		}

		void Update ()
		{
			for (int i = 0; i < itemObjs.Length; i++) {
				if (itemObjs [i].gameObject.activeSelf) {
					rowT [i] += Time.deltaTime;
					// With the defaults, a row fades from 4 s and is hidden once it is older than
					// 4.4 s.
					if (rowT [i] > lingerTime + fadeOutTime) {
						itemObjs [i].gameObject.SetActive (false);
					} else if (rowT [i] > lingerTime) {
						itemObjs [i].GetComponent<CanvasGroup> ().alpha = CalcAlpha (i);
					}
				}
			}
		}

		float CalcAlpha (int i)
		{
			// Rows before fadeBeginRow are fully opaque, and each later row loses (1 −
			// fadeAmount). With the defaults, row 3 gets 1 − 3 × 0.1 = 0.7. Past lingerTime, the
			// elapsed fraction of fadeOutTime is subtracted: at 4.2 s, 0.7 − 0.5 = 0.2.
			float al = (i < fadeBeginRow ? 1f : 1f - (i - fadeBeginRow + 1) * (1f - fadeAmount));
			if (rowT [i] > lingerTime) {
				return Mathf.Max (0, al - (rowT [i] - lingerTime) / fadeOutTime);
			}
			return al;
		}
	}

}
