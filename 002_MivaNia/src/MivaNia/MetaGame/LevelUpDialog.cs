/*
 * Shows a level-up dialog with the hero icon, the new level and the HP gained over the previous
 * level. Show stores the engine, level, hero and dismiss callback, then fills and positions the
 * dialog. A click closes it only after the configured dialog-closing delay plus extraClosingDelay
 * have passed since Show. Drags on the dialog are consumed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;

using MivaNia.Util;

namespace MivaNia.MetaGame
{
    using MivaNia;
    using MivaNia.Engine;
    using MivaNia.MetaGame;
    using MivaNia.Messages;

    public class LevelUpDialog : MonoBehaviour, IDragHandler, IPointerClickHandler, IEventSystemHandler
    {
        public Text title;
        public Text hpText;
        public Text hpUpgrade;
        public Text level;

        public HeroIcon heroIcon;

        private IGameEngine gameEngine;
        private int newLevel;
        private string heroId;
        private System.Action onComplete;
        private float displayTime;

        public float extraClosingDelay = 3.0f;

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            // Marks the drag as used, so a drag that starts on the dialog is not treated as
            // handled by anything else.
            eventData.Use();
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // Example: with a configured delay of 1 and the default extra 3, clicks in the first 4
            // seconds after Show are ignored.
            if(Time.time > displayTime + Main.Instance.GameConfig.Ivariables.prevent_dialog_closing_delay + extraClosingDelay)
            {
                if(onComplete != null)
                {
                    // Called before Hide, because Hide clears onComplete.
                    onComplete();
                }
                Hide();
            }
        }

        public void Show(IGameEngine gameEngine, int level, string heroId, System.Action onDismiss)
        {
            // The fields are set before Setup runs, because Setup reads gameEngine, newLevel and
            // heroId.
            displayTime = Time.time;
            onComplete = onDismiss;
            this.gameEngine = gameEngine;
            newLevel = level;
            this.heroId = heroId;
            gameObject.Show();
            Setup();
            // Places the dialog below the top bar through the shared layout in MetaGameUI.
            MetaGameUI.Instance.PositionChild(transform);
        }

        public void Hide()
        {
            // Dropping the references means a stale callback cannot fire after the dialog is gone.
            gameEngine = null;
            onComplete = null;
            gameObject.Hide();
        }

        void Awake()
        {
            // Starts hidden until Show is called.
            Hide();
        }

        private void Setup()
        {
            var playerLevels = gameEngine.Config.Ilevels.ToList();
            // Levels are listed from level 1 at index 0, so newLevel needs at least 2; the shown
            // gain is the HP difference between the level before and newLevel.
            IPlayerLevelConfig currentLevel = playerLevels[newLevel - 2];
            IPlayerLevelConfig newLevelConfig = playerLevels[newLevel - 1];

            // Title and description come from the localisation table; only the numbers are
            // computed here.
            title.text = L10N.GetText("levelup.title");
            hpText.text = L10N.GetText("levelup.desc");
            hpUpgrade.text = (newLevelConfig.hp - currentLevel.hp).ToString();
            level.text = newLevel.ToString();

            heroIcon.HeroId = heroId;
        }
    }
}
