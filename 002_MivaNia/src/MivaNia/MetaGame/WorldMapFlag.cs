/*
 * Shows a map marker with a count of tombstones, camps or both. It finds its three child flags by
 * path on the first Setup call and hides all of them. It then activates the combo flag when both
 * counts are positive, or else a single flag when only one is positive.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.MetaGame
{
    public class WorldMapFlag : MonoBehaviour
    {
        private int tombstones = 0;
        private int camps = 0;
        
        private RectTransform tombstoneFlag;
        private RectTransform campFlag;
        private RectTransform comboFlag;

        public void Setup(int numTombstones, int numCamps)
        {
            // The ?? keeps the child found on the first call, so later Setup calls skip the
            // lookup.
            tombstoneFlag = tombstoneFlag ?? transform.FindChild("tombstone_flag").GetComponent<RectTransform>();
            campFlag = campFlag ?? transform.FindChild("camp_flag").GetComponent<RectTransform>();
            comboFlag = comboFlag ?? transform.FindChild("combo_flag").GetComponent<RectTransform>();

            tombstones = numTombstones;
            camps = numCamps;
            
            tombstoneFlag.gameObject.SetActive(false);
            campFlag.gameObject.SetActive(false);
            comboFlag.gameObject.SetActive(false);

            // Example: 2 tombstones and 0 camps shows only the tombstone flag reading "2". With
            // both counts zero or negative, every flag stays hidden.
            if (tombstones > 0 && camps > 0)
            {
                comboFlag.gameObject.SetActive(true);
                comboFlag.FindChild("camp_flag/number").GetComponent<Text>().text = camps.ToString();
                comboFlag.FindChild("tombstone_flag/number").GetComponent<Text>().text = tombstones.ToString();
            }
            else if (tombstones > 0)
            {
                tombstoneFlag.gameObject.SetActive(true);
				tombstoneFlag.FindChild("number").GetComponent<Text>().text = tombstones.ToString();
            }
            else if (camps > 0)
            {
                campFlag.gameObject.SetActive(true);
				campFlag.FindChild("number").GetComponent<Text>().text = camps.ToString();
            }
        }
    }
}
