/*
 * Runs a horizontally scrolling carousel of hero slots with two empty padding slots at each end,
 * so that the first and last hero can sit at the centre. Setup creates the missing slots, fills
 * them from the hero configs and player progress, and jumps to the chosen hero. Each scroll change
 * then recomputes the centred slot, fires the selection callback and rescales slots by their
 * distance from the view centre. Slot lists are indexed by slot (hero index plus padding), while
 * selectedIndex counts heroes only. A snap function supplies the target position to the scroll
 * rect, and predicted energy overrides stored energy on the bars until the next Setup.
 */
using MivaNia;
using MivaNia.Messages;
using MivaNia.Util;
using MivaNia.Engine;

using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DarkTonic.MasterAudio;

namespace MivaNia.MetaGame
{
    [RequireComponent(typeof(HorizontalScrollRect))]
    public class HeroScroll : MonoBehaviour
    {
        public float snapSpeed = 1;
        /// <summary>
        /// zoomRatio and minZoom feed the scale formula in UpdateItemScaling; the larger product of
        /// each with the distance wins.
        /// </summary>
        public float zoomRatio = 0.1f;
        public float minZoom = 0.5f;
        /// <summary>
        /// Only slotSize.x drives layout: slot i is centred at (i + 0.5) * slotSize.x along the
        /// content.
        /// </summary>
        public Vector2 slotSize = new Vector2(200, 380);
        public RectTransform scrollContent;

        public GameObject slotPrefab;
        /// <summary>
        /// Width of the parent rect, read in Setup; ItemPosition and ItemClosestToCenter use half
        /// of it as the view centre.
        /// </summary>
        float panelWidth;

        /// <summary>
        /// Starts as a no-op, so scroll events that arrive before Setup can invoke it safely.
        /// </summary>
        private Action<int> OnSelectedAction = a => { };

        /// <summary>
        /// Number of empty slots at each end; the hero at index i occupies slot i + padding.
        /// </summary>
        int padding = 2;
        /// <summary>
        /// icons, energyBars, animators and gradients are parallel lists: each new slot appends
        /// exactly one entry to each, so they share slot indices.
        /// </summary>
        List<HeroIcon> icons = new List<HeroIcon>();
        List<HeroEnergyBar> energyBars = new List<HeroEnergyBar>();
        List<Animator> animators = new List<Animator>();
        List<Image> gradients = new List<Image>();
        public Material levelUpEffectMaterial;
        /// <summary>
        /// Taken in Setup from slot 0, which is always a padding slot, and restored by RefreshIcons
        /// for heroes without a pending trait upgrade.
        /// </summary>
        private Material regularIconMaterial;
        HorizontalScrollRect scrollRect;
        RectTransform scrollRectTransform;

        private int selectedIndex = 0;
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
        }

        /// <summary>
        /// Places the slot for hero index at the panel centre directly and records that x as the
        /// snap target, so the next snap does not pull it elsewhere.
        /// </summary>
        private void SelectItem(int index)
        {
            selectedIndex = index;
            var anchoredPos = scrollContent.anchoredPosition;
            anchoredPos.x = ItemPosition(selectedIndex + padding);
            scrollContent.anchoredPosition = anchoredPos;
            lastSnapPos = anchoredPos.x;

            RefreshIcons();
        }

        public void SetPredictedEnergy(string id, int newEnergy)
        {
            // Overrides the stored energy for this hero id when the bars are drawn; Setup clears
            // every override.
            predictedEnergy[id] = newEnergy;
            UpdateEnergyBars(selectedIndex);
        }
        public void HideSelected()
        {
            // Animators are indexed by slot, so padding is added to the hero index.
            animators[selectedIndex + padding].Play("HeroScrollSlot_hidden");
        }

        public void DropSelected()
        {
            animators[selectedIndex + padding].Play("HeroScrollSlot_drop");
        }

        public void ReviveSelected()
        {
            animators[selectedIndex + padding].Play("HeroScrollSlot_revive");
        }

