/*
 * Reports achievements to the platform's social service and then to the game server. It does this
 * in response to game events. GameStartEvent stores the player and the config, garage start and
 * player-data updates refresh the player and re-check the conditions, and leaving a dungeon with
 * zero gold triggers one unlock. Each unlock runs as a coroutine keyed by achievement id. The
 * coroutine waits for Main's social auth to finish, reports full progress, and on success asks the
 * server to record the unlock and applies the returned player data. Completion is read from the
 * player's server-side unlocked list.
 */
using MivaNia.Engine;
using MivaNia.Network;
using MivaNia.Util;
using MivaNia.Messages;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace MivaNia
{
    // Singleton, notified from Main

    public class Achievements : MonoBehaviour, IGameEventHandler
    {
        public static Achievements Instance { get; private set; }

        /// <summary>
        /// Holds at most one pending unlock coroutine per achievement id, so an id can be stopped
        /// and restarted.
        /// </summary>
        Dictionary<string, Coroutine> activeWorkers = new Dictionary<string, Coroutine>();

        private  IPlayerData player;
        /// <summary>
        /// Only GameStartEvent sets this, so the soul-circle check is skipped until that event
        /// arrives.
        /// </summary>
        IGameConfig config;

        private void Awake()
        {
            Instance = this;
        }

        public void HandleEvent(GameStartEvent eventData)
        {
            player = eventData.Player;
            config = eventData.Engine.Config;
        }

        public void HandleEvent(MetaGame.HeroGarageStartEvent eventData)
        {
            player = eventData.Engine.PlayerData;
            UpdateAchievements();
        }

        public void HandleEvent(GamePlayerDataUpdatedEvent eventData)
        {
            player = eventData.Player;
            UpdateAchievements();
        }

        public void HandleEvent(Dungeon.DungeonExitedEvent eventData)
        {
            if (eventData.gold == 0 && !HasCompleted("YOUR_DEADLY_COMBO_ACHIEVEMENT_ID")) {
                UnlockAchievement("YOUR_DEADLY_COMBO_ACHIEVEMENT_ID");
            }
        }

        void UpdateAchievements()
        {
            // A single failed dungeon (count above 0) is enough to qualify.
            if (player.Istats.failed_dungeons > 0 && !HasCompleted("YOUR_FORGOT_POTIONS_ACHIEVEMENT_ID"))
            {
                UnlockAchievement("YOUR_FORGOT_POTIONS_ACHIEVEMENT_ID");
            }
            if (!HasCompleted("YOUR_IRREPLACEABLE_ACHIEVEMENT_ID") && config != null)
            {
                // First() throws if the config has no soul circles, so the list must hold at least
                // one.
                var sc = config.Isoul_circles.First();
                if (player.HeroUnlocked(sc.hero_left) || player.HeroUnlocked(sc.hero_right))
                {
                    UnlockAchievement("YOUR_IRREPLACEABLE_ACHIEVEMENT_ID");
                }
            }

            if (!HasCompleted("YOUR_LOST_ACHIEVEMENT_ID"))
            {
                // area -> 1 (Woods), dungeon -> 4 (Lost Forest) and state -> LOCKED
                if (player.Iworld_progress.Where(p => p.area == 1 && p.dungeon == 4 && p.state != WorldMapDungeonState.locked).Any())
                {
                    UnlockAchievement("YOUR_LOST_ACHIEVEMENT_ID");
                }
            }

            if (!HasCompleted("YOUR_FOGEY_ACHIEVEMENT_ID"))
            {
                // area -> 2 (Foothills), dungeon -> 1 (Foggy Marsh) and state -> LOCKED
                if (player.Iworld_progress.Where(p => p.area == 2 && p.dungeon == 1 && p.state != WorldMapDungeonState.locked).Any())
                {
                    UnlockAchievement("YOUR_FOGEY_ACHIEVEMENT_ID");
                }
            }
        }

        private void UnlockAchievement (string id)
        {
            // Stops an earlier worker for the same id before starting a new one, so repeated
            // checks never stack waiting coroutines.
            if (activeWorkers.ContainsKey(id))
            {
                StopCoroutine(activeWorkers[id]);
                activeWorkers.Remove(id);
            }
            Coroutine worker = StartCoroutine(UnlockAchievementWorker(id));
            // Only a non-null handle is stored.
            if (worker != null)
            {
                activeWorkers[id] = worker;
            }
        }

        private IEnumerator UnlockAchievementWorker (string id)
        {
            // Polls once per frame until the Game Center / Google Play authentication has
            // finished.
            while (!Main.Instance.SocialAuthDone)
            {
                yield return null;
            }
            // A progress of 100 marks the achievement as complete. The server is only told when
            // the platform reports success.
            Social.ReportProgress(id, 100d, success => {
                if (success)
                {
                    StartCoroutine(SendUnlockRequest(id));
                }
            });
            // This runs right after ReportProgress is called, not after its callback fires.
            activeWorkers.Remove(id);
        }

        private IEnumerator SendUnlockRequest(string id)
        {
            var req = GameAPI.Instance.UnlockAchievement(new C2S_UnlockAchievement() { id = id });
            yield return req.Start();
            var res = req.Response;
            // On failure nothing is retried here. The unlocked list stays unchanged, so a later
            // UpdateAchievements can unlock it again.
            if (res.Ok)
            {
                Main.Instance.GameEngine.UpdatePlayer(res.Value.player);
            }
        }

        
        /// <summary>
        /// Exact, case-sensitive match against the ids the server lists as unlocked.
        /// </summary>
        bool HasCompleted(string achievementID)
        {
            foreach (var id in player.Iunlocked_achievements)
            {
                if (id.Equals(achievementID))
                {
                    return true;
                }
            }
            return false;
        }

        void PrintCompletedAchievements()
        {
            foreach (var id in player.Iunlocked_achievements)
            {
            }
        }
    }
}
