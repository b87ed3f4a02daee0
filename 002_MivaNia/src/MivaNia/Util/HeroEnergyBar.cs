/*
 * Shows a hero's energy as a slider with a symbol and a number; Setup fills in the values, and the
 * other methods pick which parts are visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.Util
{
	public class HeroEnergyBar : MonoBehaviour
	{
		public Slider slider;
		public Image symbol;
		public Text number;

		public void Setup(int amount, int maxAmount)
		{
			number.text = amount.ToString ();
			slider.minValue = 0f;
			// The slider spans 0 to maxAmount, so 3 of 5 gives a normalized value of 0.6.
			slider.maxValue = maxAmount;
			slider.value = amount;
		}

		public void ShowSlider ()
		{
			slider.gameObject.SetActive (true);
			symbol.gameObject.SetActive (false);
			number.gameObject.SetActive (false);
		}

		public void ShowAll ()
		{
			slider.gameObject.SetActive (true);
			symbol.gameObject.SetActive (true);
			number.gameObject.SetActive (true);
		}

		public void Hide()
		{
			slider.gameObject.SetActive (false);
			symbol.gameObject.SetActive (false);
			number.gameObject.SetActive (false);
		}
	}
}
