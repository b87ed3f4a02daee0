/*
 * Forwards every console message, with up to two extra items, to each attached ConsoleView so all
 * views show the same log. The static Extra helpers build those items from integers turned into
 * strings.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TorvaRio.Math;
using MivaNia.Util;

namespace MivaNia.Dungeon
{
	public class Console : MonoBehaviour
	{
		// array of 2+ consoleviews
		public ConsoleView[] consoleViews;

		public void Add (string text)
		{
			foreach (var consoleView in consoleViews) {
				consoleView.Add (text);
			}
		}

		public void Add (string text, ConsoleExtraItem extra)
		{
			foreach (var consoleView in consoleViews) {
				consoleView.Add (text, extra);
			}
		}

		public void Add (string text, ConsoleExtraItem extra1, ConsoleExtraItem extra2)
		{
			foreach (var consoleView in consoleViews) {
				consoleView.Add (text, extra1, extra2);
			}
		}

		public void Clear ()
		{
			foreach (var consoleView in consoleViews) {
				consoleView.Clear ();
			}
		}

		/// <summary>
		/// The integer is stored as text, and ConsoleItem later inserts it into a localized format
		/// string.
		/// </summary>
		public static ConsoleExtraItem Extra (ConsoleExtra type, int param1)
		{
			return new ConsoleExtraItem (type, param1.ToString ());
		}

		public static ConsoleExtraItem Extra (ConsoleExtra type, int param1, int param2)
		{
			return new ConsoleExtraItem (type, param1.ToString (), param2.ToString ());
		}
	}

	public class ConsoleExtraItem
	{
		public ConsoleExtra type;
		public string param1;
		public string param2;

		/// <summary>
		/// Leaving param2 null makes ConsoleItem format the text with param1 alone.
		/// </summary>
		public ConsoleExtraItem (ConsoleExtra type, string param1) : this (type, param1, null)
		{
		}

		public ConsoleExtraItem (ConsoleExtra type, string param1, string param2)
		{
			this.type = type;
			this.param1 = param1;
			this.param2 = param2;
		}
	}

}
