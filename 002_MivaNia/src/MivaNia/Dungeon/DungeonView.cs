using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MivaNia.Engine;
using MivaNia.Messages;
using MivaNia.Network;
using TorvaRio.Debug;

namespace MivaNia.Dungeon
{
	/// <summary>
	/// The dungeon side of Main. It registers the dungeon screens with the dispatcher, fetches the
	/// dungeon description from the server when a new run waits for it, and at the end of a run
	/// removes the run's save, reports the result to the server, takes the player it sends back and
	/// raises OnDungeonExited with the server's answer.
	/// </summary>
	public class DungeonView : MonoBehaviour, IGameEventHandler
	{
		public StageView stageView;

		public event Action<DungeonExitedEvent, S2C_ExitDungeon> OnDungeonExited = (exitEvent, exitResponse) => { };

		private static TorvaRio.Debug.ILogger _log;
		private static TorvaRio.Debug.ILogger log {
			get { return _log ?? (_log = Dbg.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)); }
		}

		IGameEngine gameEngine;
		Dungeon dungeon;
		string deathReason;
		string killedBy;

		/// <summary>
		/// The dispatcher holds its handlers weakly; the screens live in the scene and this view
		/// in Main, which keeps them all alive.
		/// </summary>
		public void Setup(IMainFlow mainFlow, IGameEngine gameEngine, IDispatcher eventDispatcher)
		{
			this.gameEngine = gameEngine;
			eventDispatcher.Register(this);
			eventDispatcher.Register(stageView);
			eventDispatcher.Register(stageView.stageCompleteScreen);
			eventDispatcher.Register(stageView.dungeonCompleteScreen);
		}

		public void HandleEvent(DungeonEnteredEvent ev)
		{
			dungeon = ev.dungeon;
			deathReason = null;
			killedBy = null;
		}

		public void HandleEvent(DungeonWaitForDescriptionEvent ev)
		{
			StartCoroutine(EnterDungeon(ev));
		}

		/// <summary>
		/// A failed request is sent again, since the run cannot start without the description. A
		/// refusal (no lives left, or a locked dungeon) brings no description and is only logged.
		/// </summary>
		IEnumerator EnterDungeon(DungeonWaitForDescriptionEvent ev)
		{
			Dungeon enteredDungeon = dungeon;
			while (true) {
				var request = GameAPI.Instance.EnterDungeon(new C2S_EnterDungeon() {
					area_index = ev.areaIndex,
					dungeon_index = ev.dungeonIndex,
				});
				yield return request.Start();
				var response = request.Response;
				if (response.Ok) {
					if (response.Value.dungeon == null) {
						log.Error("The server gave no description for dungeon {0}-{1}.", ev.areaIndex, ev.dungeonIndex);
						yield break;
					}
					gameEngine.UpdatePlayer(response.Value.player);
					enteredDungeon.SetDungeonDescription(response.Value.dungeon);
					yield break;
				}
				yield return GameAPI.Instance.WaitAfterRequestFailed();
			}
		}

		public void HandleEvent(StageActorDiedEvent ev)
		{
			if (ev.actor.IsHero) {
				deathReason = ev.reason;
				killedBy = ev.killedBy != null ? ev.killedBy.RaceId : null;
			}
		}

		public void HandleEvent(DungeonExitedEvent ev)
		{
			// The run is over, so the next start must not restore it.
			PlayerPrefs.DeleteKey(Main.SaveGameKey);
			StartCoroutine(ExitDungeon(ev));
		}

		/// <summary>
		/// Sent until the server answers, since the engine waits for the answer to leave the run.
		/// </summary>
		IEnumerator ExitDungeon(DungeonExitedEvent ev)
		{
			Hero hero = dungeon.Hero;
			int monstersKilled = dungeon.ActorsKilled.Count();
			var message = new C2S_ExitDungeon() {
				area = ev.areaIndex,
				dungeon = ev.dungeonIndex,
				stage = ev.stageIndex,
				survived = ev.survived,
				hero = ev.hero,
				xp = ev.xp,
				gold = ev.gold,
				gems = ev.gems,
				energy = ev.energy,
				equipped_items = ev.equippedItems,
				completed_tutorials = ev.completedTutorials,
				death_reason = ev.survived ? null : deathReason,
				killed_by = ev.survived ? null : killedBy,
				completion_percentage = DungeonUtil.GetCompletionPercentage(monstersKilled, dungeon.TotalMonsterCount,
					dungeon.TilesExplored, dungeon.ExplorableTileCount, dungeon.GoldCollected, dungeon.TotalGoldCount, 0, 0),
				crowns = DungeonUtil.CountCrowns(monstersKilled, dungeon.TotalMonsterCount, dungeon.TilesExplored, dungeon.ExplorableTileCount),
				soul_counters = ev.monstersKilled.GroupBy(race => race)
					.Select(g => new SoulCounter() { race_id = g.Key, souls_collected = g.Count() }).ToList(),
				has_chest = ev.heroHasChest,
				revives_used = hero.ReviveCount,
				refills_used = hero.RefillCount,
			};
			while (true) {
				var request = GameAPI.Instance.ExitDungeon(message);
				yield return request.Start();
				if (request.Response.Ok) {
					gameEngine.UpdatePlayer(request.Response.Value.player);
					OnDungeonExited(ev, request.Response.Value);
					yield break;
				}
				yield return GameAPI.Instance.WaitAfterRequestFailed();
			}
		}
	}
}
