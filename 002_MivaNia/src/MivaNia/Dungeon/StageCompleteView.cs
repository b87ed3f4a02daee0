/*
 * Runs the between-stage results screen. HandleEvent fills in the stage's counts and XP, hides
 * every row and picks a normal or last-stage presentation. Update then moves the hero and advances
 * appearProgress, while LateUpdate reveals each row once its height in the view clears a cut-off
 * that drops as that progress grows. On the last stage the hero rises under a beam whose loop
 * sound climbs in pitch and then fades. Taps or Esc leave through enterNextStage, which waits
 * until every row is shown and a configured delay has passed, then hides the screen and tells the
 * dungeon to move on.
 */
using UnityEngine;
using UnityEngine.UI;
using MivaNia.Engine;
using MivaNia.Util;

namespace MivaNia.Dungeon
{
    public class StageCompleteView : MonoBehaviour, IGameEventHandler, IL10NChangedHandler
    {
        private Dungeon dungeon;
        public Text floor;
        public Text finishedXp;
        public Text explored;
        public Text exploredXp;
        public Image exploredXpIcon;
        public Text monsters;
        public Text monstersXp;
        public Image monstersXpIcon;
        public Text gold;
        public Text goldXp;
        public Image goldXpIcon;
        public GameObject beam;

        public Text survived;
        public Text finished;
        public Text exploredHeader;
        public Text monstersHeader;
        public Text goldHeader;
        public Text excellent;
        public Text continueText;

        public Canvas canvas;
        public Camera stageCam;
        private UiHider[] uiHiders;
        private GameObject fallingHero;
        public Vector3 beamPosition = new Vector3(41.5f, 21.0f, 0.0f);
        public float heroDropSpeed = 0.1f;
        public float heroAngularSpeed = 10.0f;
        /// <summary>
        /// Multiplies the per-frame vertical step: -1 moves the hero down on ordinary stages, and 2
        /// moves it up at twice the speed under the beam on the last stage.
        /// </summary>
        private float fallingDirection = -1.0f;
        private GameObject overlays;
        
        private TapDetector tap = new TapDetector();
        private bool touchDown;
        private bool allVisible;
        private float allVisibleTime;
        private bool isLastStage;
        /// <summary>
        /// Starts at 0 in HandleEvent and grows with the hero's motion; LateUpdate reveals a row
        /// once its viewport height exceeds 1.1 minus this value.
        /// </summary>
        private float appearProgress;
        /// <summary>
        /// Grows like appearProgress but is never delayed; it drives the beam pitch and the fade
        /// that starts at 0.7.
        /// </summary>
        private float audioProgress;
        private float beamPitch;
        private float enableTime;

        public float textAppearDelayAfterLastStage;

        void IL10NChangedHandler.LocalizationsChanged()
        {
        }

        void Start()
        {
            gameObject.transform.position = Vector3.zero;
            var view = GameObject.Find ("StageCompleteScreen/Canvas/View").transform;
            // Caches one UiHider per direct child of View, in child order; LateUpdate uses each
            // entry without a null check, so every child needs the component. The screen then
            // deactivates itself until HandleEvent shows it.
            uiHiders = new UiHider[view.childCount];
            for (int i = 0; i < uiHiders.Length; ++i) {
                uiHiders [i] = view.GetChild (i).GetComponent<UiHider> ();
            }
            overlays = GameObject.Find ("StageCompleteScreen/Canvas/Overlays");
            gameObject.SetActive(false);
        }

        void OnEnable()
        {
            enableTime = Time.time;
        }

        void OnDisable()
        {
            // Stops the hero motion when the screen closes, so SetHero has to be called again for
            // the next showing.
            fallingHero = null;
        }

