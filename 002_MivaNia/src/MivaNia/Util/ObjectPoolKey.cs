/*
 * Records which prefab key a pooled clone belongs to; ObjectPool sets it when it creates the clone
 * and reads it on return.
 */
using UnityEngine;
namespace MivaNia.Util
{
	public class ObjectPoolKey : MonoBehaviour
	{
public int key;
	}
}
