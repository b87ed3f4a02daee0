/*
 * One console row: a text plus a fixed set of extra slots, each with "Icon/Image" and "Text"
 * children. The Set overloads write the text, fill the first one or two slots through SetExtra and
 * hide the rest. CopyFrom duplicates another row's visible content so that ConsoleView can shift
 * rows down.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TorvaRio.Math;
using MivaNia.Util;

namespace MivaNia.Dungeon
{
	public class ConsoleItem : MonoBehaviour
	{
		public Sprite iconGold;
		public Sprite iconXP;
		public Sprite iconEnergy;
		public Sprite iconAmmo1;
		public Sprite iconAmmo2;
		public Sprite iconAmmo3;
		public Sprite iconAmmo4;
		public Sprite iconHP;
		public Sprite iconStrength;
		public Sprite iconAgility;
		public Sprite iconBrains;

		public Sprite iconDamageToHero;
		public Sprite iconDamageHeroToMonster;
		public Sprite iconDamageMonsterToMonster;

		public Text text;

		public GameObject[] extraItems;

		public void CopyFrom (ConsoleItem src)
		{
			text.text = src.text.text;

			// The source row must have at least as many extra slots as this one, since both arrays
			// are read with this row's length.
			for (int i = 0; i < extraItems.Length; i++) {
				if (src.extraItems [i].activeSelf) {
					extraItems [i].SetActive (true);
					// Only the sprite and text of active slots are copied; inactive slots are
					// simply hidden.
					extraItems [i].transform.FindChild ("Icon/Image").GetComponent<Image> ().sprite = src.extraItems [i].transform.FindChild ("Icon/Image").GetComponent<Image> ().sprite;
					extraItems [i].transform.FindChild ("Text").GetComponent<Text> ().text = src.extraItems [i].transform.FindChild ("Text").GetComponent<Text> ().text;
				} else {
					extraItems [i].SetActive (false);
				}
			}
		}

		public void Set (string str) {
			text.text = str;

			for (int i = 0; i < extraItems.Length; i++) {
				extraItems [i].SetActive (false);
			}
		}

		public void Set (string str, ConsoleExtraItem extra1) {
			text.text = str;
			// The extra item must not be null, because SetExtra reads its type.
			SetExtra (0, extra1);

			for (int i = 1; i < extraItems.Length; i++) {
				extraItems [i].SetActive (false);
			}
		}

		public void Set (string str, ConsoleExtraItem extra1, ConsoleExtraItem extra2) {
			text.text = str;
			SetExtra (0, extra1);
			SetExtra (1, extra2);

			for (int i = 2; i < extraItems.Length; i++) {
				extraItems [i].SetActive (false);
			}
		}

		private void SetExtra (int i, ConsoleExtraItem extra)
		{
			Sprite icon = null;
			string str = null;

			// Each type selects an icon and a localized format string; the four ammo types share
			// one string and the three stats share the buff string.
			switch (extra.type) {
			case ConsoleExtra.Gold:
				icon = iconGold;
				str = L10N.GetText ("console.gold");
				break;
			case ConsoleExtra.XP:
				icon = iconXP;
				str = L10N.GetText ("console.xp");
				break;
			case ConsoleExtra.HP:
				icon = iconHP;
				str = L10N.GetText ("console.hp");
				break;
			case ConsoleExtra.DamageToHero:
				icon = iconDamageToHero;
				str = L10N.GetText ("console.damage_to_hero");
				break;
			case ConsoleExtra.DamageFromHero:
				icon = iconDamageHeroToMonster;
				str = L10N.GetText ("console.damage_from_hero");
				break;
			case ConsoleExtra.DamageFromMonster:
				icon = iconDamageMonsterToMonster;
				str = L10N.GetText ("console.damage_from_monster");
				break;
			case ConsoleExtra.Energy:
				icon = iconEnergy;
				str = L10N.GetText ("console.energy");
				break;
			case ConsoleExtra.Ammo1:
				icon = iconAmmo1;
				str = L10N.GetText ("console.ammo");
				break;
			case ConsoleExtra.Arrow1:
				icon = iconAmmo2;
				str = L10N.GetText ("console.ammo");
				break;
			case ConsoleExtra.Arrow2:
				icon = iconAmmo3;
				str = L10N.GetText ("console.ammo");
				break;
			case ConsoleExtra.Syrup:
				icon = iconAmmo4;
				str = L10N.GetText ("console.ammo");
				break;
			case ConsoleExtra.Strength:
				icon = iconStrength;
				str = L10N.GetText ("console.buff");
				break;
			case ConsoleExtra.Agility:
				icon = iconAgility;
				str = L10N.GetText ("console.buff");
				break;
			case ConsoleExtra.Brains:
				icon = iconBrains;
				str = L10N.GetText ("console.buff");
				break;
			// An unrecognised type hides the slot and leaves its previous icon and text in place.
			default:
				extraItems [i].SetActive (false);
				return;
			}

			// If param2 is set, both parameters are formatted in; if only param1 is set, just that
			// one; if neither, the localized string is used as is. For example, a format "+{0}"
			// with param1 "5" gives "+5".
			if (!string.IsNullOrEmpty (extra.param2)) {
				str = String.Format (str, extra.param1, extra.param2);
			} else if (!string.IsNullOrEmpty (extra.param1)) {
				str = String.Format (str, extra.param1);
			}

			extraItems [i].transform.FindChild ("Icon/Image").GetComponent<Image> ().sprite = icon;
			extraItems [i].transform.FindChild ("Text").GetComponent<Text> ().text = str;
			// The slot is activated only after its icon and text are written.
			extraItems [i].SetActive (true);
		}
	}
}