        void Update()
        {
            if (fallingHero != null) {
                // With heroDropSpeed 0.1 the hero moves 0.1 units per second down on a normal
                // stage and 0.2 up on the last.
                fallingHero.transform.position += fallingDirection * new Vector3 (0, heroDropSpeed * Time.deltaTime, 0);
                fallingHero.transform.Rotate (Vector3.back * heroAngularSpeed * Time.deltaTime);
                // Only the text reveal waits textAppearDelayAfterLastStage seconds after enable on
                // the last stage. Example: heroDropSpeed 0.1 adds 0.00625 per second, so reaching
                // 0.4 takes 64 seconds.
                if (!isLastStage || (Time.time - enableTime) > textAppearDelayAfterLastStage) {
                    appearProgress += heroDropSpeed * Time.deltaTime * 0.0625f;
                }
                audioProgress += heroDropSpeed * Time.deltaTime * 0.0625f;
            }
            if (isLastStage) {
                // Each frame adds audioProgress / 300, so the pitch climbs faster as the hero
                // rises; HandleEvent resets pitch to 1.0 and progress to 0.
                beamPitch = beamPitch + audioProgress / 300.0f;
                DarkTonic.MasterAudio.MasterAudio.ChangeVariationPitch ("BeamLoop", true, null, beamPitch);
                // Once audioProgress reaches 0.7 the loop is faded to silence over 1.4 seconds,
                // and the call repeats on every later frame.
                if (audioProgress >= 0.7)
                    DarkTonic.MasterAudio.MasterAudio.FadeSoundGroupToVolume ("BeamLoop", 0.0f, 1.4f);
            }
            // Taps are checked every frame, but enterNextStage ignores them until the reveal is
            // complete.
            if (tap.DetectTap())
            {
                enterNextStage();
            }
        }

        public void Esc()
        {
            enterNextStage();
        }

        void LateUpdate()
        {
            // Scanning stops once every row has been shown, so allVisibleTime keeps the moment the
            // reveal finished.
            if (!allVisible) {
                allVisible = true;
                for (int i = 0; i < uiHiders.Length; ++i) {
                    var uiHider = uiHiders [i];
                    if (uiHider.IsHidden)
                        allVisible = false;
                    // Example: at appearProgress 0.4 the cut-off is 0.7, so still-hidden rows in
                    // the top 30% of the view are shown. Rows appear top to bottom as progress
                    // grows.
                    if (uiHider.IsHidden && 1.0f - appearProgress + 0.1f < canvas.worldCamera.WorldToViewportPoint (uiHider.transform.position).y) {
                        uiHider.ShowUI ();
                        // Only rows between the first and last child play the list sound.
                        if (i > 0 && i < uiHiders.Length - 1)
                            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("UIListItem", 1.0f);
                    }
                }
                // A row shown during this pass still leaves allVisible false, so the time is taken
                // one frame after the last reveal.
                if (allVisible)
                    allVisibleTime = Time.time;
            }
        }

        public void SetHero(GameObject hero)
        {
            fallingHero = hero;
            // Relies on isLastStage from HandleEvent, so call this after the event. Normal stages
            // align the camera top one unit below the hero, and the last stage aligns the bottom
            // three units above it.
            if (!isLastStage) {
                stageCam.GetComponent<CameraController> ().MatchPositionTop (hero.transform.position + new Vector3 (0, -1, 0));
            } else {
                stageCam.GetComponent<CameraController> ().MatchPositionBottom (hero.transform.position + new Vector3 (0, 3, 0));
            }
        }

