/*
 * Drives the top HUD of a dungeon floor: the floor number, animated gold, XP and completion
 * counters, the compass, map and chest indicators, and a row of buff icons. Init snaps the
 * counters to the hero's current values, resets the all-explored notification, then runs Refresh
 * and RefreshSpells. Later Set* calls start counter animations, which Update writes to the text
 * each frame while Refresh leaves animating counters alone. Buff icons are clones of a hidden
 * template: Awake builds the stat and effect icons, and spell icons are pooled on demand. Refresh
 * only updates spells that RefreshSpells has already put in activeSpellBuffDict.
 */
using Dbg = TorvaRio.Debug.Dbg;

using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using MivaNia.Util;
using DarkTonic.MasterAudio;
using TorvaRio.Math;

namespace MivaNia.Dungeon
{
	// Controller for the top hud showing info about the current floor
	public class TopHUD : UnitySingleton<TopHUD>
	{
		#region Constants
		/// <summary>
		/// Indices into statBuffItems. Awake creates the items in this 0, 1, 2 order, so these
		/// values must keep matching it.
		/// </summary>
		const int StrengthBuff = 0;
		const int AgilityBuff = 1;
		const int BrainsBuff = 2;

		/// <summary>
		/// Indices into effectBuffItems, matching the array order in Awake. Freeze and Revenge Rage
		/// sit at 4 and 5, have no constant, and are reached as SupersizeBuff + 1 and SupersizeBuff
		/// + 2.
		/// </summary>
		const int ConfusionBuff = 0;
		const int PoisonBuff = 1;
		const int InvisibilityBuff = 2;
		const int SupersizeBuff = 3;
		#endregion
		#region Editor settings
		public Button floorButton;
		public Text floorNumber;
		public Text goldAmount;
		public Text xpAmount;
		/// <summary>
		/// A counter animation lasts the distance divided by numberAnimMinVel, capped at
		/// numberAnimMaxDuration seconds; see AnimateCounter.
		/// </summary>
		public float numberAnimMaxDuration = 2.0f;
		public float numberAnimMinVel = 10.0f;
		public Compass compass;
		public Button mapButton;
		public Slider completionSlider;
		public Text completionPercentage;
		public GameObject allExploredNotification;
		public float allExploredNotificationDisplayDuration = 4.0f;
		public GameObject chestIndicator;
        /// <summary>
        /// Hidden template; every buff item is a clone placed under the template's parent.
        /// </summary>
        public GameObject buffItemPrefab;
		#endregion
		#region Fields
        TopHUDBuffItem[] statBuffItems;
        TopHUDBuffItem[] effectBuffItems;
        /// <summary>
        /// Pool of spell items. It only grows, and an inactive entry is a free slot that
        /// RefreshSpells reuses before creating another.
        /// </summary>
        List<TopHUDBuffItem> spellBuffItems;
        /// <summary>
        /// Spell items currently shown, keyed by the spell's item config id; Refresh updates only
        /// these entries.
        /// </summary>
        Dictionary<string, TopHUDBuffItem> activeSpellBuffDict;

		global::AnimatedInt goldAnim = new global::AnimatedInt(0);
		global::AnimatedInt xpAnim = new global::AnimatedInt(0);
		global::AnimatedInt completionPctAnim = new global::AnimatedInt(0);
		CanvasGroup canvasGroup;
		Animator animator;
		/// <summary>
		/// Set once the floor is fully explored, so the notification and its sound play a single
		/// time per Init.
		/// </summary>
		bool allExploredNotificationDisplayed;
		Coroutine allExploredNotificationCoroutine;
		#endregion

