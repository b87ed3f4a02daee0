/*
 * Fills the sibling UI Text from the localization table. It does this when the component is
 * enabled, and again whenever localizations change while the object is active in the hierarchy.
 * Until localizations are available, the text is left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.Util {

    [RequireComponent(typeof(Text))]
    public class SetTextFromL10N : MonoBehaviour, IL10NChangedHandler
    {
        public string key;

        void IL10NChangedHandler.LocalizationsChanged() {
            if (gameObject.activeInHierarchy) {
                Refresh ();
            }
        }

        void OnEnable () {
            Refresh ();
        }

        /// <summary>
        /// An empty key shows a placeholder. A key missing from the table is shown as-is, so
        /// untranslated labels stay readable. Otherwise the localized string is shown.
        /// </summary>
        void Refresh() {
            if (UnitySingleton<L10N>.Instance.LocalizationsAvailable) {
                if (string.IsNullOrEmpty(key)) {
                    GetComponent<Text>().text = "MISSING KEY";
                } else if (!L10N.ContainsKey(key)) {
                    GetComponent<Text>().text = key;
                } else {
                    GetComponent<Text>().text = L10N.GetText(key);
                }
            }
        }
    }
}
