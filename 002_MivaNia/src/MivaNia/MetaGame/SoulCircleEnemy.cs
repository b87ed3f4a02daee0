/*
 * One enemy slot of the octagram: it holds the images and icons that SoulCircleOctagram toggles,
 * the count it currently shows, and a flag the octagram waits on during each soul animation.
 */
using UnityEngine;
using MivaNia.Util;
using UnityEngine.UI;
using System;

namespace MivaNia.MetaGame
{
	public class SoulCircleEnemy : MonoBehaviour
	{
		public Text soulAmount;

		public Image chainOff;
		public Image chainOn;
		public Image chainUpdate;

		public Image slotOff;
		public Image slotButton;
		public Image slotOpen;
		public Image[] slotGlow;

		public ActorIcon actorIconOn;
		public ActorIcon actorIconOff;

		public Animator flash;
		public Button button;

		public int collected {
			get;
			set;
		}
			
		void Awake ()
		{
			foreach (var slot in slotGlow) {
				slot.gameObject.SetActive (false);
			}

			slotButton.gameObject.SetActive (false);
		}

		[NonSerialized]
		public bool SoulAnimationRunning = false;

		/// <summary>
		/// AnimateSoulCount waits per soul until this clears the flag, so it must be called when
		/// each soul animation ends.
		/// </summary>
		public void EndCallback ()
		{
			SoulAnimationRunning = false;
		}
	}
}