        public void HandleEvent(ShowStageCompletedScreenEvent e)
        {
            // The tracking arguments alternate key and value.
            UnitySingleton<Tracking>.Instance.Track("stage_complete", new string[] {
                "dungeon", Tracking.DungeonIndex(e.dungeon.DungeonDesc.area, e.dungeon.DungeonDesc.dungeon).ToString(),
                "stage", e.completedStageIndex.ToString(),
                "hero_id", e.dungeon.Hero.RaceId,
                "hero_level", e.dungeon.Hero.Level.ToString()
            });
            // Resets the reveal and audio state so each showing starts from nothing.
            allVisible = false;
            appearProgress = 0.0f;
            audioProgress = 0.0f;
            beamPitch = 1.0f;
            dungeon = e.dungeon;
            // Activating runs OnEnable, which records enableTime for the last-stage text delay.
            gameObject.SetActive(true);
            showXpIf(true, monstersXp, monstersXpIcon);
            showXpIf(true, goldXp, goldXpIcon);
            showXpIf(true, exploredXp, exploredXpIcon);
            // Every row starts transparent; LateUpdate reveals the rows one by one.
            foreach (var uiHider in uiHiders) uiHider.HideUi();

            // Example: completedStageIndex 5 with dungeonStageCount 5 is the last stage; 3 of 5 is
            // not.
            if (e.completedStageIndex >= e.dungeonStageCount)
            {
                isLastStage = true;
                overlays.SetActive(false);
                fallingDirection = 2.0f;
                beam.SetActive(true);
                beam.transform.localPosition = beamPosition;
            }
            else
            {
                isLastStage = false;
                overlays.SetActive(true);
                fallingDirection = -1.0f;
                beam.SetActive(false);
            }

            if (e.completedStageIndex < e.dungeonStageCount) {
                DarkTonic.MasterAudio.MasterAudio.FireCustomEvent ("ReverbStageClear", this.transform.position, true);
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("CompleteStage", 1);
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("HeroCheer", 1, 1.0f, 0.3f, "StageCheer1");
            }
            else {
                DarkTonic.MasterAudio.MasterAudio.FireCustomEvent ("ReverbStageClear", this.transform.position, true);
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("CompleteStageLast", 1);
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("HeroCheer", 1, 1.0f, 0.3f, "StageCheer2");
            }

            floor.text = L10N.GetText("stagecomplete.floor") + " " + StringUtil.ASlashB(e.completedStageIndex, e.dungeonStageCount);
            finishedXp.text = e.finishedXp.ToString();

            monsters.text = StringUtil.ASlashB(e.monstersKilled, e.monsterCount);
            monstersXp.text = e.monsterXp.ToString();
            // XP and its icon show only for a full clear; for example, 9 of 10 monsters hides
            // them.
            showXpIf(e.monstersKilled >= e.monsterCount, monstersXp, monstersXpIcon);

            gold.text = StringUtil.ASlashB(e.goldCollected, e.goldCount);
            goldXp.text = e.goldXp.ToString();
            showXpIf(e.goldCollected >= e.goldCount, goldXp, goldXpIcon);

            // Integer percent, truncated: 37 of 120 tiles gives 3700 / 120 = 30%.
            explored.text = "" + ((e.tilesExplored * 100) / e.tileCount) + "%";
            exploredXp.text = e.exploreXp.ToString();
            showXpIf(e.tilesExplored >= e.tileCount, exploredXp, exploredXpIcon);

            setupTexts ();

            // Tells the dungeon the results screen is up; EnterNextStage follows when the player
            // continues.
            dungeon.EnterStageCompleteStage();
        }

        private void showXpIf(bool pred, Text xp, Image icon) {
            xp.gameObject.SetActive (pred);
            icon.gameObject.SetActive (pred);
        }

        private void enterNextStage()
        {
            // Example: with a 0.5 s delay and the reveal finishing at t = 10, taps before t = 10.5
            // do nothing.
            if (!allVisible || Time.time < allVisibleTime + UnitySingleton<Main>.Instance.GameConfig.Ivariables.prevent_dialog_closing_delay)
                return;
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("UITap", 1);

            gameObject.SetActive(false);
            dungeon.EnterNextStage();
        }

        private void setupTexts()
        {
            survived.text = L10N.GetText ("stagecomplete.survived");
            finished.text = L10N.GetText ("stagecomplete.finished");
            exploredHeader.text = L10N.GetText ("stagecomplete.explored");
            monstersHeader.text = L10N.GetText ("stagecomplete.monsters");
            goldHeader.text = L10N.GetText ("stagecomplete.gold");
            excellent.text = L10N.GetText ("stagecomplete.excellent");
            // The last stage uses its own continue prompt.
            continueText.text = L10N.GetText(isLastStage ? "stagecomplete.continue.last" : "stagecomplete.continue");
        }
    }
}
