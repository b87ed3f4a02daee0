using System;
using System.Collections;

using UnityEngine;
using TorvaRio.Math;

using MivaNia.Messages;

namespace MivaNia.Dungeon
{
	/// <summary>
	/// Sprite of one actor on the stage (pooled; StageView sets every indicator on each use). The
	/// animations are Animator states and triggers of the actor prefab; the glide between tiles, the
	/// beam-up and the death wait are timed here, so IsAnimating is true while one of them runs.
	/// </summary>
	[RequireComponent(typeof(Animator))]
	public class ActorAnimator : MonoBehaviour
	{
		public bool IsAnimating { get; private set; }
		public bool IsHero { get; set; }

		public SpriteRenderer spriteRenderer;

		public GameObject inRangeIndicator;
		public GameObject lootCursor;
		public GameObject lowHealthIndicator;
		public GameObject lowEnergyIndicator;
		public GameObject hungryIndicator;
		public GameObject rageIndicator;
		public GameObject poisonedIndicator;
		public GameObject freezeIndicator;
		public GameObject bossIndicator;
		public GameObject generatorIndicator;
		public GameObject spellActiveIndicator;
		public Transform smellRange;
		public GameObject heldTorch;

		// One indicator per group of monster action states; Idle shows none.
		public GameObject calmIndicator;
		public GameObject activeIndicator;
		public GameObject fleeingIndicator;
		public GameObject confusedIndicator;

		public GameObject hpBar;
		public Transform hpBarFill;
		public float hpBarDisplayDuration = 1.5f;

		public float moveSpeed = 15f;
		public float dieDuration = 0.5f;
		public float beamUpDuration = 1.5f;
		public float beamUpHeight = 3f;
		public float invisibleAlpha = 0.4f;

		private Animator animator;
		private Material baseMaterial;
		private Material spriteMaterial;
		private Texture2D spriteSheet;
		private Torch torchObject;
		private bool isGhost;
		private bool isInvisible;
		private bool isVisible = true;
		private bool torchEnabled;
		private Coroutine moveCoroutine;
		private float hpBarHideTime;

		public Texture2D SpriteSheet { get { return spriteSheet; } }

		void Awake()
		{
			animator = GetComponent<Animator>();
		}

		void OnApplicationFocus()
		{
			// Reapplies the sheet kept by SetSpriteMaterial, as ItemAnimator and DoorAnimator do.
			if (spriteMaterial != null)
				spriteMaterial.SetTexture("_SpriteSheet", spriteSheet);
		}

		void Update()
		{
			if (hpBar.activeSelf && Time.time >= hpBarHideTime)
				hpBar.SetActive(false);
		}

		void LateUpdate()
		{
			// The carried light follows the sprite; both use tile centres as local positions.
			if (torchObject != null)
				torchObject.transform.localPosition = transform.localPosition;
		}

		public void SetSpriteMaterial(Material mat, Texture2D spriteSheet)
		{
			// A new copy only when the base material changes, so each actor keeps its own sheet.
			if (baseMaterial == null || baseMaterial != mat)
			{
				if (spriteMaterial != null)
					Destroy(spriteMaterial);
				baseMaterial = mat;
				spriteMaterial = Instantiate(mat);
			}
			spriteRenderer.sharedMaterial = spriteMaterial;
			spriteMaterial.SetTexture("_SpriteSheet", spriteSheet);
			this.spriteSheet = spriteSheet;
		}

		public void SetSortingOrder(int sortingOrder)
		{
			// Ten orders per row, as the other stage sprites use; the tent takes +4 above it.
			spriteRenderer.sortingOrder = sortingOrder * 10 + 2;
		}

		/// <summary>
		/// Needs SetSpriteMaterial to have run first.
		/// </summary>
		public void SetIsLit(bool isLit)
		{
			spriteMaterial.SetInt("_Darken", isLit ? 0 : 1);
		}