		void Awake()
		{
			canvasGroup = GetComponent<CanvasGroup>();
			animator = GetComponent<Animator>();

            // Deactivate the template so only its clones show; CreateBuffItem activates each clone
            // explicitly.
            buffItemPrefab.SetActive (false);

            statBuffItems = new TopHUDBuffItem[3];
            for (int i = 0; i < 3; ++i)
            {
                // The type name and icon follow the index constants: 0 is Strength, 1 is Agility,
                // anything else is Brains.
                var type = i == StrengthBuff ? "Strength" : i == AgilityBuff ? "Agility" : "Brains";
                var icon = i == StrengthBuff ? Icons.Instance.strengthIcon : i == AgilityBuff ? Icons.Instance.agilityIcon : Icons.Instance.brainsIcon;
                statBuffItems[i] = CreateBuffItem(type, icon);

                // Stat items start hidden until RefreshStatBuff sees a positive value.
                statBuffItems[i].gameObject.SetActive(false);
            }

            effectBuffItems = new TopHUDBuffItem[]
            {
                CreateBuffItem("Confusion", Icons.Instance.confusionIcon),
                CreateBuffItem("Poison", Icons.Instance.poisonIcon),
                CreateBuffItem("Invisibility", Icons.Instance.invisibilityIcon),
                CreateBuffItem("Supersize", Icons.Instance.supersizeIcon),
                CreateBuffItem("Freeze", Icons.Instance.freezeIcon),
                CreateBuffItem("Revenge Rage", Icons.Instance.rageIcon)
            };

            for (int i = 0; i < effectBuffItems.Length; ++i)
            {
                effectBuffItems[i].gameObject.SetActive(false);
            }

            spellBuffItems = new List<TopHUDBuffItem>();
            activeSpellBuffDict = new Dictionary<string, TopHUDBuffItem>();
		}

        TopHUDBuffItem CreateBuffItem(string name, Sprite icon)
        {
            var buffItemGO = GameObject.Instantiate(buffItemPrefab);
            buffItemGO.SetActive(true);
            // Parent the clone under the template's parent with worldPositionStays false, so it
            // joins the same layout as a sibling of the template.
            buffItemGO.transform.SetParent(buffItemPrefab.transform.parent, false);
            buffItemGO.name = name;

            var buffItem = buffItemGO.GetComponent<TopHUDBuffItem>();
            buffItem.SetIcon(icon);

            return buffItem;
        }

		public void Init(Stage stage)
		{
			// Snap animations
			goldAnim.Value = stage.Hero.Gold;
			xpAnim.Value = stage.Hero.XP;
			var cPct = stage.CalcCompletionPercentage();
			completionPctAnim.Value = cPct;

			// Check completion pct
			allExploredNotificationDisplayed = cPct >= 100 ? true : false;
			// Cancel a notification still waiting to play its disappear state, then put the
			// animator back in its initial state.
			if (allExploredNotificationCoroutine != null)
			{
				StopCoroutine(allExploredNotificationCoroutine);
				allExploredNotificationCoroutine = null;
			}
			animator.Play("TopHUD_AllCleared_0");

			SetVisible(true);
			Refresh(stage);

            RefreshSpells(stage);
		}

		/// <summary>
		/// Starts an animation from the currently shown value to target. With the defaults, 0 to 15
		/// takes 15 / 10 = 1.5 s, and 0 to 50 gives 5 s, capped to 2 s. Nothing starts when the
		/// value already equals target.
		/// </summary>
		void AnimateCounter(global::AnimatedInt anim, int target)
		{
			// Currently animating to the value already
			if (anim.Value == target)
			{
				anim.Value = target;
			}

			// See if we should start an animation
			if (anim.Value != target)
			{
				// Duration limit
				var d = System.Math.Min(numberAnimMaxDuration, System.Math.Abs(anim.Value - target) / numberAnimMinVel);
				anim.Animate(anim.Value, target, d);
			}
		}

		public void SetGold(int n)
		{
			AnimateCounter(goldAnim, n);
			goldAmount.text = goldAnim.Value.ToString();
		}

		public void SetXP(int n)
		{
			AnimateCounter(xpAnim, n);
			xpAmount.text = xpAnim.Value.ToString();
		}

		public void SetCompletionPct(int n)
		{
			AnimateCounter(completionPctAnim, n);
			completionPercentage.text = completionPctAnim.Value.ToString() + "%";
			completionSlider.value = completionPctAnim.Value;

			// Only the first call reaching 100 after Init shows the notification. The coroutine
			// plays the appear state, waits allExploredNotificationDisplayDuration seconds, then
			// plays the disappear state.
			if (n >= 100 && allExploredNotificationDisplayed == false)
			{
				allExploredNotificationDisplayed = true;
				allExploredNotificationCoroutine = StartCoroutine(DisplayAllExploredNotification());

                // Play special sound
                MasterAudio.PlaySoundAndForget("UIFloorExplored", 1.0f, 1.0f, variationName: "UIFloorExplored1");
			}
		}

