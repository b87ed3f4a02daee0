/*
 * A two-layer form of the parallax scroller. The background layer takes the Image's main texture,
 * and the foreground layer takes an optional texture set in the inspector. Both layers share
 * tiling and the scroll-driven offset. With a foreground, the background drifts at half velocity
 * and without rotation while the foreground gets the full values; without one, the background gets
 * the full velocity and rotation.
 */
using UnityEngine;
using UnityEngine.UI;
namespace MivaNia.Util
{
	[RequireComponent(typeof(Image))]
	public class ParallaxScrollerOpaque : MonoBehaviour
	{
		public ScrollRect scroll;

		public Vector2 velocity = new Vector2(0.05f, 0f);

		public Vector2 tiling = new Vector2(750f, 750f);

		public float distance = 0.5f;

		public float rotation;

		private Material parallax;

		private Texture2D background;

		public Texture2D foreground;

		private float? lastScrollPos;

		private float offset;

		private void Awake()
		{
			Graphic component = base.GetComponent<Graphic>();
			if (component != null)
			{
				this.parallax = new Material(component.material);
				// The as-cast leaves background null when the main texture is not a Texture2D.
				this.background = (component.mainTexture as Texture2D);
				component.material = this.parallax;
			}
		}

		private void Update()
		{
			if (this.parallax == null)
			{
				return;
			}
			if (this.scroll != null)
			{
				float scrollPos = this.scroll.content.anchoredPosition.y / Screen.height;
				if (this.lastScrollPos.HasValue)
				{
					// For example, content moving from y 0 to 192 on a 1920-pixel screen gives a
					// delta of -0.05 at distance 0.5.
					float delta = (this.lastScrollPos.Value - scrollPos) * this.distance;
					this.offset += delta;
				}
				this.lastScrollPos = new float?(scrollPos);
			}
			// Rotation goes to the background only when there is no foreground to carry it.
			float backgroundRotation = (this.foreground == null) ? this.rotation : 0f;
			// With a velocity of (0.05, 0) and a foreground, the background moves at (0.025, 0).
			Vector2 backgroundVelocity = (!(this.foreground == null)) ? (this.velocity / 2f) : this.velocity;
			this.parallax.SetTexture("_MainTex0", this.background);
			this.parallax.SetVector("_Tiling0", new Vector4(this.tiling.x, this.tiling.y, 0f, 1f));
			this.parallax.SetVector("_Offset0", new Vector2(0f, this.offset));
			this.parallax.SetVector("_Velocity0", backgroundVelocity);
			this.parallax.SetFloat("_Rotation0", backgroundRotation * 0.0174532924f);
			this.parallax.SetTexture("_MainTex1", this.foreground);
			this.parallax.SetVector("_Tiling1", new Vector4(this.tiling.x, this.tiling.y, 0f, 1f));
			this.parallax.SetVector("_Offset1", new Vector2(0f, this.offset));
			this.parallax.SetVector("_Velocity1", this.velocity);
			this.parallax.SetFloat("_Rotation1", this.rotation * 0.0174532924f);
		}
	}
}
