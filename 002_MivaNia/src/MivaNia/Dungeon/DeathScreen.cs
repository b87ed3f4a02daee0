using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using MivaNia.Messages;
using MivaNia.Network;
using MivaNia.Util;

namespace MivaNia.Dungeon
{
	/// <summary>
	/// Shown after the dead hero's overlay is tapped: the reason of death, and a choice between
	/// reviving for gems and giving up the run. A revive is told to the server first, then the
	/// screen hides after the revive animation and the dungeon revives the hero, so that the stage
	/// view, active again, animates what follows. Giving up ends the run.
	/// </summary>
	public class DeathScreen : MonoBehaviour
	{
		public event Action OnHidden = () => { };
		public event Action OnRevive = () => { };

		public DeathScreenAnimator animator;
		public Text deathReasonText;
		public Text reviveCostText;
		public Text gemsText;
		public Button reviveButton;
		public Button giveUpButton;
		/// <summary>
		/// Hides the screen if the revive animation never reports its end.
		/// </summary>
		public float reviveAnimationTimeout = 5f;

		private Dungeon dungeon;
		private bool busy;
		private bool reviveAnimationEnded;

		void Awake()
		{
			reviveButton.onClick.AddListener(() => {
				if (!busy && dungeon != null && dungeon.Hero.Gems >= dungeon.Hero.NextReviveCost)
					StartCoroutine(Revive());
			});
			giveUpButton.onClick.AddListener(() => {
				if (busy || dungeon == null)
					return;
				Dungeon d = dungeon;
				Hide();
				// With the hero dead, leaving the stage ends the run.
				d.ExitStage();
			});
			animator.ReviveAnimationEnded += () => reviveAnimationEnded = true;
		}

		public void Show(Dungeon dungeon, string deathReason)
		{
			this.dungeon = dungeon;
			busy = false;
			deathReasonText.text = deathReason;
			reviveCostText.text = dungeon.Hero.NextReviveCost.ToString();
			gemsText.text = dungeon.Hero.Gems.ToString();
			reviveButton.interactable = dungeon.Hero.Gems >= dungeon.Hero.NextReviveCost;
			gameObject.SetActive(true);
			animator.DropGraveStone();
		}

		IEnumerator Revive()
		{
			busy = true;
			var request = GameAPI.Instance.Revive(new C2S_Revive());
			yield return request.Start();
			if (!request.Response.Ok)
			{
				busy = false;
				yield break;
			}
			reviveAnimationEnded = false;
			animator.Revive();
			float start = Time.time;
			while (!reviveAnimationEnded && Time.time - start < reviveAnimationTimeout)
				yield return null;
			Dungeon revived = dungeon;
			Hide();
			revived.RevivePlayer();
			OnRevive();
		}

		void Hide()
		{
			dungeon = null;
			busy = false;
			gameObject.SetActive(false);
			OnHidden();
		}
	}
}
