/*
 * Death screen that picks a random localized tip each time it is enabled and raises OnTap on
 * background taps. Taps within preventDismissDelay seconds of being shown are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using MivaNia.Util;

namespace MivaNia.Dungeon
{
	public class DeathOverlay : MonoBehaviour
	{
		public event Action OnTap = () => {
		};

		public Text tipText;
		public Button bgButton;

		private float displayTime;
		public float preventDismissDelay = 1f;

		void Start ()
		{
			bgButton.onClick.AddListener (() => {
				if ((Time.time - displayTime) > preventDismissDelay) {
					OnTap ();
				}
			});
		}

		private void OnEnable ()
		{
			displayTime = Time.time;

			if (L10N.Instance.LocalizationsAvailable) {
				string tip;
				string strToShow = null;
				// Tip keys are numbered from 1 up to the first missing key. Key i replaces the
				// current choice with probability 1/i, so each of n tips is equally likely. With
				// no tips, the text stays unchanged.
				for (int i = 1; L10N.TryGet ("you_died.tips." + i, out tip); i++) {
					if (UnityEngine.Random.Range (0, i) == 0)
						strToShow = tip;
				}
				if (strToShow != null) {
					tipText.text = strToShow;
				}
			}
		}
	}
}