        private List<IHeroConfig> heroConfigs;
        /// <summary>
        /// heros gives the display order; selectedIndex is a hero index, not a slot index. The
        /// engine is stored before anything reads gameEngine.
        /// </summary>
        public void Setup(List<IHeroConfig> heros, IGameEngine engine, System.Action<int> OnSelected, int selectedIndex)
        {
            this.heroConfigs = heros;
            this.gameEngine = engine;
            predictedEnergy.Clear();

            // Slots are only ever added. Example: 3 heroes need 2*2+3 = 7 slots, so if 5 already
            // exist, 2 more are created.
            int missingSlots = padding * 2 + heros.Count - icons.Count;
            for (int i = 0; i < missingSlots; ++i)
            {
                var newSlot = GameObject.Instantiate(slotPrefab);
                var icon = newSlot.GetComponentInChildren<HeroIcon>();
                icon.HeroId = "";
                newSlot.name = string.Format("Slot {0}", i);
                newSlot.transform.SetParent(scrollContent);
                newSlot.transform.localScale = Vector3.one;

                // The slot prefab must contain a child at ImageContainer/Gradient with an Image;
                // the gradient marks the selected hero.
                var gradient = newSlot.transform.FindChild("ImageContainer/Gradient").GetComponent<Image>();
                gradient.gameObject.SetActive(false);
                gradients.Add(gradient);

                var energyBar = newSlot.GetComponentInChildren<HeroEnergyBar>();
                energyBar.Hide();
                energyBars.Add(energyBar);

                icons.Add(icon);
                var animator = newSlot.GetComponent<Animator>();
                animators.Add(animator);
            }
            regularIconMaterial = icons[0].Image.material;
            
            for(int i = 0; i < heros.Count; ++i)
            {
                // First() throws if no progress entry has this hero's id, so each configured hero
                // needs one.
                IHeroProgress heroProgress = engine.PlayerData.Ihero_progress.Where(h => h.id == heros[i].id).First();
                icons[i + padding].HeroId = heros[i].id;
                // The unlockAll switch on Main shows every hero as unlocked, whatever the saved
                // progress says.
                icons[i + padding].IsLocked = !Main.Instance.unlockAll && heroProgress.locked;
                energyBars[i + padding].Hide();
                if (selectedIndex == i)
                {
                    gradients[i + padding].gameObject.SetActive(true);
                }
                else
                {
                    gradients[i + padding].gameObject.SetActive(false);
                }

                animators[i + padding].Play("HeroScrollSlot_idle");
            }

            UpdateEnergyBars(selectedIndex);

            // Slots without a hero id, including all padding slots, get their image object hidden.
            for (int i = 0; i < icons.Count; ++i)
            {
                Image ico = icons[i].Image;
                ico.gameObject.SetActive(!string.IsNullOrEmpty(icons[i].HeroId));
            }

            // panelWidth must be read before SelectItem, because ItemPosition centres on half of
            // it.
            var contentTrans = transform.parent as RectTransform;
            panelWidth = contentTrans.GetComponent<RectTransform>().rect.width;

            OnSelectedAction = OnSelected;

            SelectItem(selectedIndex);

            // Makes the next Update recompute slot scales even if the direct position change
            // raises no scroll event.
            forceUpdateItemScaling = true;

            RefreshIcons();
        }

        bool forceUpdateItemScaling = false;

        Coroutine scrollAnimation;
        /// <summary>
        /// Stops any animation already running, so only one runs at a time.
        /// </summary>
        public void RunScrollAnimation()
        {
            if (scrollAnimation != null)
            {
                StopCoroutine(scrollAnimation);
            }
            scrollAnimation = StartCoroutine(ScrollAnimation());
        }

        /// <summary>
        /// Pairs the player's hero progress entries with slots by position (entry i to slot i +
        /// padding), not by id. A hero whose progress holds a pending trait upgrade gets the
        /// level-up material.
        /// </summary>
        public void RefreshIcons()
        {
            List<IHeroProgress> heroList = gameEngine.PlayerData.Ihero_progress.ToList();

            for (int i = 0, len = heroList.Count; i < len; ++i)
            {
                IHeroProgress h = heroList[i];
                HeroIcon ico = icons[i + padding];
                
                if (h.Itrait_upgrade != null)
                {
                    ico.Image.material = levelUpEffectMaterial;
                }
                else
                {
                    ico.Image.material = regularIconMaterial;
                }
            }
        }

        bool scrollAnimationRunning = false;
        /// <summary>
        /// Waits until the title screen is gone, plus one more frame, then drags the scroll rect by
        /// slotSize. For one second afterwards the snap function keeps returning the previous snap
        /// position, so the content settles back on the same hero.
        /// </summary>
        IEnumerator ScrollAnimation()
        {
            while (TitleScreen.Instance.Visible)
            {
                yield return null;
            }
            yield return null;

            scrollAnimationRunning = true;
            forceUpdateItemScaling = true;

            Vector2 dragAmount = new Vector2(slotSize.x * 2, 0);
            // Marks the animation as running so that a mouse press in Update can stop it.
            scrollRect.Drag(slotSize);

            yield return new WaitForSeconds(1);

            scrollAnimation = null;
            scrollAnimationRunning = false;
        }

