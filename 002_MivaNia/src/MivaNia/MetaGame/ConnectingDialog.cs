/*
 * Shows or hides a child object as the connecting overlay, which Awake starts hidden.
 */
using UnityEngine;

namespace MivaNia.MetaGame {

	public class ConnectingDialog : Util.UnitySingleton<ConnectingDialog> {

		public GameObject child;

		public void Show() {
			child.gameObject.SetActive(true);
		}

		public void Hide() {
			child.gameObject.SetActive(false);
		}

		void Awake() {
			Hide();
		}
	}
}
