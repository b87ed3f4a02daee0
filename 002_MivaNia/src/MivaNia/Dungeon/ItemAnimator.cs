/*
 * Drives how one dungeon item looks on screen: its sprite and its own copy of a material, its draw
 * order, a lit or darkened tint, an optional ammo counter, and a coroutine that slides it to a new
 * local position. SetSpriteMaterial has to run before SetIsLit, because SetIsLit writes to the
 * material copy that SetSpriteMaterial creates. The sprite sheet and mask offset are cached so
 * OnApplicationFocus can apply them to that copy again. A torch passed to SetTorchObject has its
 * flare removed through the Flares singleton when this object is destroyed.
 */
using System.Collections;

using UnityEngine;
using TMPro;

using MivaNia.Util;

namespace MivaNia.Dungeon
{
	public class ItemAnimator : MonoBehaviour
	{
		public bool IsAnimating { get; private set; }

		public SpriteRenderer spriteRenderer;

		private Material baseMaterial;
		private Material spriteMaterial;
		private Texture spriteSheet;
		private Vector2 maskOffset;

		private Torch torchObject;

		public GameObject ammoRoot;
		public SpriteRenderer ammoBg;
		public TextMeshPro ammoText;
		public SpriteRenderer ammoIcon;

		private Color origAmmoTextColor;
		private Color origAmmoBgColor;

		private bool currentVisibility = true;

		void Awake()
		{
			IsAnimating = false;
			// The icon material is copied so that the _Darken flag set in SetIsLit changes only
			// this item's icon and not every renderer that shares the asset.
			ammoIcon.sharedMaterial = Material.Instantiate(ammoIcon.sharedMaterial);
			origAmmoTextColor = ammoText.color;
			origAmmoBgColor = ammoBg.color;
		}

		void OnDestroy()
		{
			if (torchObject != null && UnitySingleton<Flares>.Instance != null)
			{
				UnitySingleton<Flares>.Instance.DestroyDynamicFlare(torchObject);
			}
			torchObject = null;
		}

		void OnApplicationFocus()
		{
			if (spriteMaterial != null)
			{
				spriteMaterial.SetTexture("_SpriteSheet", spriteSheet);
				spriteMaterial.SetVector("_MaskOffset", maskOffset);
			}
		}

		public void SetSprite(Sprite sprite)
		{
			spriteRenderer.sprite = sprite;
		}

		public void SetSpriteMaterial(Material mat, Sprite sprite, Vector2 maskOffset)
		{
			spriteRenderer.sprite = sprite;

			// A new copy is made only when the base material changes, and the old copy is
			// destroyed first; otherwise the existing copy is reused.
			if (baseMaterial == null || baseMaterial != mat)
			{
				if (spriteMaterial != null)
				{
					Material.Destroy(spriteMaterial);
				}

				baseMaterial = mat;
				spriteMaterial = Material.Instantiate(mat);
			}

			spriteRenderer.sharedMaterial = spriteMaterial;
			spriteMaterial.SetTexture("_SpriteSheet", sprite.texture);
			spriteMaterial.SetVector("_MaskOffset", maskOffset);

			this.spriteSheet = sprite.texture;
			this.maskOffset = maskOffset;
		}

		public void SetSortingOrder(int sortingOrder, bool isProp)
		{
			// Each sortingOrder step reserves ten slots. With 4, the sprite draws at 40 (43 for
			// props), the ammo background at 41, and the text and icon at 42.
			int order = sortingOrder * 10;
			spriteRenderer.sortingOrder = order + (isProp ? 3 : 0);
			ammoBg.sortingOrder = order + 1;
			ammoText.sortingOrder = order + 2;
			ammoIcon.sortingOrder = order + 2;
		}

		public void SetIsLit(bool isLit)
		{
			spriteMaterial.SetInt("_Darken", isLit ? 0 : 1);

			ammoBg.color = isLit ? origAmmoBgColor : GetDarkenedColor(origAmmoBgColor);
			ammoText.color = isLit ? origAmmoTextColor : GetDarkenedColor(origAmmoTextColor);
			ammoIcon.sharedMaterial.SetInt("_Darken", isLit ? 0 : 1);
		}

		public static Color GetDarkenedColor(Color c)
		{
			const float blackPoint = 0.2196f;
			const float whitePoint = 0.1569f;

			const float redWeight = 0.2989f;
			const float greenWeight = 0.5870f;
			const float blueWeight = 0.1140f;

			float luminance = c.r * redWeight + c.g * greenWeight + c.b * blueWeight;
			// For white (1,1,1) the luminance becomes about 1.158, which gives roughly (0.73,
			// 0.79, 0.95), a bluish grey. The three-argument Color constructor sets alpha to 1.
			luminance = (luminance + blackPoint * redWeight + whitePoint * greenWeight) / (redWeight + greenWeight + blueWeight);
			float lerp = 0.75f;
			return new Color(lerp * (luminance - blackPoint) + 0.0225f, lerp * (luminance - whitePoint) + 0.03825f, lerp * luminance + 0.0775f);
		}

		public void MoveTo(Vector2 targetPosition)
		{
			IsAnimating = true;
			StartCoroutine(Move(targetPosition));
		}

		public void SetVisibility(bool b)
		{
			// Repeated calls with the same value do nothing.
			if (currentVisibility == b)
			{
				return;
			}

			currentVisibility = b;
			spriteRenderer.enabled = b;
			ammoBg.enabled = b;
			ammoIcon.enabled = b;
			ammoText.renderer.enabled = b;
		}

		public void ShowAmmo(Sprite icon, int amount)
		{
			ammoRoot.SetActive(true);
			ammoText.SetText(amount.ToString());
			ammoIcon.sprite = icon;
		}

		public void HideAmmo()
		{
			ammoRoot.SetActive(false);
		}

		IEnumerator Move(Vector2 targetPosition)
		{
			const float speed = 15f;

			Transform t = this.transform;
			Vector2 pos = new Vector2(t.localPosition.x, t.localPosition.y);
			float dist = (pos - targetPosition).magnitude;
			// The duration is the distance divided by 15 units per second, so a 3-unit move takes
			// 0.2 s. At zero distance the loop is skipped, and IsAnimating is already false by the
			// time MoveTo returns.
			float time = dist / speed;

			while (time > 0)
			{
				time -= Time.deltaTime;
				pos = Vector2.MoveTowards(pos, targetPosition, speed * Time.deltaTime);
				t.localPosition = new Vector3(pos.x, pos.y, t.localPosition.z);
				yield return null;
			}

			// Snaps to the exact target after the last frame's step.
			t.localPosition = new Vector3(targetPosition.x, targetPosition.y, t.localPosition.z);
			IsAnimating = false;
		}

		public void SetTorchObject(Torch torchObj)
		{
			torchObject = torchObj;
		}
	}
}
