/*
 * Gates trait upgrades on the gold-cost table from the garage engine. Show stores both engines and
 * the completion callback, then enables only the buttons whose trait has a cost. A click rechecks
 * the current progress in SelectTrait and opens the confirm dialog. Confirming starts the Upgrade
 * coroutine, which sends the request, applies the returned player state and closes the dialog.
 * Show must run before any trait click, because SelectTrait and Upgrade read the fields it sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TorvaRio.Debug;

namespace MivaNia.MetaGame
{
    using Engine;
    using Messages;
    using Network;
    using Util;

    /// <summary>
    /// Lets the player pick the trait of the selected hero to upgrade. A trait's button opens
    /// the confirm dialog with its gold cost and time; confirming sends C2S_UpgradeHero and ends
    /// with onDone. Closing without an upgrade hides the dialog and runs OnHide.
    /// </summary>
    public class TraitUpgradeSelectionDialog : MonoBehaviour
    {
        private static ILogger _log;
        private static ILogger log {
            // Built on first use and named after the declaring type, so every instance shares one
            // logger.
            get { return _log ?? (_log = Dbg.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)); }
        }

        public Button strengthButton;
        public Button agilityButton;
        public Button brainsButton;
        public Button background;
        public UpgradeTraitConfirmDialog confirmDialog;

        public Action OnHide;

        IGameEngine gameEngine;
        IHeroGarageEngine garageEngine;
        Action onDone;

        void Awake()
        {
            strengthButton.onClick.AddListener(() => SelectTrait(LevelUpTrait.strength));
            agilityButton.onClick.AddListener(() => SelectTrait(LevelUpTrait.agility));
            brainsButton.onClick.AddListener(() => SelectTrait(LevelUpTrait.brains));
            background.onClick.AddListener(Hide);
            // Starts hidden once the listeners are attached; only Show makes it visible.
            gameObject.SetActive(false);
        }

        public void Show(IGameEngine gameEngine, IHeroGarageEngine garageEngine, Action onDone)
        {
            this.gameEngine = gameEngine;
            this.garageEngine = garageEngine;
            this.onDone = onDone;

            // A trait missing from the cost table gets a disabled button; for example, a table
            // holding only strength leaves agility and brains greyed out.
            var costs = garageEngine.GetUpgradeGoldCosts(garageEngine.HeroProgress);
            strengthButton.interactable = costs.ContainsKey(LevelUpTrait.strength);
            agilityButton.interactable = costs.ContainsKey(LevelUpTrait.agility);
            brainsButton.interactable = costs.ContainsKey(LevelUpTrait.brains);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            if (OnHide != null) {
                OnHide();
            }
        }

        void SelectTrait(LevelUpTrait trait)
        {
            var progress = garageEngine.HeroProgress;
            var goldCosts = garageEngine.GetUpgradeGoldCosts(progress);
            // Costs are read again from the current progress rather than reused from Show; if
            // CanUpgradeTrait refuses or the trait has no cost, the click does nothing.
            if (!garageEngine.CanUpgradeTrait() || !goldCosts.ContainsKey(trait)) {
                return;
            }
            // Brains is the fall-through for any trait other than strength or agility.
            int value = trait == LevelUpTrait.strength ? progress.strength : trait == LevelUpTrait.agility ? progress.agility : progress.brains;
            // The affordability flag compares gold with the cost; for example, 90 gold against a
            // cost of 100 gives false. The lambda keeps the progress object read here.
            confirmDialog.Show(trait, value, gameEngine.Config.Ivariables.max_trait_value, goldCosts[trait],
                garageEngine.GetUpgradeTimes(progress)[trait], garageEngine.PlayerData.gold >= goldCosts[trait],
                () => StartCoroutine(Upgrade(progress.id, trait)), null);
        }

        IEnumerator Upgrade(string heroId, LevelUpTrait trait)
        {
            var request = GameAPI.Instance.UpgradeHero(new C2S_UpgradeHero {
                action = new HeroStatsUpgradeAction { id = heroId, trait = trait }
            });
            // Resumes only after the request has recorded success or failure.
            yield return request.Start();
            var response = request.Response;
            if (response.Ok) {
                // On success, the server clock offset and the player state are refreshed from the
                // reply before tracking.
                ClientTimeUtils.UpdateServerTimeDifference(response.Value.server_time);
                gameEngine.UpdatePlayer(response.Value.player);
                Tracking.Instance.Track("trait_upgrade", "hero_id", heroId, "trait", trait.ToString());
            } else {
                log.Warning("UpgradeHero request failed for {0}", heroId);
            }
            // Runs after success and failure alike. It hides without calling OnHide, so only
            // onDone marks the end of an upgrade.
            gameObject.SetActive(false);
            if (onDone != null) {
                onDone();
            }
        }
    }
}
