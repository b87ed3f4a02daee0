/*
 * Shows the end-of-dungeon results screen. Start caches components, localizes the labels and hides
 * the object until HandleEvent receives ShowDungeonCompletedScreenEvent. HandleEvent then fills
 * the stat rows, rank and crowns, moves the dungeon into its complete stage and starts the
 * MonsterDropper physics. Update keeps the Animator opening and records when the open animation
 * has finished. A tap or Esc exits only after that, plus a configured delay. Rank names come from
 * localization keys ending in a numeric range, and they are rebuilt when localization changes.
 */
using UnityEngine;
using UnityEngine.UI;
using MivaNia.Messages;
using MivaNia.Util;
using System;
using MivaNia.Engine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

namespace MivaNia.Dungeon
{
    [RequireComponent(typeof(MonsterDropper))]
    public class DungeonCompleteView : MonoBehaviour, IGameEventHandler, IL10NChangedHandler
    {
        public Text dungeonText;
        public Text finished;
        public Text dungeonFinished;
        public Text finishedXp;
        public GameObject finishedCrown;
        public Text explored;
        public Text dungeonExplored;
        public Text dungeonExploredXp;
        public Image dungeonExploredXpIcon;
        public GameObject dungeonExploredCrown;
        public Text monsters;
        public Text monstersKilled;
        public Text monstersKilledXp;
        public Image monstersKilledXpIcon;
        public GameObject monstersKilledCrown;
        public Text gold;
        public Text goldCollected;
        public Text goldCollectedXp;
        public Image goldCollectedXpIcon;
        public GameObject goldCollectedCrown;
        public Text secrets;
        public Text secretsFound;
        public Text secretsFoundXp;
        public Image secretsFoundXpIcon;
        public Text returnText;
        public GameObject rankLessThan100;
        public Text rankText;
        public Text percentageText;
        public GameObject rank100;
        public Text rankText100;
        public Text percentageText100;
        public GameObject[] crowns;

        /// <summary>
        /// Rank keys are this prefix followed by "start-end"; for example, a suffix "90-99" covers
        /// 90 to 99 inclusive.
        /// </summary>
        private const string rankLocalizationKeyPrefix = "dungeoncomplete.rank.";

        private string dungeonString;

        private Dungeon dungeon;
        private MonsterDropper monsterDropper;
        private Animator anim;
        private TapDetector tap = new TapDetector();

        /// <summary>
        /// One rank name with inclusive start and end percentages.
        /// </summary>
        private struct RankRange
        {
            public int start;
            public int end;
            public string rank;
        }

        private List<RankRange> ranks = new List<RankRange>();

        private Animator heroAnim;
        public float heroScale;
        public float heroOffset;

        /// <summary>
        /// allVisible and allVisibleTime together gate exitDungeon until the screen has fully
        /// opened.
        /// </summary>
        private bool allVisible;
        private float allVisibleTime;

        void IL10NChangedHandler.LocalizationsChanged()
        {
            setupTexts();
        }

