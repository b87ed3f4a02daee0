/*
 * Shows one buff in the top HUD: an icon, an optional "+value" label, and a slider with the ticks
 * remaining out of the total.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.Dungeon
{
	// Prefab used to show all buffs in the UI
	public class TopHUDBuffItem : MonoBehaviour
	{
		#region Editor settings
	    public Image icon;
	    public Text valueText;
	    public Slider ticksSlider;
	    public Text ticksLeftText;
	    #endregion

	    public void SetIcon(Sprite sprite)
	    {
	        icon.sprite = sprite;
	    }

	    public void SetValue(int v)
	    {
	        // Values of zero or below hide the label; for example, 3 shows "+3".
	        if (v > 0)
	        {
	            valueText.gameObject.SetActive(true);
	            valueText.text = "+" + v;
	        }
	        else
	        {
	            valueText.gameObject.SetActive(false);
	        }
	    }

	    public void SetTicks(int ticksLeft, int ticksTotal)
	    {
	        ticksSlider.maxValue = ticksTotal;
	        ticksSlider.value = ticksLeft;
	        ticksLeftText.text = ticksLeft.ToString();
	    }
	}
}
