/*
 * Singleton hub that owns the dungeon's dialogs, indicators and tutorials, hides most of them in
 * Awake, and opens or closes them on request. A background button appears with the actor info,
 * items found and torch found dialogs and closes those three when tapped. The hub also decides
 * when the potion and food tutorials appear, based on the hero's HP, energy and items and on the
 * dock state. It runs a queue of top modeless popups keyed by tag, so only one is shown at a time.
 * Its RectTransform is the canvas that DialogBase measures screen positions against.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;

namespace MivaNia.Dungeon {
    public class Dialogs : Util.UnitySingleton<Dialogs> {
        public Button bgButton;
        public ActorInfoDialog actorInfo;
        public SpeechBubble speechBubble;
        public ItemsFoundIndicator itemsFoundIndicator;
        public ItemsFoundIndicatorTutorial itemsFoundIndicatorTutorial;
        public ItemsFoundDialog itemsFound;
        public TorchFoundDialog torchFound;
        public CampingIndicator campingIndicator;
        public GenericIndicator lowHealthIndicator;
        public GenericIndicator lowEnergyIndicator;
        public DialogBase potionTutorial;
        public DialogBase foodTutorial;
        public GameObject swipeTutorial;
        public GameObject holdTutorial;
        public GameObject potionTutorialMessage;
        public ModalTutorialDialog torchTutorialDialog;
        public ModalTutorialDialog randomGenTutorialDialog;
        public ModalTutorialDialog chestPickedUpTutorialDialog;
        public ModalTutorialDialog goToExitTutorialDialog;
        public ModalTutorialDialog msgFromDevelopersDialog;
        public ModalTutorialDialog trapTutorialDialog;
        public DialogBase rangedAttackTutorial;
        public DialogBase ateFoodTutorial;
        public DialogBase modelessMessage;
        public DialogBase revengeRageNotification;
        public DialogBase hungerNotification;
        public MonsterKilledTutorialDialog monsterKilledTutorialDialog;
        public MapPopup mapPopup;
        public DeathOverlay deathOverlay;

        /// <summary>
        /// Cached in Awake. DialogBase.SetBounds reads its rect to convert screen pixels into
        /// canvas units, so the value is only set once Awake has run.
        /// </summary>
        [HideInInspector] public RectTransform rectTransform;

        /// <summary>
        /// Pending popups as (tag, open action) pairs. The action opens a popup and returns its
        /// GameObject, or returns null if it opened nothing.
        /// </summary>
        private Queue<Tuple<string,Func<GameObject>>> topModelessQueue =
            new Queue<Tuple<string,Func<GameObject>>>();
        /// <summary>
        /// The popup currently shown from the queue, and its tag below; both are null when none is
        /// showing.
        /// </summary>
        private GameObject topModelessQueueCurrent;
        private string topModelessQueueCurrentTag;


        /// <summary>
        /// Hides the listed dialogs so the scene starts with none of them open; the low-health and
        /// low-energy indicators are left as they are.
        /// </summary>
        private void Awake() {
            rectTransform = GetComponent<RectTransform>();
            bgButton.gameObject.SetActive(false);
            actorInfo.gameObject.SetActive(false);
            speechBubble.gameObject.SetActive(false);
            itemsFoundIndicator.gameObject.SetActive(false);
            itemsFoundIndicatorTutorial.gameObject.SetActive(false);
            itemsFound.gameObject.SetActive(false);
            torchFound.gameObject.SetActive(false);
            campingIndicator.gameObject.SetActive(false);
            campingIndicator.campingTutorial.gameObject.SetActive(false);
            potionTutorial.gameObject.SetActive(false);
            potionTutorialMessage.gameObject.SetActive(false);
            randomGenTutorialDialog.gameObject.SetActive(false);
            goToExitTutorialDialog.gameObject.SetActive(false);
            torchTutorialDialog.gameObject.SetActive(false);
            chestPickedUpTutorialDialog.gameObject.SetActive(false);
            msgFromDevelopersDialog.gameObject.SetActive(false);
            trapTutorialDialog.gameObject.SetActive(false);
            foodTutorial.gameObject.SetActive(false);
            swipeTutorial.gameObject.SetActive(false);
            holdTutorial.gameObject.SetActive(false);
            rangedAttackTutorial.gameObject.SetActive(false);
            ateFoodTutorial.gameObject.SetActive(false);
            revengeRageNotification.gameObject.SetActive(false);
            hungerNotification.gameObject.SetActive(false);
            modelessMessage.gameObject.SetActive(false);
            monsterKilledTutorialDialog.gameObject.SetActive(false);
            mapPopup.gameObject.SetActive(false);
            deathOverlay.gameObject.SetActive(false);
        }

        void Start() {
            // A tap on the background dismisses the tap-to-close dialogs through CloseAll.
            bgButton.onClick.AddListener(CloseAll);
        }

        public void CloseAll() {
            bgButton.gameObject.SetActive(false);

            actorInfo.Close();
            itemsFound.Close();
            torchFound.Close();
        }

        public void OpenActorInfo(string actorId, Transform transform, Vector3 deltaPos, Actor actor) {
            // Closing first keeps only one of the background-dismissed dialogs open at a time; the
            // background button is then shown again for this one.
            CloseAll();
            bgButton.gameObject.SetActive(true);
            actorInfo.Open(actorId, transform, deltaPos, actor);
        }

        public void OpenSpeechBubble(Transform transform, Vector3 deltaPos, Actor actor, string text) {
            speechBubble.Open(transform, deltaPos, actor, text);
        }

        public bool CanOpenNewSpeechBubble() {
            return speechBubble.CanOpenNew();
        }

        public void OpenCampingIndicator(
            Transform transform, Vector3 deltaPos, Stage stage, int playerGemAmount) {
            // Camping takes over the screen, so the other dialogs, warning indicators,
            // notifications and modal tutorials are hidden first.
            CloseAll();

            lowHealthIndicator.Close();
            lowEnergyIndicator.Close();

            rangedAttackTutorial.gameObject.SetActive(false);
            ateFoodTutorial.gameObject.SetActive(false);
            revengeRageNotification.gameObject.SetActive(false);
            hungerNotification.gameObject.SetActive(false);
            modelessMessage.gameObject.SetActive(false);
            randomGenTutorialDialog.gameObject.SetActive(false);
            goToExitTutorialDialog.gameObject.SetActive(false);
            torchTutorialDialog.gameObject.SetActive(false);
            trapTutorialDialog.gameObject.SetActive(false);
            msgFromDevelopersDialog.gameObject.SetActive(false);
            chestPickedUpTutorialDialog.gameObject.SetActive(false);

            // The last argument asks for the camping tutorial. It is true only when the hero's
            // energy is 0 or below and the camping tutorial is not yet completed.
            campingIndicator.Open(transform, deltaPos, stage, playerGemAmount,
                stage.Hero.Energy <= 0 &&
                !stage.Hero.HasCompletedTutorial(MivaNia.Messages.Tutorial.camping));
        }

        public void CloseCampingIndicator() {
            campingIndicator.Close();
        }

        public void OpenItemsFoundIndicator(Transform transform, Vector3 deltaPos, Actor actor,
                                            Item[] items, float displayDuration, Action onAutoDismiss) {
            itemsFoundIndicator.Open(transform, deltaPos, actor, items, displayDuration, onAutoDismiss);
        }

        public void CloseItemsFoundIndicator() {
            itemsFoundIndicator.Close();
            itemsFoundIndicatorTutorial.Close();
        }

        public void OpenItemsFound(Item[] items) {
            bgButton.gameObject.SetActive(true);
            itemsFound.Open(items);
        }

        public void RemoveFromItemsFound(string id) {
            itemsFound.Remove(id);
        }

        public void ReplaceInItemsFound(string id, Item[] replacingItems) {
            itemsFound.Replace(id, replacingItems);
        }

        public void CloseItemsFound() {
            bgButton.gameObject.SetActive(false);
            itemsFound.Close();
        }

        public void OpenTorchFound(MivaNia.Messages.IItemConfig torchCfg, TorvaRio.Math.IntVec2 torchPos) {
            bgButton.gameObject.SetActive(true);
            torchFound.Open(torchCfg, torchPos);
        }

        public void CloseTorchFound() {
            bgButton.gameObject.SetActive(false);
            torchFound.Close();
        }

        /// <summary>
        /// Shared condition for both tutorials: the hero is alive, no dock panel is partly or fully
        /// open, the hold and swipe tutorials are hidden, the dock is visible, and the hero is not
        /// camping (CampingStartedAt is 0).
        /// </summary>
        private bool ShouldDisplayPotionOrFoodTutorial(Stage stage) {
            return stage.Hero.HP > 0 &&
                !Util.UnitySingleton<Dock>.Instance.inventory.IsPartlyOrFullyOpen &&
                !Util.UnitySingleton<Dock>.Instance.spells.IsPartlyOrFullyOpen &&
                !Util.UnitySingleton<Dock>.Instance.weapons.IsPartlyOrFullyOpen &&
                !holdTutorial.gameObject.activeSelf &&
                !swipeTutorial.gameObject.activeSelf &&
                Util.UnitySingleton<Dock>.Instance.IsVisible &&
                stage.Hero.CampingStartedAt == 0;
        }

        /// <summary>
        /// True when the potion tutorial is unfinished, HP is at or below the low-HP warning
        /// threshold, and the hero carries a health potion.
        /// </summary>
        private bool ShouldDisplayPotionTutorial(Stage stage) {
            return !stage.Hero.HasCompletedTutorial(MivaNia.Messages.Tutorial.potion) &&
                stage.Hero.HP <= stage.GameConfig.Ivariables.display_low_hp_warning_at &&
                stage.Hero.Items.Any(it => MivaNia.GameConfigHelper.IsHealthPotion(it.Config));
        }

        private bool ShouldDisplayFoodTutorial(Stage stage) {
            return stage.Hero.Energy <= stage.GameConfig.Ivariables.display_low_energy_warning_at;
        }

        /// <summary>
        /// Called repeatedly, this shows the tutorial while all conditions hold and hides it as
        /// soon as one fails, for example when HP rises above the threshold.
        /// </summary>
        public void UpdatePotionTutorial(Stage stage) {
            var b = ShouldDisplayPotionOrFoodTutorial(stage) && ShouldDisplayPotionTutorial(stage);
            if (potionTutorial.gameObject.activeSelf != b) {
                potionTutorial.gameObject.SetActive(b);
            }
        }

        public void UpdateFoodTutorial(Stage stage) {
            // Once the food tutorial is completed it is never shown again here, and this method
            // never hides it.
            if (stage.Hero.HasCompletedTutorial(MivaNia.Messages.Tutorial.food)) { return; }

            // The potion tutorial takes priority: with both HP and energy low and a potion
            // carried, only the potion tutorial is shown.
            var b = ShouldDisplayPotionOrFoodTutorial(stage) && !ShouldDisplayPotionTutorial(stage)
                && ShouldDisplayFoodTutorial(stage);
            if (!foodTutorial.gameObject.activeSelf && b) {
                // Completion is recorded at the moment the tip is shown, so it appears at most
                // once even if it is dismissed right away.
                stage.Hero.SetTutorialCompleted(MivaNia.Messages.Tutorial.food);
                foodTutorial.gameObject.SetActive(b);
            }
        }

        /// <summary>
        /// Drops all pending popups and hides the one on screen.
        /// </summary>
        public void ClearTopModelessQueue() {
            topModelessQueue.Clear();
            if (topModelessQueueCurrent != null) {
                topModelessQueueCurrent.gameObject.SetActive(false);
                topModelessQueueCurrent = null;
                topModelessQueueCurrentTag = null;
            }
        }

        /// <summary>
        /// A tag that is already showing or already queued is ignored, so repeated requests for the
        /// same popup collapse into one; the first action queued for a tag is the one kept.
        /// </summary>
        public void EnqueueTopModeless(string tag, Func<GameObject> openAction) {
            if (topModelessQueueCurrentTag != tag &&
                !topModelessQueue.Any(t => t.Item1 == tag)) {
                topModelessQueue.Enqueue(Tuple.Create(tag, openAction));
            }
        }

        /// <summary>
        /// Each call advances the queue by at most one step, so this must be called repeatedly.
        /// With "a" and "b" queued, one call opens "a"; once "a" is hidden elsewhere, the next call
        /// clears it and opens "b".
        /// </summary>
        public void UpdateTopModeless() {
            // A popup counts as closed when its GameObject is deactivated, whatever code
            // deactivates it.
            if (topModelessQueueCurrent != null && !topModelessQueueCurrent.activeSelf) {
                topModelessQueueCurrent = null;
                topModelessQueueCurrentTag = null;
            }

            if (topModelessQueue.Count > 0 && topModelessQueueCurrent == null) {
                var item = topModelessQueue.Dequeue();
                var go = item.Item2();
                // When the action returns null, the entry has already been dequeued and is
                // dropped; the next entry waits for the following call.
                if (go != null) {
                    topModelessQueueCurrentTag = item.Item1;
                    topModelessQueueCurrent = go;
                }
            }
        }

        public void OpenModelessMessage(string caption, string text) {
            // Turning the message off before on makes it run its enable handling again even if it
            // was already showing, and the new caption and text replace the old ones.
            modelessMessage.gameObject.SetActive(false);
            modelessMessage.gameObject.SetActive(true);
            modelessMessage.transform.FindChild("Box/Texts/Caption").GetComponent<Text>().text = caption;
            modelessMessage.transform.FindChild("Box/Texts/Text").GetComponent<Text>().text = text;
        }
    }
}
