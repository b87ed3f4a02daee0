/*
 * Shows a popup at an offset from a transform that lists found items as icons. After
 * displayDuration seconds it plays its closing animation and calls a one-shot dismiss callback.
 * Hiding the object happens separately, through Close or ClosingAnimationFinished.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.Dungeon
{
	public class ItemsFoundIndicator : DialogBase
	{
		public MivaNia.Util.ItemIcon[] icons;
		private float displayDuration = 1f;
		private float displayTime;
		private bool isClosing;
		private UnityEngine.Animator animator;
		private Action onAutoDismiss;

		private void Awake()
		{
			this.animator = base.GetComponent<Animator>();
		}
        
		public void Open(Transform transform, Vector3 deltaPos, Actor actor, Item[] items, float displayDuration, Action onAutoDismiss)
		{
			this.displayDuration = displayDuration;
			this.onAutoDismiss = onAutoDismiss;
			Attach(transform, deltaPos);
			gameObject.SetActive(true);

			for (int i = 0; i < icons.Length; i++)
			{
				// Items beyond the icon count are not shown, and unused icons are hidden; for
				// example, 2 items with 4 icons shows only icons 0 and 1.
				if (i < items.Length)
				{
                    icons[i].gameObject.SetActive(true);
					icons[i].itemId = items[i].ItemId;
				}
				else
				{
					icons[i].gameObject.SetActive(false);
				}
			}
			
			this.displayTime = Time.time;
			this.isClosing = false;
			this.animator.Play("LootPopup_open");
		}
        
		public void ClosingAnimationFinished()
		{
			Close();
		}

		public void Close()
		{
			gameObject.SetActive(false);
		}

		private void OnDisable()
		{
			// Clearing the callback here means a popup that is disabled before it times out never
			// calls it.
			onAutoDismiss = null;
		}

		private void Update()
		{
			if (!isClosing && Time.time - displayTime > displayDuration)
			{
				isClosing = true;
				animator.Play("LootPopup_closing");
				if (onAutoDismiss != null)
				{
					onAutoDismiss();
				}

				onAutoDismiss = null;
			}
		}
	}
}
