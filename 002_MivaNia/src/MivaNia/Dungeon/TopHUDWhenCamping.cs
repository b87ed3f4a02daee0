using UnityEngine;
using UnityEngine.UI;
using MivaNia.Messages;
using MivaNia.Network;
using MivaNia.Util;

namespace MivaNia.Dungeon
{
	/// <summary>
	/// The top bar shown while the hero camps (lives, gold, gems). Its showing and hiding mark the
	/// start and end of camping, which are reported to the server.
	/// </summary>
	public class TopHUDWhenCamping : MonoBehaviour
	{
		public Text livesText;
		public Text goldText;
		public Text gemsText;

		private bool isShown;

		public void Show(int lives, int gold, int gems)
		{
			livesText.text = lives.ToString();
			goldText.text = gold.ToString();
			gemsText.text = gems.ToString();
			gameObject.SetActive(true);
			if (!isShown)
			{
				isShown = true;
				Hero hero = UnitySingleton<StageView>.Instance.CurrentStage.Hero;
				GameAPI.Instance.StartCamping(new C2S_StartCamping() {
					camping_started_at = hero.CampingStartedAt,
					race_id = hero.RaceId,
				}).Start();
			}
		}

		public void Hide()
		{
			gameObject.SetActive(false);
			if (isShown)
			{
				isShown = false;
				Stage stage = UnitySingleton<StageView>.Instance.CurrentStage;
				GameAPI.Instance.StopCamping(new C2S_StopCamping() {
					race_id = stage != null ? stage.Hero.RaceId : null,
				}).Start();
			}
		}
	}
}
