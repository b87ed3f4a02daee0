using UnityEngine;

namespace MivaNia.Dungeon
{
	// Configured in the editor as required, a preset Prefabs of torches
	// Torches are only visible when looked at from certain directions, this means rather than just a
	// bool visibleSouth, they have mask test functions: DirectionMask
	public class Torch : MonoBehaviour
	{
		public bool visibleFromNorth;
		public bool visibleFromSouth;
		public bool visibleFromWest;
		public bool visibleFromEast;

		ParticleSystem[] particleSystems;
		SpriteRenderer[] renderers;

	    public Torch()
	    {}

		public int DirectionMask
		{
			get
			{ 
				// One bit per direction, shifted by the Direction value, so a mask test is a
				// single AND.
				return
					(visibleFromNorth ? (1 << (int)Direction.N) : 0) |
					(visibleFromSouth ? (1 << (int)Direction.S) : 0) |
					(visibleFromWest ? (1 << (int)Direction.W) : 0) |
					(visibleFromEast ? (1 << (int)Direction.E) : 0);
			}
		}

		void Awake()
		{
			particleSystems = GetComponentsInChildren<ParticleSystem>();
			renderers = GetComponentsInChildren<SpriteRenderer>();
		}

		public void Init(int sortingOrder)
		{
			// Only sprites outside the default sorting layer take the given sorting order
			foreach (var r in renderers)
			{
				// Sprites on the default layer (ID 0) keep their own order and stay visible
				// always.
				if (r.sortingLayerID != 0)
				{
					r.sortingOrder = sortingOrder;

				}
			}
		}

		// Hide or show all sprites that are on non-default sorting layers
		public void UpdateVisibility(bool isVisible)
		{
			for (int i = 0; i < renderers.Length; i++)
			{
				if (renderers[i].sortingLayerID != 0)
				{
					renderers[i].enabled = isVisible;
				}
			}

			for (int i = 0; i < particleSystems.Length; i++)
			{
				// Particles are toggled by activating their objects, which also stops and restarts
				// their emission.
				particleSystems[i].gameObject.SetActive(isVisible);
			}
		}
	}
}
