/*
 * Plays the post-dungeon reward animation, which counts gold and XP up from old to new values
 * while particles fly to their counters. Show stores both ranges and callbacks and starts
 * DungeonRewards. GoldBagCallback and XPBagCallback each start a coroutine that freezes the
 * Animator, releases pooled particles and passes the running value to the caller's setter; a
 * setter returning false hides the dialog. IsRunning is set by Show and cleared by EndCallback or
 * on disable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.MetaGame
{
	public class HeroGarageDungeonRewardsDialog : MetaGameDialog
	{
		private Animator animator;
		public Button backgroundButton;
		public GameObject goldParticlePrefab;
		public GameObject xpParticlePrefab;
		public Transform particlesRoot;

		public float goldParticleAnimLengthInSeconds = 0.77f;
		public float xpParticleAnimLengthInSeconds = 0.4f;

		private List<GameObject> goldParticles;
		private List<GameObject> xpParticles;
		private int gold0;
		private int gold1;
		private Func<int, bool> setGoldValue;
		private Action goldAnimFinished;
		private int xp0;
		private int xp1;
		private Func<int, bool> setXpValue;
		private Action xpAnimFinished;
		private bool resumeAnimationAfterXp;

		protected override void Awake()
		{
			base.Awake ();
			animator = GetComponent<Animator> ();

			// Each pool holds the prefab plus 49 clones, so at most 50 particles of each kind fly
			// at once.
			goldParticles = new List<GameObject> { goldParticlePrefab };
			xpParticles = new List<GameObject> { xpParticlePrefab };
			goldParticlePrefab.gameObject.SetActive (false);
			xpParticlePrefab.gameObject.SetActive (false);
			for (int i = 0; i < 49; i++) {
				var obj = Instantiate (goldParticlePrefab);
				obj.transform.SetParent (particlesRoot, false);
				obj.gameObject.SetActive (false);
				goldParticles.Add (obj);

				var obj2 = Instantiate (xpParticlePrefab);
				obj2.transform.SetParent (particlesRoot, false);
				obj2.gameObject.SetActive (false);
				xpParticles.Add (obj2);
			}

			backgroundButton.onClick.AddListener (Close);
		}

		private void OnDisable()
		{
			IsRunning = false;
			setGoldValue = null;
			setXpValue = null;
			goldAnimFinished = null;
			xpAnimFinished = null;
		}

		public void Show(int gold0, int gold1, Func<int, bool> setGoldValue, Action goldAnimFinished, int xp0, int xp1, Func<int, bool> setXpValue, Action xpAnimFinished, bool resumeAnimationAfterXp)
		{
			this.gold0 = gold0;
			this.gold1 = gold1;
			this.setGoldValue = setGoldValue;
			this.goldAnimFinished = goldAnimFinished;
			this.xp0 = xp0;
			this.xp1 = xp1;
			this.setXpValue = setXpValue;
			this.xpAnimFinished = xpAnimFinished;
			this.resumeAnimationAfterXp = resumeAnimationAfterXp;
			foreach (var xpParticle in xpParticles) {
				xpParticle.SetActive (false);
			}
			foreach (var goldParticle in goldParticles) {
				goldParticle.SetActive (false);
			}
			IsRunning = true;
			Show (null);
			// The speed is restored here because an earlier count that does not resume leaves the
			// Animator frozen.
			animator.speed = 1.0f;
			animator.Play ("DungeonRewards");
		}

		public bool IsRunning { get; set; }

		public void GoldBagCallback()
		{
			StartCoroutine (GoldAnimation ());
		}

		public void XPBagCallback()
		{
			StartCoroutine (XPAnimation ());
		}

		public void EndCallback()
		{
			IsRunning = false;
		}

		private IEnumerator GoldAnimation()
		{
			return RunAnimation (gold0, gold1, goldParticles, "HeroGarageGoldParticle_path", goldParticleAnimLengthInSeconds, setGoldValue, goldAnimFinished, true);
		}

		private IEnumerator XPAnimation()
		{
			return RunAnimation (xp0, xp1, xpParticles, "HeroGarageXPParticle_path", xpParticleAnimLengthInSeconds, setXpValue, xpAnimFinished, resumeAnimationAfterXp);
		}

		private IEnumerator RunAnimation(int v0, int v1, List<GameObject> particleObjs, string animStateName, float animLengthInSeconds, Func<int, bool> setValueAction, Action animFinishedAction, bool resumeAnimWhenReady)
		{
			animator.speed = 0.0f;
			bool isPaused = true;
			if (v1 > v0) {
				int n = v1 - v0;
				float duration;
				// Duration grows piecewise with the amount: 30 gives 0.5 + 20/80 = 0.75 s, 300
				// gives 1 + 250/450 ≈ 1.56 s, and above 500 each further 2000 adds 1 s.
				if (n <= 10) {
					duration = n / 20.0f;
				} else if (n <= 50) {
					duration = 0.5f + (n - 10) / 80.0f;
				} else if (n <= 500) {
					duration = 1.0f + (n - 50) / 450.0f;
				} else {
					duration = 2.0f + (n - 500) / 2000.0f;
				}
				int maxPerSecond = 25;
				// Rate capped at 25 per second: for 30 the raw rate of 40 is capped, so about 18
				// particles are released over 0.75 s.
				float nPerSecond = Mathf.Min (maxPerSecond, n / duration);
				int numCreated = 0;
				var t0 = Time.time;
				while (true) {
					if (resumeAnimWhenReady && isPaused && Time.time - t0 > 0.5f * duration) {
						isPaused = false;
						animator.speed = 1;
					}
					if (Time.time - t0 <= duration) {
						int m = Mathf.FloorToInt ((Time.time - t0) * nPerSecond);
						while (numCreated < m) {
							// Takes the first inactive particle; when every particle is busy, none
							// is shown but it is still counted.
							for(int i = 0; i < particleObjs.Count; i++) {
								if (!particleObjs[i].activeSelf) {
									particleObjs[i].SetActive (true);
									break;
								}
							}
							numCreated++;
						}
					}
					// Lerp clamps its fraction, so the value stays at v0 for animLengthInSeconds
					// while particles travel, then reaches v1 after that time plus duration.
					int newV = v0 + Mathf.FloorToInt (Mathf.Lerp (0, n, (Time.time - t0 - animLengthInSeconds) / duration));
					bool ret = setValueAction (Math.Min (v1, newV));
					if (!ret || newV >= v1) {
						if (!ret) {
							gameObject.Hide ();
						}
						break;
					}
					yield return null;
				}
			}
			// Resumes the Animator and calls the finished callback only when the resume flag is
			// set; otherwise the Animator stays frozen.
			if (resumeAnimWhenReady) {
				if (isPaused) {
					animator.speed = 1;
				}
				if (animFinishedAction != null) {
					animFinishedAction ();
				}
			}
			yield break;
		}

		public void Hide()
		{
			gameObject.Hide ();
		}
	}
}
