/*
 * Reuses GameObjects per prefab. RequestObject looks up a free object by the prefab's instance id;
 * on a miss it instantiates a clone and tags it with an ObjectPoolKey holding that id.
 * ReturnObject uses the tag to file the object under the right key, after deactivating it and
 * moving it under the pool.
 */
using Rallevan;
using UnityEngine;
namespace MivaNia.Util
{
	public class ObjectPool : UnitySingleton<ObjectPool>
	{
		private SimpleObjectPool pool = new SimpleObjectPool();

		public GameObject RequestObject(GameObject prefab)
		{
			int key = prefab.GetInstanceID();
			// A null result means no free object exists for this prefab.
			GameObject obj = this.pool.RequestObject(prefab.GetInstanceID());
			if (obj == null)
			{
				obj = Object.Instantiate<GameObject>(prefab);
				ObjectPoolKey poolKey = obj.AddComponent<ObjectPoolKey>();
				poolKey.key = key;
			}
			// Reused and new objects get the same reset; the local values are relative to whatever
			// parent the object has now, which is the pool after a return.
			obj.SetActive(true);
			Transform transform = obj.transform;
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one;
			transform.localRotation = Quaternion.identity;
			return obj;
		}

		public void ReturnObject(GameObject obj)
		{
			obj.SetActive(false);
			obj.transform.SetParent(base.transform);
			// This needs the ObjectPoolKey added in RequestObject, so only objects obtained from
			// this pool can be returned.
			this.pool.ReturnObject(obj.GetComponent<ObjectPoolKey>().key, obj);
		}
	}
}