		System.Collections.IEnumerator DisplayAllExploredNotification()
		{
			animator.Play("TopHUD_AllCleared_appear");
			yield return new WaitForSeconds(allExploredNotificationDisplayDuration);
			animator.Play("TopHUD_AllCleared_disappear");
		}

		/// <summary>
		/// Visibility is tracked through interactable, which SetVisible always sets together with
		/// alpha.
		/// </summary>
		public bool IsVisible { get { return canvasGroup.interactable; } }
		public void SetVisible(bool v)
		{
			if (v)
			{
				canvasGroup.alpha = 1.0f;
				canvasGroup.interactable = true;
		   }
		   else
		   {
				canvasGroup.alpha = 0.0f;
				canvasGroup.interactable = false;
		   }
		}

		// Updates floor number, counters that are not animating, items and buffs
        public void Refresh(Stage stage)
        {
            floorNumber.text = stage.DepthInDungeon.ToString();

            // Counters are only set directly when not animating
            if (!goldAnim.IsAnimating)
            {
                goldAmount.text = stage.Hero.Gold.ToString();
            }
            if (!xpAnim.IsAnimating)
            {
                xpAmount.text = stage.Hero.XP.ToString();
            }
            if (!completionPctAnim.IsAnimating)
            {
                completionPercentage.text = completionPctAnim.Value.ToString() + "%";
                completionSlider.value = completionPctAnim.Value;
            }

            // Special case. Don't show compass & map buttons if the player doesn't have them.
            if (stage.Hero.Items.Any(e => e.Config.speciality == Messages.ItemSpeciality.compass))
            {
                compass.gameObject.SetActive(true);
                compass.Refresh(stage.Hero.Position, stage.Map.EndPos);
            }
            else
            {
                compass.gameObject.SetActive(false);
            }

            mapButton.gameObject.SetActive(stage.Hero.Items.Any(e => e.Config.speciality == Messages.ItemSpeciality.map));

            // Same with chest found indicator
            chestIndicator.SetActive(stage.Hero.HasChest);

            // Buffs

            // Some buffs are stored as ticks and requires special attention to display correctly.
            // Others are just plain fields on the buffs class so require only a value and timeout.

            // Special buffs
            BuffUtils.FoldStrength(stage.Hero.Buffs, (v, t, max) => RefreshStatBuff(statBuffItems[StrengthBuff], v, t, max));
			// Each lambda forwards the buff's value, ticks left and total ticks to the matching
			// item, which is shown or hidden from that value.
			BuffUtils.FoldAgility(stage.Hero.Buffs, (v, t, max) => RefreshStatBuff(statBuffItems[AgilityBuff], v, t, max));
			BuffUtils.FoldBrains(stage.Hero.Buffs, (v, t, max) => RefreshStatBuff(statBuffItems[BrainsBuff], v, t, max));

            // Effect buffs
			BuffUtils.FoldConfusion(stage.Hero.Buffs, (v, t, max) => RefreshEffectBuff(effectBuffItems[ConfusionBuff], v, t, max));
			BuffUtils.FoldPoison(stage.Hero.Buffs, (v, t, max) => RefreshEffectBuff(effectBuffItems[PoisonBuff], v, t, max));
			BuffUtils.FoldInvisibility(stage.Hero.Buffs, (v, t, max) => RefreshEffectBuff(effectBuffItems[InvisibilityBuff], v, t, max));
			BuffUtils.FoldSupersize(stage.Hero.Buffs, (v, t, max) => RefreshEffectBuff(effectBuffItems[SupersizeBuff], v, t, max));
			// SupersizeBuff + 1 = 4 is the Freeze item and SupersizeBuff + 2 = 5 the Revenge Rage
			// item, following the array order in Awake.
			BuffUtils.FoldFreeze(stage.Hero.Buffs, (v, t, max) => RefreshEffectBuff(effectBuffItems[SupersizeBuff + 1], v, t, max));
			BuffUtils.FoldRevivalRage(stage.Hero.Buffs, (v, t, max) => RefreshEffectBuff(effectBuffItems[SupersizeBuff + 2], v, t, max));

            // Spells
            foreach (var kvp in activeSpellBuffDict)
            {
                // Only spells already registered by RefreshSpells are updated here. A newly cast
                // or expired spell changes the icons only after RefreshSpells runs.
                BuffUtils.FoldSpell(stage.Hero.Buffs, kvp.Key, (v, t, max) => RefreshSpellBuff(kvp.Value, v, t, max));
            }
        }

