/*
 * Shows a tutorial popup at an offset from a transform until Close hides it.
 */
using UnityEngine;

namespace MivaNia.Dungeon
{
	public class ItemsFoundIndicatorTutorial : DialogBase
	{
		public void Open(Transform transform, Vector3 deltaPos)
		{
			this.Attach(transform, deltaPos);
			this.gameObject.SetActive(true);
		}

		public void Close()
		{
			this.gameObject.SetActive(false);
		}
	}
}
