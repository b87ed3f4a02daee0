using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using TorvaRio.Debug;

using MivaNia.Engine;
using MivaNia.Messages;
using MivaNia.Network;

namespace MivaNia.Util
{
    /// <summary>
    /// The game's texts. Once the config is known it asks the server for the texts of the
    /// device's locale (or English, or the first locale the config lists) and tells every active
    /// IL10NChangedHandler; a config whose hash for that locale differs loads them again. Before
    /// the texts arrive, and for an unknown key, GetText gives the key itself.
    /// </summary>
    public class L10N : UnitySingleton<L10N>, IGameEventHandler
    {
        public const string DefaultLocale = "en";

        private static ILogger _log;
        private static ILogger log {
            get { return _log ?? (_log = Dbg.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)); }
        }

        L10NData data;
        Coroutine loading;

        public bool LocalizationsAvailable { get { return data != null; } }

        void Start()
        {
            loading = StartCoroutine(LoadWhenConfigKnown());
        }

        /// <summary>
        /// Main's event loop starts only once the texts are here, so the first load waits for the
        /// config Main takes from the auth reply rather than for its event.
        /// </summary>
        IEnumerator LoadWhenConfigKnown()
        {
            while (UnitySingleton<Main>.Instance.GameConfig == null) {
                yield return null;
            }
            yield return Load(UnitySingleton<Main>.Instance.GameConfig);
        }

        public void HandleEvent(GameConfigUpdatedEvent eventData)
        {
            var locale = ChooseLocale(eventData.Config);
            var entry = eventData.Config.Ilocalizations.FirstOrDefault(l => l.locale == locale);
            if (data != null && data.Locale == locale && (entry == null || entry.hash == data.Hash)) {
                return;
            }
            if (loading != null) {
                StopCoroutine(loading);
            }
            loading = StartCoroutine(Load(eventData.Config));
        }

        IEnumerator Load(IGameConfig config)
        {
            var locale = ChooseLocale(config);
            while (true) {
                var request = GameAPI.Instance.L10N(new C2S_L10N { locale = locale });
                yield return request.Start();
                var response = request.Response;
                if (response.Ok) {
                    data = new L10NData(response.Value);
                    break;
                }
                log.Warning("L10N request for {0} failed, retrying", locale);
                yield return GameAPI.Instance.WaitAfterRequestFailed();
            }
            loading = null;
            foreach (var handler in FindObjectsOfType<MonoBehaviour>().OfType<IL10NChangedHandler>()) {
                handler.LocalizationsChanged();
            }
        }

        static string ChooseLocale(IGameConfig config)
        {
            var locales = config.Ilocalizations.Select(l => l.locale).ToList();
            var device = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            if (locales.Contains(device)) {
                return device;
            }
            return locales.Contains(DefaultLocale) || locales.Count == 0 ? DefaultLocale : locales[0];
        }

        /// <summary>
        /// The locale of the loaded texts; before they arrive, the one the device would ask for.
        /// </summary>
        public static string GetCurrentLocale()
        {
            var l10n = Instance;
            if (l10n != null && l10n.data != null) {
                return l10n.data.Locale;
            }
            var config = UnitySingleton<Main>.Instance.GameConfig;
            return config != null ? ChooseLocale(config) : DefaultLocale;
        }

        public static string GetText(string key, params object[] args)
        {
            string text;
            if (!TryGet(key, out text)) {
                return key;
            }
            return args.Length > 0 ? string.Format(text, args) : text;
        }

        public static bool ContainsKey(string key)
        {
            string text;
            return TryGet(key, out text);
        }

        public static bool TryGet(string key, out string text)
        {
            var l10n = Instance;
            if (key == null || l10n == null || l10n.data == null) {
                text = null;
                return false;
            }
            return l10n.data.TryGet(key, out text);
        }

        public static IEnumerable<KeyValuePair<string, string>> SelectFromLocalizationsWhere(Func<KeyValuePair<string, string>, bool> predicate)
        {
            var l10n = Instance;
            if (l10n == null || l10n.data == null) {
                return Enumerable.Empty<KeyValuePair<string, string>>();
            }
            return l10n.data.SelectFromLocalizationsWhere(predicate);
        }
    }
}
