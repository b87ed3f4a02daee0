/*
 * Breaks a sprite into one child object per opaque pixel; the pixels fly along a direction with
 * random scatter, slow down, and vanish after short random lifetimes. Spawn takes the effect from
 * ObjectPool and calls Init. Init reuses pixel objects from earlier runs and grows the three
 * parallel lists only when more pixels are needed. FixedUpdate moves and ages the live pixels,
 * then returns the whole effect to the pool once none are left.
 */
using System.Collections.Generic;
using MivaNia.Util;
using UnityEngine;

public class PixelEffect : MonoBehaviour
{
	public Sprite sprite;

	public GameObject pixelObjPrefab;

	/// <summary>
	/// pixelObjs, pixelVelocities and pixelLifeTimes are indexed together and always grow together,
	/// so they stay the same length.
	/// </summary>
	private List<GameObject> pixelObjs = new List<GameObject>();

	private List<Vector2> pixelVelocities = new List<Vector2>();

	private List<float> pixelLifeTimes = new List<float>();

	/// <summary>
	/// numPixels is how many list entries the current run uses; entries past it are left from
	/// earlier runs and stay hidden.
	/// </summary>
	private int numPixels;

	private int numPixelsAlive;

	public float particleVelocityMin = 6f;

	public float particleVelocityMax = 7.8f;

	public float particleLifeTimeMin = 0.2f;

	public float particleLifeTimeMax = 0.3f;

	public float particleScatterAngleMax = 20f;

	public float particleDecelerationRate = 4f;

	private void Awake()
	{
		// Clones copy this inactive state; Init activates each one it uses.
		pixelObjPrefab.SetActive (false);
	}

	public static void Spawn(GameObject prefab, Transform parent, Vector3 worldPos, Texture2D spriteSheet, Vector2 dir, bool flip)
	{
		GameObject effectObject = ObjectPool.Instance.RequestObject(prefab);
		effectObject.transform.parent = parent;
		// worldPos is applied as a local position under parent.
		effectObject.transform.localPosition = worldPos;
		effectObject.SetActive(true);
		PixelEffect effect = effectObject.GetComponent<PixelEffect>();
		effect.Init(spriteSheet, dir, flip);
	}

	private void Init(Texture2D spriteSheet, Vector2 dir, bool flip)
	{
		// Everything from the previous run is hidden first, because the new run may use fewer
		// pixels.
		foreach (GameObject current in pixelObjs)
			current.SetActive(false);
		
		// Indexing uses sprite.texture.width and the sprite's rect, so spriteSheet must have the
		// same layout as the sprite's texture.
		Color32[] pixels = spriteSheet.GetPixels32();
		int rectX = Mathf.RoundToInt(sprite.textureRect.x);
		int rectY = Mathf.RoundToInt(sprite.textureRect.y);
		int width = Mathf.RoundToInt(sprite.textureRect.width);
		int height = Mathf.RoundToInt(sprite.textureRect.height);
		int count = 0;
		for (int i = 0; i < height; i++)
		{
			for (int j = 0; j < width; j++)
			{
				// Flip mirrors the read column; with width 8, j of 0 reads column 7.
				int srcX = (!flip) ? j : (width - 1 - j);
				// The pixel array is row-major starting at the bottom row, so i counts rows
				// upward, matching the y position below.
				Color32 color = pixels[(rectY + i) * sprite.texture.width + rectX + srcX];
				if (color.a > 0)
				{
					GameObject pixelObj;
					if (count < pixelObjs.Count)
					{
						pixelObj = pixelObjs[count];
					}
					else
					{
						pixelObj = Object.Instantiate<GameObject>(pixelObjPrefab);
						pixelObj.name = "Pixel";
						pixelObj.transform.parent = base.transform;
						this.pixelObjs.Add(pixelObj);
						this.pixelVelocities.Add(Vector2.zero);
						this.pixelLifeTimes.Add(0f);
					}
					pixelObj.SetActive(true);
					SpriteRenderer spriteRenderer = pixelObj.GetComponent<SpriteRenderer>();
					spriteRenderer.color = color;
					Transform pixelTransform = pixelObj.transform;
					// x is centered on the sprite and y starts at -0.5; with width 5 and 100
					// pixels per unit, j of 0 sits at -0.02 and j of 4 at 0.02.
					pixelTransform.localPosition = new Vector3(1f / spriteRenderer.sprite.pixelsPerUnit * (j - 0.5f * (width - 1)), -0.5f + 1f / spriteRenderer.sprite.pixelsPerUnit * (i + 0.5f), 0f);
					pixelTransform.localRotation = Quaternion.identity;
					pixelTransform.localScale = Vector3.one;
					// dir is turned about z by a random angle within the scatter range, then
					// scaled by a random speed between the min and the max.
					Vector3 velocity = Quaternion.AngleAxis(Random.Range(-this.particleScatterAngleMax, this.particleScatterAngleMax), Vector3.forward) * dir * Random.Range(this.particleVelocityMin, this.particleVelocityMax);
					this.pixelVelocities[count] = new Vector2(velocity.x, velocity.y);
					// Squaring the random value biases lifetimes toward the minimum; a draw of 0.5
					// gives 0.2 + 0.1 × 0.25 = 0.225 s.
					this.pixelLifeTimes[count] = this.particleLifeTimeMin + (this.particleLifeTimeMax - this.particleLifeTimeMin) * Mathf.Pow(Random.Range(0f, 1f), 2f);
					count++;
				}
			}
		}
		this.numPixels = count;
		this.numPixelsAlive = this.numPixels;
	}

	private void FixedUpdate()
	{
		for (int i = 0; i < this.numPixels; i++)
		{
			if (this.pixelObjs[i].activeSelf)
			{
				float speed = this.pixelVelocities[i].magnitude;
				// Below 0.1 speed, a pixel stops instead of creeping.
				if (speed < 0.1f)
				{
					this.pixelVelocities[i] = Vector2.zero;
				}
				else
				{
					Vector2 velocity = this.pixelVelocities[i];
					// Capping at the current speed keeps deceleration from reversing direction; a
					// rate of 4 with a step of 0.02 s removes 0.08 per step.
					float deceleration = Mathf.Min(speed, this.particleDecelerationRate * Time.fixedDeltaTime);
					this.pixelVelocities[i] = velocity - deceleration * velocity.normalized;
				}
				Transform pixelTransform = this.pixelObjs[i].transform;
				pixelTransform.localPosition += (Vector3)this.pixelVelocities[i] * Time.fixedDeltaTime;
				this.pixelLifeTimes[i] -= Time.fixedDeltaTime;
				if (this.pixelLifeTimes[i] < 0f)
				{
					this.pixelObjs[i].SetActive(false);
					// A pixel is counted down once, because it is then inactive and skipped on
					// later steps.
					this.numPixelsAlive--;
				}
			}
		}
		// A sprite with no opaque pixels leaves zero alive, so the effect returns to the pool on
		// its first physics step.
		if (this.numPixelsAlive <= 0)
		{
			ObjectPool.Instance.ReturnObject(base.gameObject);
		}
	}
}
