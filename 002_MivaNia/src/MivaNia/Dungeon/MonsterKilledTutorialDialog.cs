/*
 * Shows the gold and XP gained after a kill. Its Animator pauses at WaitForTapCallback until the
 * player taps after the guard delay, which resumes the animation, and EndCallback hides the
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.Dungeon {
    public class MonsterKilledTutorialDialog : DialogBase {
        public Button bgButton;
        public Text xpAmount;
        public Text goldAmount;

        Animator animator;
        System.Action onTapReceived;
        float waitForTapCallbackTime;

        void Awake() {
            this.animator = this.GetComponent<Animator>();
            this.bgButton.onClick.AddListener(this.ButtonClicked);
        }

        void OnEnable() {
            this.onTapReceived = null;
        }

        public void Open(int goldBonus, int xpBonus) {
            this.gameObject.SetActive(true);
            // Amounts get a leading plus, so a bonus of 25 reads "+25".
            this.goldAmount.text = "+" + goldBonus;
            this.xpAmount.text = "+" + xpBonus;
        }

        void ButtonClicked() {
            if (this.onTapReceived != null && Time.time > this.waitForTapCallbackTime + MivaNia.Util.UnitySingleton<Main>.Instance.GameConfig.Ivariables.prevent_dialog_closing_delay) {
                this.onTapReceived();
                this.onTapReceived = null;
            }
        }

        public void WaitForTapCallback() {
            this.animator.speed = 0f;
            this.waitForTapCallbackTime = Time.time;
            // The tap handler acts only while this callback is set and clears it after one use.
            // Taps outside a pause, or a second tap, do nothing.
            this.onTapReceived = () => { this.animator.speed = 1f; };
        }

        public void EndCallback() {
            this.gameObject.SetActive(false);
        }
    }
}
