/*
 * Shows how many of a soul circle's souls are collected, using eight slots, seven for monster
 * races and one for the boss. Each slot shows as empty, open or full, and a completion percentage
 * comes from the player data.
 */
using UnityEngine;
using UnityEngine.UI;
using MivaNia.Util;
using MivaNia.Engine;
using MivaNia.Messages;

namespace MivaNia.MetaGame
{
	/// <summary>
	/// One slot's three images, of which SetupSlot shows exactly one.
	/// </summary>
	[System.Serializable]
	public class SoulIconSlot
	{
		public Image slot;
		public Image slotOpen;
		public Image slotFull;
	}

	public class SoulIcon :
		UnitySingleton<SoulIcon>
	{
		public SoulIconSlot[] slots;
		public Text percentage;

		public void Setup(IPlayerData playerData, ISoulCircleConfig circleConfig)
		{
			var data = playerData.GetCircleData(circleConfig.area);

			SetupSlot(0, circleConfig.monster1_count, data.SoulsCollected(circleConfig.monster1_race));
			SetupSlot(1, circleConfig.monster2_count, data.SoulsCollected(circleConfig.monster2_race));
			SetupSlot(2, circleConfig.monster3_count, data.SoulsCollected(circleConfig.monster3_race));
			SetupSlot(3, circleConfig.monster4_count, data.SoulsCollected(circleConfig.monster4_race));
			SetupSlot(4, circleConfig.monster5_count, data.SoulsCollected(circleConfig.monster5_race));
			SetupSlot(5, circleConfig.monster6_count, data.SoulsCollected(circleConfig.monster6_race));
			SetupSlot(6, circleConfig.monster7_count, data.SoulsCollected(circleConfig.monster7_race));
			// The boss slot needs a single soul.
			SetupSlot(7, 1, data.SoulsCollected(circleConfig.boss));
			percentage.text = playerData.CompletionPercentage(circleConfig).ToString();
		}

		void SetupSlot(int idx, int required, int collected)
		{
			slots[idx].slot.gameObject.SetActive(false);
			slots[idx].slotOpen.gameObject.SetActive(false);
			slots[idx].slotFull.gameObject.SetActive(false);

			// With required 5 and collected 3 the open image shows; collected 0 always shows the
			// empty one, even when required is 0.
			if (collected == 0)
				slots[idx].slot.gameObject.SetActive(true);
			else if (collected >= required)
				slots[idx].slotFull.gameObject.SetActive(true);
			else
				slots[idx].slotOpen.gameObject.SetActive(true);
		}
	}
}