        /// <summary>
        /// Walks every magic item config and syncs spell items with the hero's buffs. An active
        /// spell keeps its item or takes a slot, and an inactive one releases its slot.
        /// </summary>
        public void RefreshSpells(Stage stage)
        {
            // Spell buffs
            foreach (var itemCfg in stage.GameConfig.Iitems)
            {
                if (itemCfg.itemclass == Messages.ItemClass.magic)
                {
                    BuffUtils.FoldSpell(stage.Hero.Buffs, itemCfg.id, (v, t, max) =>
                    {
                        if (v)
                        {
                            TopHUDBuffItem buffItem;
                            // First time this spell is seen active: take the first inactive pooled
                            // item, or clone a new one if every pooled item is in use.
                            if (!activeSpellBuffDict.TryGetValue(itemCfg.id, out buffItem))
                            {
                                // Find first unused slot otherwise create a new one
                                for (int i = 0; i < spellBuffItems.Count && buffItem == null; ++i)
                                {
                                    if (spellBuffItems[i].gameObject.activeSelf == false)
                                    {
                                        buffItem = spellBuffItems[i];
                                    }
                                }

                                if (buffItem == null)
                                {
                                    buffItem = CreateBuffItem("Spell", null);
                                    spellBuffItems.Add(buffItem);
                                }

                                buffItem.gameObject.SetActive(true);
                                buffItem.SetIcon(Icons.Instance.GetSpellIcon(itemCfg.id));
                                // Move the newly shown item to the end of the sibling order so it
                                // appears after the icons already shown.
                                buffItem.transform.SetAsLastSibling();
                                activeSpellBuffDict.Add(itemCfg.id, buffItem);
                            }

                            RefreshSpellBuff(buffItem, v, t, max);
                        }
                        else
                        {
                            // Released items are only deactivated and stay in spellBuffItems for
                            // reuse.
                            if (activeSpellBuffDict.ContainsKey(itemCfg.id))
                            {
                                activeSpellBuffDict[itemCfg.id].gameObject.SetActive(false);
                                activeSpellBuffDict.Remove(itemCfg.id);
                            }
                        }
                    });
                }
            }
        }

        void RefreshStatBuff(TopHUDBuffItem buffItem, int value, int ticksLeft, int ticksTotal)
        {
            // Stat buffs show as "+value" with a tick bar; zero or negative values hide the item.
            if (value <= 0)
            {
                buffItem.gameObject.SetActive(false);
            }
            else
            {
                buffItem.gameObject.SetActive(true);
                buffItem.SetValue(value);
                buffItem.SetTicks(ticksLeft, ticksTotal);
            }
        }

        void RefreshEffectBuff(TopHUDBuffItem buffItem, bool value, int ticksLeft, int ticksTotal)
        {
            if (!value)
            {
                buffItem.gameObject.SetActive(false);
            }
            else
            {
                buffItem.gameObject.SetActive(true);
                // Zero hides the label in TopHUDBuffItem.SetValue, so effects show only the icon
                // and ticks.
                buffItem.SetValue(0);
                buffItem.SetTicks(ticksLeft, ticksTotal);
            }
        }

        /// <summary>
        /// Leaves the active state alone; RefreshSpells decides whether a spell item is shown.
        /// </summary>
        void RefreshSpellBuff(TopHUDBuffItem buffItem, bool value, int ticksLeft, int ticksTotal)
        {
            buffItem.SetValue(0);
            buffItem.SetTicks(ticksLeft, ticksTotal);
        }

		/// <summary>
		/// While a counter animates, its text is written here each frame and Refresh skips it, so
		/// the two do not overwrite each other.
		/// </summary>
		void Update()
		{
			// Tick numbers smoothly
			if (goldAnim.IsAnimating)
			{
				goldAmount.text = goldAnim.Value.ToString();
			}
			if(xpAnim.IsAnimating)
			{
				xpAmount.text = xpAnim.Value.ToString();
			}
			if (completionPctAnim.IsAnimating)
			{
				completionPercentage.text = completionPctAnim.Value.ToString() + "%";
				completionSlider.value = completionPctAnim.Value;
			}
		}
	}
}
