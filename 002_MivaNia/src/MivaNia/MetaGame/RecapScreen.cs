/*
 * Builds a scrollable list of recap events by cloning a template row for each event, sorted oldest
 * first by created_at, and then sizes the scroll view to fit the rows. Each clone registers its
 * own destruction in onHide, so Hide removes every row added since the last Hide. Dismissing, by
 * any dismiss button or Escape, first asks the server to clear the recap events and hides the
 * screen once that request finishes. FormatDescription decides which events get a row: event types
 * it does not handle produce an empty string and are skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using MivaNia.Util;
using MivaNia.Messages;
using MivaNia.Network;

namespace MivaNia.MetaGame
{
    public class RecapScreen : UnitySingleton<RecapScreen>
    {
        public Text title;
        public Button[] dismiss;

        public GameObject entryTemplate;
        public GameObject scrollView;
        public GameObject scrollContent;

        public int maxScrollViewHeight = 600;
        public int minScrollViewHeight = 100;

        /// <summary>
        /// Cleanup actions for the rows created by Show, one per row; Hide runs and clears them.
        /// </summary>
        private List<System.Action> onHide = new List<System.Action>();

        public void Show(List<RecapEvent> entries)
        {
            this.title.text = L10N.GetText("recap_title");
            // The template is turned on so clones start active, and turned off again at the end of
            // Show so the template itself never shows as a row.
            entryTemplate.SetActive(true);
            this.gameObject.SetActive(true);
            int height = 0;
            foreach (var entry in entries.OrderBy(e => e.created_at))
            {
                var player = entry.Iplayer_info;
                var description = FormatDescription(entry, player);
                if (string.IsNullOrEmpty(description))
                {
                    continue;
                }
                var entryGo = GameObject.Instantiate (entryTemplate);
                var entryTransform = entryGo.transform;
                // Clones go under the template's parent, which is the content that the height
                // total below is applied to.
                entryTransform.SetParent(entryTemplate.transform.parent);
                entryTransform.localScale = Vector3.one;

                if (player != null)
                {
                    var portrait = entryTransform.Find("Portrait").GetComponent<SocialPortrait>();
                    PlayerInfoHelpers.SetupPortrait(portrait, player);
                }

                var text = entryTransform.Find("Text").GetComponent<Text>();
                text.text = description;
				var layout = entryTransform.GetComponent<LayoutElement>();
				// Row heights are summed from each clone's LayoutElement. For example, three rows
				// of 80 give a content height of 240.
				height += Mathf.RoundToInt(layout.preferredHeight);

                onHide.Add(() => 
                    {
                        GameObject.Destroy(entryGo);
                    });
            }
            var contentRect = scrollContent.transform.GetComponent<RectTransform>();
            var contentSize = contentRect.sizeDelta;
            contentSize.y = height;
            contentRect.sizeDelta = contentSize;

            var scrollViewLayout = scrollView.transform.GetComponent<LayoutElement>();
            // The visible height is capped. With 240 the view is 240 tall; with ten 80-high rows
            // the content is 800 but the view stops at maxScrollViewHeight (600 by default) and
            // scrolls.
            scrollViewLayout.preferredHeight = System.Math.Min(height, maxScrollViewHeight);
            entryTemplate.SetActive(false);
            // Forces the layout to apply the new sizes now rather than at the next canvas update.
            Canvas.ForceUpdateCanvases();
        }
        public void Hide()
        {
            foreach (var act in onHide)
            {
                act();
            }
            // Clearing the list keeps a later Hide from destroying the same rows twice.
            onHide.Clear();
            this.gameObject.Hide();
        }

        void OnDismiss()
        {
            StartCoroutine(ClearEvents());
        }

        private IEnumerator ClearEvents()
        {
            var request = GameAPI.Instance.ClearRecapEvents(new C2S_ClearRecapEvents());
            yield return request.Start();
            // Hides once the request has finished; the response is not inspected here.
            Hide();
        }

        void Awake()
        {
            // setup events
            foreach (var button in dismiss)
            {
                // Removing listeners first keeps OnDismiss from being attached more than once to
                // the same button.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(this.OnDismiss);
            }

            // start hidden
            Instance.gameObject.SetActive(false);
        }

        private void Update ()
        {
            if (Input.GetKeyDown(KeyCode.Escape)) 
            {
                OnDismiss();
            }
        }

        /// <summary>
        /// ally_available needs no player. The other handled types show the player's gc_name, or
        /// name when gc_name is null.
        /// </summary>
        static string FormatDescription(RecapEvent entry, IPublicPlayerInfo player)
        {
            if (entry.event_type == RecapEventType.ally_available)
            {
                return L10N.GetText("recap.text.ally_available");
            }
            else if (entry.event_type == RecapEventType.friend_passed)
            {
                return L10N.GetText("recap.text.friend_passed", player.gc_name ?? player.name);
            }
            else if (entry.event_type == RecapEventType.ghost_killed)
            {
                return L10N.GetText("recap.text.ghost_killed", player.gc_name ?? player.name);
            }
            else if (entry.event_type == RecapEventType.receive_energy)
            {
                return L10N.GetText("recap.text.receive_energy", player.gc_name ?? player.name);
            }
            return string.Empty;
       }
    }
}
