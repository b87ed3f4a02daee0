/*
 * Hands this component's own game object back to the shared ObjectPool, which deactivates it and
 * files it under its prefab key.
 */
using MivaNia.Util;
using UnityEngine;
namespace MivaNia.Dungeon
{
	public class ReturnToPool : MonoBehaviour
	{
		public void Return()
		{
			ObjectPool.Instance.ReturnObject(base.gameObject);
		}
	}
}