        void Awake()
        {
            scrollRect = GetComponent<HorizontalScrollRect>();
            scrollRectTransform = scrollRect.transform as RectTransform;
            // Each scroll change updates the selection before the scaling; both read the current
            // content position.
            scrollRect.onValueChanged.AddListener(_ =>
            {
                UpdateSelectedItem();
                UpdateItemScaling();
            });

            scrollRect.GetSnapPosFunc = () =>
            {
                // While the scroll animation runs, the last stored target is kept, so the drag
                // does not change the snapped hero.
                if (lastSnapPos != null && scrollAnimation != null)
                {
                    return lastSnapPos.Value;
                }
                var index = ItemClosestToCenter();
                // Otherwise the target becomes the centre of the slot nearest the view centre, and
                // it is cached for the case above.
                lastSnapPos = ItemPosition(index);
                return lastSnapPos.Value;
            };
        }

        /// <summary>
        /// Null until SelectItem or the snap function first sets it.
        /// </summary>
        float? lastSnapPos = null;

        /// <summary>
        /// Reused buffer for corner queries in UpdateItemScaling, so scaling allocates no array on
        /// each scroll event.
        /// </summary>
        Vector3[] corners = new Vector3[4];
        void Update()
        {
            // Does nothing until Setup has supplied an engine.
            if (gameEngine == null) return;

            if (Input.GetMouseButton(0) && scrollAnimationRunning && scrollAnimation != null)
            {
                //Stop the scroll animation when the user takes control.
                StopCoroutine(scrollAnimation);
                scrollAnimation = null;
            }

            if (forceUpdateItemScaling)
            {
                forceUpdateItemScaling = false;
                UpdateItemScaling();
            }
        }

        /// <summary>
        /// Estimates how many slots fit in the view, limits work to that many slots on each side of
        /// the centred slot, and scales each slot's container by its distance from the view centre.
        /// Example: a view 800 wide with 200-wide slots gives 4, so with slot 5 centred, slots 1 to
        /// 9 are considered, capped at the last slot.
        /// </summary>
        void UpdateItemScaling()
        {
            scrollRectTransform.GetLocalCorners(corners);
            int viewItemCount = Mathf.RoundToInt((corners[2].x - corners[0].x) / slotSize.x);
            int firstVisibileIndex = Math.Max(ItemClosestToCenter() - viewItemCount, 0);
            int lastVisibileIndex = Math.Min(ItemClosestToCenter() + viewItemCount, icons.Count - 1);

            scrollRectTransform.GetWorldCorners(corners);
            // This is half the world-space width of the view, used both to find the centre and as
            // the distance that counts as fully away.
            float viewWidth = ((corners[2].x - corners[0].x) / 2);
            float viewCenter = corners[0].x + viewWidth;

            for (int i = firstVisibileIndex; i < lastVisibileIndex; ++i)
            {
                RectTransform item = icons[i].transform as RectTransform;
                item.GetWorldCorners(corners);
                float iconCenter = corners[0].x + (corners[2].x - corners[0].x) / 2;
                float distance = iconCenter > viewCenter ? (iconCenter - viewCenter) : (viewCenter - iconCenter);
                // The distance is normalised to 0..1 by the half width; anything at or beyond the
                // view edge counts as 1.
                distance = Mathf.Clamp01(distance / viewWidth);
                // Example with zoomRatio 0.1 and minZoom 0.5: the minZoom term is larger, so scale
                // = 1 - d; a slot halfway to the edge gets 0.5, and one at the edge gets 0.
                float scale = 1f - 2f * Math.Max(distance * zoomRatio, distance * minZoom);

                // Scales the icon's parent, so the whole slot contents shrink together.
                RectTransform trans = icons[i].transform.parent as RectTransform;
                trans.localScale = new Vector3(scale, scale, 1);
            }
        }