		public void SetVisibility(bool b)
		{
			isVisible = b;
			spriteRenderer.enabled = b;
			heldTorch.SetActive(torchEnabled && b);
		}

		public void SetHeading(Direction heading)
		{
			// Only east and west mirror the sprite; north and south keep the last facing.
			if (heading == Direction.W || heading == Direction.E)
				spriteRenderer.transform.localScale = new Vector3(heading == Direction.W ? -1 : 1, 1, 1);
		}

		public void MakeGhost()
		{
			isGhost = true;
			ApplyAlpha();
		}

		public void SetInvisibility(bool invisible)
		{
			isInvisible = invisible;
			ApplyAlpha();
		}

		void ApplyAlpha()
		{
			spriteRenderer.color = new Color(1, 1, 1, isInvisible || isGhost ? invisibleAlpha : 1);
		}

		public void SetInRangeIndicator(bool show) { inRangeIndicator.SetActive(show); }
		public void SetLootCursor(bool show) { lootCursor.SetActive(show); }
		public void SetLowHealthIndicator(bool show) { lowHealthIndicator.SetActive(show); }
		public void SetLowEnergyIndicator(bool show) { lowEnergyIndicator.SetActive(show); }
		public void SetHungry(bool hungry) { hungryIndicator.SetActive(hungry); }
		public void SetRage(bool rage) { rageIndicator.SetActive(rage); }
		public void SetPoisoned(bool poisoned) { poisonedIndicator.SetActive(poisoned); }
		public void SetFreezeEffectIndicator(bool show) { freezeIndicator.SetActive(show); }
		public void SetIsBoss(bool isBoss) { bossIndicator.SetActive(isBoss); }
		public void SetIsMonsterGenerator(bool isGenerator) { generatorIndicator.SetActive(isGenerator); }
		public void SetSpellActiveIndicator(bool active) { spellActiveIndicator.SetActive(active); }
		public void SetTorchEnabled(bool enabled) { torchEnabled = enabled; heldTorch.SetActive(enabled && isVisible); }

		public void SetActionStateIndicator(MonsterActionState state)
		{
			calmIndicator.SetActive(state == MonsterActionState.Roam || state == MonsterActionState.PickUp);
			activeIndicator.SetActive(state == MonsterActionState.Attack || state == MonsterActionState.AttackBlind);
			fleeingIndicator.SetActive(state == MonsterActionState.FleeActor || state == MonsterActionState.FleeItem || state == MonsterActionState.FleePosition);
			confusedIndicator.SetActive(state == MonsterActionState.Confused);
		}

		/// <summary>
		/// Scales the smell area to the square of tiles within range of the actor; 0 hides it.
		/// </summary>
		public void SetSmellRange(Stage stage, IntVec2 pos, int range)
		{
			smellRange.gameObject.SetActive(range > 0);
			smellRange.localScale = new Vector3(2 * range + 1, 2 * range + 1, 1);
		}

		public void SetTorchObject(Torch torch)
		{
			torchObject = torch;
		}

		public void DisplayHP(int hp, int maxHP, int amount)
		{
			hpBar.SetActive(true);
			hpBarFill.localScale = new Vector3(maxHP > 0 ? Mathf.Clamp01((float)hp / maxHP) : 0, 1, 1);
			hpBarHideTime = Time.time + hpBarDisplayDuration;
		}

		public void MoveTo(Vector2 pos)
		{
			IsAnimating = true;
			if (moveCoroutine != null)
				StopCoroutine(moveCoroutine);
			moveCoroutine = StartCoroutine(Move(pos));
		}

		IEnumerator Move(Vector2 targetPosition)
		{
			Transform t = transform;
			Vector2 pos = new Vector2(t.localPosition.x, t.localPosition.y);
			// Time budget for the glide, e.g. one tile at speed 15 takes 1/15 s.
			float time = (pos - targetPosition).magnitude / moveSpeed;
			while (time > 0)
			{
				time -= Time.deltaTime;
				pos = Vector2.MoveTowards(pos, targetPosition, moveSpeed * Time.deltaTime);
				t.localPosition = new Vector3(pos.x, pos.y, t.localPosition.z);
				yield return null;
			}
			t.localPosition = new Vector3(targetPosition.x, targetPosition.y, t.localPosition.z);
			IsAnimating = false;
		}

