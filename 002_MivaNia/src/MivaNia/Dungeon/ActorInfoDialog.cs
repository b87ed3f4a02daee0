using System;
using UnityEngine;
using UnityEngine.UI;
using MivaNia.Messages;
using MivaNia.Util;

namespace MivaNia.Dungeon
{
	/// <summary>
	/// Pop-up over a tapped monster with its name and health, and a shoot button while the hero
	/// can shoot it. Closing it raises OnClose, which lets StageView restore the in-range markers.
	/// </summary>
	public class ActorInfoDialog : DialogBase
	{
		public event Action<string> OnShoot = (actorId) => { };
		public event Action OnClose = () => { };

		public Text nameText;
		public Text hpText;
		public Button shootButton;

		private string actorId;

		void Awake()
		{
			shootButton.onClick.AddListener(() => OnShoot(actorId));
		}

		public void Open(string actorId, Transform transform, Vector3 deltaPos, Actor actor)
		{
			this.actorId = actorId;
			Attach(transform, deltaPos);

			// Ghosts are named after the player they came from, other actors by their race.
			IPublicPlayerInfo pi = actor is Ghost ? ((Ghost)actor).GhostPlayerInfo() : null;
			nameText.text = pi != null ? L10N.GetText("ghost.name", pi.gc_name ?? pi.name) : L10N.GetText(actor.RaceId);
			hpText.text = actor.HP + "/" + actor.MaxHP;
			Stage stage = UnitySingleton<StageView>.Instance.CurrentStage;
			shootButton.gameObject.SetActive(ShootAction.CanShoot(stage, stage.Hero, actor));

			gameObject.SetActive(true);
		}

		/// <summary>
		/// Raises OnClose only when the dialog was open.
		/// </summary>
		public void Close()
		{
			if (!gameObject.activeSelf)
				return;
			gameObject.SetActive(false);
			OnClose();
		}
	}
}