        /// <summary>
        /// Compares each icon's world rectangle with the camera's screen area in world space, and
        /// enables the first Image found under the icon only while they overlap.
        /// </summary>
        void DisableOffscreenImages()
        {
            Vector3[] corners = new Vector3[4];
            var minp = Camera.main.ScreenToWorldPoint(Vector3.zero);
            var maxp = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

            Rect viewRect = new Rect(minp, new Vector2(maxp.x - minp.x, maxp.y - minp.y));

            for (int i = 0; i < icons.Count; ++i)
            {
                icons[i].GetComponent<RectTransform>().GetWorldCorners(corners);
                Rect iconRect = new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
                Image img = icons[i].GetComponentInChildren<Image>();
                img.enabled = iconRect.Overlaps(viewRect);
            }
        }
        
        /// <summary>
        /// Turns the centred slot into a hero index. On a change it redraws the energy bars, moves
        /// the gradient and fires the callback. SelectedIndex still returns the old value during
        /// the callback and is updated afterwards, together with the scroll sound.
        /// </summary>
        void UpdateSelectedItem()
        {
            var index = ItemClosestToCenter();
            index -= padding;
            if (index != selectedIndex)
            {
                UpdateEnergyBars(index);
                gradients[padding + selectedIndex].gameObject.SetActive(false);
                gradients[padding + index].gameObject.SetActive(true);

                OnSelectedAction(index);

                selectedIndex = index;

                MasterAudio.PlaySoundAndForget("UIScroll");
            }
        }
        
        /// <summary>
        /// The bar maximum is the configured initial energy. Only unlocked heroes below that
        /// maximum show a bar: the full bar on the selected hero and the slider alone on the
        /// others. Example: max 5 with stored energy 3 and a prediction of 2 sets the bar to 2 of
        /// 5.
        /// </summary>
        void UpdateEnergyBars(int selectedItemIndex)
        {
            int heroMaxEnergy = gameEngine.Config.Ivariables.initial_energy;

            for (int i = 0; i < heroConfigs.Count; ++i)
            {
                if (!icons[i + padding].IsLocked)
                {
                    IHeroProgress heroProgress = GetHeroProgress(heroConfigs[i].id);
                    int currentEnergy = heroProgress.energy;
                    if(predictedEnergy.ContainsKey(heroProgress.id))
                    {
                        currentEnergy = predictedEnergy[heroProgress.id];
                    }
                    if (currentEnergy < heroMaxEnergy)
                    {
                        energyBars[i + padding].Setup(currentEnergy, heroMaxEnergy);
                        if (selectedItemIndex == i)
                        {
                            energyBars[i + padding].ShowAll();
                        }
                        else
                        {
                            energyBars[i + padding].ShowSlider();
                        }
                    }
                    else
                    {
                        energyBars[i+padding].Hide();
                    }
                }
                else
                {
                    energyBars[i+padding].Hide();
                }
            }
        }

        /// <summary>
        /// Content x that puts slot index at the panel centre. Example: slot 3, slot width 200,
        /// panel 800 gives -(3.5 * 200) + 400 = -300.
        /// </summary>
        float ItemPosition(int index)
        {
            return -(index + 0.5f) * slotSize.x + panelWidth * 0.5f;
        }

        int ItemClosestToCenter()
        {
            // Maps the content offset back to the content-space x at the panel centre, the inverse
            // of ItemPosition: offset -300 with panel 800 gives 700.
            var pos = -scrollContent.anchoredPosition.x + panelWidth * 0.5f;

            return ItemClosestTo(pos);
        }

        int ItemClosestTo(float pos)
        {
            // Example: 700 / 200 floors to slot 3, which matches the ItemPosition example.
            int attemptedSlotIndex = Mathf.FloorToInt(pos / slotSize.x);
            // Before Setup, the hero count is derived from the slot count minus both paddings.
            int heroCount = heroConfigs != null ? heroConfigs.Count : icons.Count - 2 * padding;
            // Clamped so that padding slots can never be chosen: the result lies between the first
            // and last hero slot.
            if (attemptedSlotIndex < padding)
            {
                return padding;
            }
            else if (attemptedSlotIndex > heroCount - 1 + padding)
            {
                return heroCount - 1 + padding;
            }
            return attemptedSlotIndex;
        }

        private Dictionary<string, int> predictedEnergy = new Dictionary<string, int>();
        private IGameEngine gameEngine;

        /// <summary>
        /// Same lookup as in Setup; it throws if the player has no progress entry for the id.
        /// </summary>
        private IHeroProgress GetHeroProgress(string id)
        {
            return gameEngine.PlayerData.Ihero_progress.Where(h => h.id == id).First();
        }
    }
}
