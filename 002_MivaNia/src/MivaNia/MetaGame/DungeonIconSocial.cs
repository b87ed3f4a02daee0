/*
 * Drives the social markers on a dungeon icon: separate toggles show a tent, tombstone, salesman,
 * soul indicator, gold drop or friend portrait. Friend entries queued through AddFriendPortrait
 * are cycled by Update on one SocialPortrait, one switch every portraitChangeInterval seconds.
 * Enabling the icon forces an immediate switch, and disabling it empties the queue, so entries
 * have to be added again after each re-enable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.MetaGame
{
	public class DungeonIconSocial : MonoBehaviour
	{
		public Image tent;
		public Image tombstone;
		public RectTransform friendPortrait;
		public SocialPortrait friendPortraitImage;
		public RectTransform goldDrop;
		public Button goldDropButton;
		public Image salesman;
		public GameObject soulIndicator;

	    /// <summary>
	    /// Seconds between portrait switches; Update adds it to Time.time after each switch.
	    /// </summary>
	    public float portraitChangeInterval = 5;

	    private float nextPortraitChange;
	    private int currentPortraitIndex;
	    /// <summary>
	    /// Queue of (portrait type, user id) pairs cycled by Update; null ids are dropped before
	    /// they reach it.
	    /// </summary>
	    private List<Tuple<UserPortraitType, string>> friendPortraits = new List<Tuple<UserPortraitType, string>>();

	    public void ShowSoulIndicator(bool show)
	    {
	        soulIndicator.SetActive(show);
	    }
        
		public void ShowTombstone(bool show)
		{
			tombstone.gameObject.SetActive(show);
		}

		public void ShowTent(bool show)
		{
			tent.gameObject.SetActive(show);
		}

		public void ShowFriendPortrait(bool show)
		{
			friendPortrait.gameObject.SetActive(show);
		}

	    public void AddFriendPortrait(UserPortraitType portraitType, string userId)
	    {
	        if (userId == null)
	        {
	            return;
	        }

	        friendPortraits.Add(new Tuple<UserPortraitType, string>(portraitType, userId));
	    }

		public void ShowSalesman(bool show)
		{
			salesman.gameObject.SetActive(show);
		}

		/// <summary>
		/// A showing call removes every earlier click listener, so only the latest whenPressed
		/// runs; a hiding call leaves the listeners as they are.
		/// </summary>
		public void ShowGoldDrop(bool show, Action whenPressed)
		{
			goldDrop.gameObject.SetActive(show);
			if (show) {
				goldDropButton.onClick.RemoveAllListeners ();
				goldDropButton.onClick.AddListener (() => {
					whenPressed ();
				});
			}
		}

		void Awake ()
		{
		    // Falls back to the first SocialPortrait on this object or its children when none was
		    // assigned.
		    if (friendPortraitImage == null)
		    {
                friendPortraitImage = this.GetComponentInChildren<SocialPortrait>();
            }

		    soulIndicator.SetActive(false);
		}

	    void OnEnable()
	    {
	        // Zero is already in the past, so the first Update after enabling switches portraits
	        // at once if any are queued.
	        nextPortraitChange = 0;
	    }

		void Update ()
		{
		    if (friendPortraits.Count == 0 ||
		        Time.time <= nextPortraitChange)
		    {
		        return;
		    }

		    // The index advances before it is used and is not reset on enable: from 0 with three
		    // entries the order is 1, 2, 0.
		    currentPortraitIndex = (currentPortraitIndex + 1) % friendPortraits.Count;
		    var newPortrait = friendPortraits[currentPortraitIndex];
            friendPortraitImage.SetPortrait(newPortrait.Item1, newPortrait.Item2);
            nextPortraitChange = Time.time + portraitChangeInterval;
		}

	    void OnDisable()
	    {
	        friendPortraits.Clear();
	    }
	}
}
