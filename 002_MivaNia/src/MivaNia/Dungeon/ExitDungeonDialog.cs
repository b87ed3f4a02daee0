/*
 * Fills the dialog's three labels with localized text on start, hides the dialog whenever a tap is
 * detected, and lets a caller attach the action run when the exit button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using MivaNia.Util;

namespace MivaNia.Dungeon
{
	public class ExitDungeonDialog : MonoBehaviour
	{
		public Text warning;
		public Text areYouSure;

		public Text exitText;

		public Button exitButton;

		private TapDetector tap = new TapDetector();

		// Use this for initialization
		void Start()
		{
			warning.text = L10N.GetText("dungeonmenu.dialog.warning");
			areYouSure.text = L10N.GetText("dungeonmenu.dialog.areyousure");
			exitText.text = L10N.GetText("dungeonmenu.dialog.exit");
		}

		// Update is called once per frame
		void Update()
		{
			if (tap.DetectTap())
			{
				gameObject.SetActive(false);
			}
		}

		public void SetExitAction(System.Action action)
		{
			// Each call adds another listener and keeps earlier ones, so calling this twice runs
			// both actions on one click.
			exitButton.onClick.AddListener(() =>
			{
				action.Invoke();
				return;
			});
		}
	}
}
