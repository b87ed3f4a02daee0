/*
 * Shows a tutorial dialog that closes on a background tap once a guard delay has passed since
 * Open. The dismiss action runs at most once, and it is dropped if the object is disabled first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.Dungeon {
    public class ModalTutorialDialog : DialogBase {
        public float preventDialogClosingDelayExtra = 0.0f;
        public Button bgButton;

        System.Action onDismissAction;
        float openTime;

        void Awake() {
            this.bgButton.onClick.AddListener(this.ButtonClicked);
        }

        void OnDisable() {
            this.onDismissAction = null;
        }

        public void Open(System.Action onDismissAction) {
            this.onDismissAction = onDismissAction;
            gameObject.SetActive(true);
            this.openTime = Time.time;
        }

        void ButtonClicked() {
            // The delay is this dialog's extra plus the shared config value. With an extra of 0.5
            // and a config value of 1.0, taps within 1.5 s of Open are ignored.
            if (Time.time > this.openTime + this.preventDialogClosingDelayExtra + MivaNia.Util.UnitySingleton<Main>.Instance.GameConfig.Ivariables.prevent_dialog_closing_delay) {
                if (this.onDismissAction != null) {
                    this.onDismissAction();
                }
                this.onDismissAction = null;
                this.gameObject.SetActive(false);
            }
        }
    }
}