        /// <summary>
        /// The Animator is found by a fixed scene path. Deactivating at the end keeps the screen
        /// hidden until HandleEvent turns it back on.
        /// </summary>
        void Start()
        {
            transform.position = Vector3.zero;
            monsterDropper = GetComponent<MonsterDropper>();
            anim = GameObject.Find("DungeonCompleteScreen/Canvas/View").GetComponent<Animator>();
            setupTexts();
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Open is set every frame. The screen counts as fully shown once the Open state has played
        /// past its first full length (normalizedTime above 1).
        /// </summary>
        void Update()
        {
            anim.SetBool("Open", true);
            if (!allVisible)
            {
                var state = anim.GetCurrentAnimatorStateInfo(0);
                if (state.IsName("Open") && state.normalizedTime > 1.0f)
                {
                    allVisible = true;
                    allVisibleTime = Time.time;
                }
            }
            
            if (tap.DetectTap())
            {
                exitDungeon();
            }
        }

        public void Esc()
        {
            exitDungeon();
        }

        private void exitDungeon()
        {
            // Ignores exit requests until the open animation has finished and the configured delay
            // has passed since then.
            if (!allVisible || Time.time < allVisibleTime + UnitySingleton<Main>.Instance.GameConfig.Ivariables.prevent_dialog_closing_delay) return;
            MasterAudio.PlaySoundAndForget("UITap");
            monsterDropper.Stop();
            this.gameObject.SetActive(false);
            dungeon.ExitDungeon();
        }

        public void HandleEvent(ShowDungeonCompletedScreenEvent e)
        {
            // Resets the gate so each showing waits for its own open animation.
            allVisible = false;

            this.gameObject.SetActive(true);
            MasterAudio.FadeOutAllOfSound("BeamLoop", 0.3f);
            MasterAudio.FireCustomEvent("ReverbDungeonClear", transform.position, true);
            MasterAudio.PlaySoundAndForget("CompleteDungeon");
            MasterAudio.PlaySoundAndForget("HeroCheer", 1f, 1f, 1.6f, "DungeonCheer");

            dungeon = e.dungeon;
            dungeonText.text = dungeonString + " " + e.dungeonIndex;
            finishedXp.text = e.finishedXp.ToString();
            finishedCrown.SetActive(true);
            monsters.text = StringUtil.ASlashB(e.monstersKilled, e.monsterCount);
            monstersKilledXp.text = e.monsterXp.ToString();
            ShowXpIf(e.monstersKilled >= e.monsterCount, monstersKilledXp, monstersKilledXpIcon, monstersKilledCrown);
            // Integer percentage: 37 of 50 tiles gives 74%. Zero tiles shows 100% without
            // dividing, and the crown check below also passes because 0 >= 0.
            explored.text = e.tileCount > 0 ? (e.tilesExplored * 100 / e.tileCount) + "%" : "100%";
            dungeonExploredXp.text = e.exploredXp.ToString();
            ShowXpIf(e.tilesExplored >= e.tileCount, dungeonExploredXp, dungeonExploredXpIcon, dungeonExploredCrown);
            gold.text = StringUtil.ASlashB(e.goldCollected, e.goldCount);
            goldCollectedXp.text = e.goldXp.ToString();
            // The gold row shows its xp when all gold was collected, but its crown stays hidden.
            ShowXpIf(e.goldCollected >= e.goldCount, goldCollectedXp, goldCollectedXpIcon, null);
            goldCollectedCrown.SetActive(false);
            secrets.text = StringUtil.ASlashB(0, 0);
            secretsFoundXp.text = e.secretsXp.ToString();
            ShowXpIf(true, secretsFoundXp, secretsFoundXpIcon, null);

            // The first range in list order that contains the percentage wins. If none matches,
            // the rank texts keep their previous value.
            var percent = DungeonUtil.GetCompletionPercentage(e);
            foreach (var rank in ranks)
            {
                if (percent >= rank.start && percent <= rank.end)
                {
                    rankText.text = rank.rank;
                    rankText100.text = rank.rank;
                    break;
                }
            }
            percentageText.text = percent + "%";
            percentageText100.text = percent + "%";

            // At 100 or above the separate rank100 panel replaces the normal one.
            rankLessThan100.SetActive(percent < 100);
            rank100.SetActive(percent >= 100);

            // Lights the first c crowns; for example, c = 2 with three crowns shows the first two.
            var c = DungeonUtil.CountCrowns(e);
            for(int i = 0; i < crowns.Length; i++)
            {
                crowns[i].SetActive(c > i);
            }

            dungeon.EnterDungeonCompleteStage();
            StartCoroutine(monsterDropper.SetupPhysics());
        }

        /// <summary>
        /// The crown is optional; xp text and icon always follow pred.
        /// </summary>
        private void ShowXpIf(bool pred, Text xp, Image icon, GameObject crown)
        {
            xp.gameObject.SetActive(pred);
            icon.gameObject.SetActive(pred);
            if (crown != null) crown.SetActive(pred);
        }

        /// <summary>
        /// Runs after animation each frame, so the configured scale overrides any scale the
        /// Animator sets on the hero.
        /// </summary>
        public void LateUpdate()
        {
            heroAnim.gameObject.transform.localScale = new Vector3(heroScale, heroScale, 1);
        }

        /// <summary>
        /// Cycles the hero's active state so its components go through OnDisable and OnEnable
        /// before Cheer is played. The offset is added on top of the current position on every
        /// call.
        /// </summary>
        public void SetHero(GameObject hero)
        {
            hero.SetActive(false);
            hero.SetActive(true);

            hero.transform.position += new Vector3(0, heroOffset, 0);
            heroAnim = hero.GetComponent<Animator>();
            heroAnim.Play("Cheer");
        }

        /// <summary>
        /// Also rebuilds the rank table, so a language change refreshes rank names too.
        /// </summary>
        private void setupTexts()
        {
            dungeonString = L10N.GetText("dungeoncomplete.dungeon");
            finished.text = L10N.GetText("dungeoncomplete.finished");
            returnText.text = L10N.GetText("dungeoncomplete.return");
            dungeonFinished.text = L10N.GetText("dungeoncomplete.dungeon_finished");
            monstersKilled.text = L10N.GetText("dungeoncomplete.monsters");
            dungeonExplored.text = L10N.GetText("dungeoncomplete.explored");
            goldCollected.text = L10N.GetText("dungeoncomplete.gold");
            secretsFound.text = L10N.GetText("dungeoncomplete.secrets");

            setupRanks();
        }

        /// <summary>
        /// Parses each rank key's suffix into a range. A suffix without '-' makes range[1] throw,
        /// and a non-numeric part makes int.Parse throw.
        /// </summary>
        private void setupRanks()
        {
            ranks.Clear();

            foreach (var r in L10N.SelectFromLocalizationsWhere(kvp => kvp.Key.StartsWith(rankLocalizationKeyPrefix)))
            {
                var text = r.Value;
                var range = r.Key.Substring(rankLocalizationKeyPrefix.Length).Split('-');
                var start = int.Parse(range[0]);
                var end = int.Parse(range[1]);

                ranks.Add(new RankRange()
                {
                    start = start,
                    end = end,
                    rank = text
                });
            }

            checkRanks();
        }
        private void checkRanks()
        {
            var needed = new List<int>(100);
            for (int i = 0; i <= 100; i++)
            {
                needed.Add(i);
            }
            foreach (var r in ranks)
            {
                for (int i = r.start; i <= r.end; i++)
                {
                    needed.Remove(i);
                }
            }
        }
    }
}
