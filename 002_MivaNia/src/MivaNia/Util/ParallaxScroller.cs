/*
 * Drives a parallax shader on a private copy of the Image's material. Each frame, the vertical
 * movement of the ScrollRect content, divided by the screen height and scaled by distance, is
 * added to offset, and tiling, offset, velocity and rotation are written to the shader.
 */
using UnityEngine;
using UnityEngine.UI;
namespace MivaNia.Util
{
	[RequireComponent(typeof(Image))]
	public class ParallaxScroller : MonoBehaviour
	{
		public ScrollRect scroll;

		public Vector2 velocity = new Vector2(0.05f, 0f);

		public Vector2 tiling = new Vector2(750f, 750f);

		public float distance = 0.5f;

		public float rotation;

		private Material parallax;

		private float? lastScrollPos;

		private float offset;

		private void Awake()
		{
			Graphic component = base.GetComponent<Graphic>();
			if (component != null)
			{
				// Copying the material keeps the property writes below from changing other
				// Graphics that share the original.
				this.parallax = new Material(component.material);
				component.material = this.parallax;
			}
		}

		private void Update()
		{
			if (this.parallax == null)
			{
				// Without a Graphic at Awake there is no material to drive, so Update does
				// nothing.
				return;
			}
			if (this.scroll != null)
			{
				float scrollPos = this.scroll.content.anchoredPosition.y / Screen.height;
				if (this.lastScrollPos.HasValue)
				{
					// For example, content moving from y 0 to 192 on a 1920-pixel screen changes
					// scrollPos by 0.1, so offset changes by -0.05 at distance 0.5.
					float delta = (this.lastScrollPos.Value - scrollPos) * this.distance;
					this.offset += delta;
				}
				// The first frame only records the position, so the starting scroll does not jump
				// the offset.
				this.lastScrollPos = new float?(scrollPos);
			}
			this.parallax.SetVector("_Tiling", new Vector4(this.tiling.x, this.tiling.y, 0f, 1f));
			this.parallax.SetVector("_Offset", new Vector2(0f, this.offset));
			this.parallax.SetVector("_Velocity", this.velocity);
			// The factor converts degrees to radians.
			this.parallax.SetFloat("_Rotation", this.rotation * 0.0174532924f);
		}
	}
}