		public void SkipTurn() { animator.SetTrigger("SkipTurn"); }
		public void TakeDamage() { animator.SetTrigger("TakeDamage"); }
		public void TakeDamage(Vector2 hitDir) { animator.SetTrigger(Math.Abs(hitDir.y) > Math.Abs(hitDir.x) ? (hitDir.y > 0 ? "TakeDamageUp" : "TakeDamageDown") : "TakeDamage"); }
		public void BlockAttack() { animator.SetTrigger("BlockAttack"); }
		public void BlockAttackUp() { animator.SetTrigger("BlockAttackUp"); }
		public void BlockAttackDown() { animator.SetTrigger("BlockAttackDown"); }
		public void BlockSpell() { animator.SetTrigger("BlockSpell"); }
		public void BlockSpellUp() { animator.SetTrigger("BlockSpellUp"); }
		public void BlockSpellDown() { animator.SetTrigger("BlockSpellDown"); }
		public void HeroAttack(bool lucky) { animator.SetTrigger(lucky ? "HeroLuckyAttack" : "HeroAttack"); }
		public void HeroAttackUp(bool lucky) { animator.SetTrigger(lucky ? "HeroLuckyAttackUp" : "HeroAttackUp"); }
		public void HeroAttackDown(bool lucky) { animator.SetTrigger(lucky ? "HeroLuckyAttackDown" : "HeroAttackDown"); }
		public void MonsterAttack(bool lucky) { animator.SetTrigger(lucky ? "MonsterLuckyAttack" : "MonsterAttack"); }
		public void MonsterAttackUp(bool lucky) { animator.SetTrigger(lucky ? "MonsterLuckyAttackUp" : "MonsterAttackUp"); }
		public void MonsterAttackDown(bool lucky) { animator.SetTrigger(lucky ? "MonsterLuckyAttackDown" : "MonsterAttackDown"); }
		public void Shoot() { animator.SetTrigger("Shoot"); }
		public void GenerateAnotherMonster() { animator.SetTrigger("Generate"); }

		/// <summary>
		/// Plays the death, then calls back and hides the sprite; dead actors stay inactive.
		/// </summary>
		public void Die(Action onDeathAnimationDone)
		{
			hpBar.SetActive(false);
			animator.Play("Die");
			StartCoroutine(DieThenHide(onDeathAnimationDone));
		}

		IEnumerator DieThenHide(Action onDeathAnimationDone)
		{
			yield return new WaitForSeconds(dieDuration);
			if (onDeathAnimationDone != null)
				onDeathAnimationDone();
			gameObject.SetActive(false);
		}

		/// <summary>
		/// The hero rises out of the stage; IsAnimating stays true until the beam is done, which
		/// holds StageView from leaving the stage until then.
		/// </summary>
		public void BeamUp()
		{
			IsAnimating = true;
			animator.Play("BeamUp");
			StartCoroutine(Rise());
		}

		IEnumerator Rise()
		{
			Vector3 start = transform.localPosition;
			for (float t = 0; t < beamUpDuration; t += Time.deltaTime)
			{
				transform.localPosition = start + new Vector3(0, beamUpHeight * t / beamUpDuration, 0);
				yield return null;
			}
			IsAnimating = false;
		}

		/// <summary>
		/// Back to the pooled state before the object returns to the pool. The carried light is
		/// only let go: the flares take back their own objects.
		/// </summary>
		public void Release()
		{
			StopAllCoroutines();
			IsAnimating = false;
			isGhost = false;
			isInvisible = false;
			ApplyAlpha();
			torchObject = null;
		}
	}
}
