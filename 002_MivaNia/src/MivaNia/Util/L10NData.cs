/*
 * Holds one locale's key-to-text table, built from a server message or from a ready dictionary.
 * Both data constructors go through InitFromDict, which resolves $name$ references to other keys
 * and turns literal backslash-n pairs into newlines before storing. ReverseTexts derives a copy
 * under the FAKE locale with every text reversed, while keeping {n} placeholders and angle-bracket
 * tags readable. TryGet and SelectFromLocalizationsWhere only read the stored table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

using TorvaRio.Debug;

using MivaNia.Messages;

namespace MivaNia.Util {
	
	public class L10NData {

		public const string FakeLocale = "FAKE";

		private static ILogger _log;
		private static ILogger log {
			get {
				return _log ?? (_log = Dbg.GetLogger (MethodBase.GetCurrentMethod().DeclaringType.Name));
			}
		}
		
		public string Hash { get; set; }
		public string Locale { get; private set; }

		public bool TryGet (string key, out string result) {
			result = key;
			return localizations.TryGetValue (key, out result);
		}


		readonly Dictionary<string, string> localizations = new Dictionary<string, string> ();

		public L10NData (string locale) {
			// Hash starts out equal to the locale; the message constructor then replaces it with
			// msg.hash.
			Hash = locale;
			Locale = locale;
		}
		
		public L10NData (S2C_L10N msg)
			: this (msg.locale) {

				var loc = new Dictionary<string, string> (msg.data.Count);
				foreach (var v in msg.data) {
					// The first value for a repeated key is kept; later values are logged and
					// dropped, so the later Add cannot throw.
					if (loc.ContainsKey (v.key)) {
						log.Error ("Duplicate localization key: " + v.key);
					} else {
						loc.Add (v.key, v.value);
					}
				}
				Hash = msg.hash;
				
				InitFromDict (loc);
			}
		
		public L10NData (string locale, Dictionary<string, string> data)
			: this (locale) {
				
				InitFromDict (data);
			}

		
		public L10NData ReverseTexts () {

			var reversedTexts = new Dictionary<string, string> ();
			foreach (var v in localizations) {
				var reversed = new string (v.Value.Reverse ().ToArray ());
				
				if (reversed.Contains ("{"))
					reversed = Regex.Replace (reversed, @"(}([0-9]+){)", "{$2}");

				if (reversed.Contains ("<"))
					reversed = Regex.Replace (reversed, @"(>([^<]+)<)([^<]*)(>([^<]+)<)", delegate (Match m) {
						return new string (m.Groups[4].Value.Reverse().ToArray()) + m.Groups[3] + new string (m.Groups[1].Value.Reverse().ToArray());
					} );

				reversedTexts[v.Key] = reversed;
			}

			return new L10NData (FakeLocale, reversedTexts);
		}
		
		public IEnumerable<KeyValuePair<string, string>> SelectFromLocalizationsWhere (Func<KeyValuePair<string, string>, bool> p) {
			return localizations.Where (p);
		}

		void InitFromDict (Dictionary<string, string> data) {

			foreach (var v in SubstituteVariables (data)) {
				// Dictionary.Add throws on a duplicate key, so this must run only once per
				// instance, on the empty table; each constructor calls it at most once.
				localizations.Add (v.Key, v.Value);
			}
		}

		Dictionary<string, string> SubstituteVariables (Dictionary<string, string> data) {

			var updatedLoc = new Dictionary<string, string> (data.Count);
			foreach (var key in data.Keys) {
				
				// Each value is resolved against the raw input data, so the substituted values are
				// taken as written, without their own $name$ references resolved.
				var val = SubstituteVariables (data, key, data[key]);

				// Converts the two-character sequence backslash-n stored in the source text into a
				// real newline.
				if (val.Contains ("\\n"))
					val = val.Replace ("\\n", "\n");

				updatedLoc [key] = val;
			}

			return updatedLoc;
		}

		string SubstituteVariables (Dictionary<string, string> data, string key, string val) {

			// Matches $name$ with no whitespace inside, taking the shortest span; for example, Hi
			// $hero$ with hero set to Mia becomes Hi Mia.
			var match = Regex.Match (val, "\\$(\\S+?)\\$");
			while (match != null && match.Success) {

				var varName = match.Groups[1].Value;

				if (data.ContainsKey (varName)) {
				
					var varVal = data[varName];
					var varFullName = "$" + varName + "$";
					
					// Replace swaps every occurrence of this placeholder at once.
					val = val.Replace (varFullName, varVal);

					// NextMatch keeps scanning the original text, not the updated val, so later
					// matches come from the unreplaced string.
					match = match.NextMatch ();

				} else {
					log.Error ("Localization for key: {0} in locale: {1} missing variable: {2}", key, Locale, varName);
					// On the first unknown variable the loop stops and any placeholders still left
					// stay in the text as written.
					break;
				}
			}

			return val;
		}
	}
}
