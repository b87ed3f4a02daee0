using System;
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.Dungeon
{
	/// <summary>
	/// In-dungeon menu: go on playing, or leave the dungeon early after confirming in the exit
	/// dialog.
	/// </summary>
	public class DungeonMenu : MonoBehaviour
	{
		public event Action OnClose = () => { };
		public event Action OnExit = () => { };

		public Button continueButton;
		public Button exitButton;
		public ExitDungeonDialog exitDialog;

		void Awake()
		{
			continueButton.onClick.AddListener(Close);
			exitButton.onClick.AddListener(() => exitDialog.gameObject.SetActive(true));
			exitDialog.SetExitAction(() => {
				Close();
				OnExit();
			});
		}

		public void Open(Dungeon dungeon)
		{
			exitDialog.gameObject.SetActive(false);
			gameObject.SetActive(true);
		}

		/// <summary>
		/// Raises OnClose only when the menu was open.
		/// </summary>
		public void Close()
		{
			if (!gameObject.activeSelf)
				return;
			exitDialog.gameObject.SetActive(false);
			gameObject.SetActive(false);
			OnClose();
		}
	}
}
