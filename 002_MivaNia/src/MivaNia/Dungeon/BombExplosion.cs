using UnityEngine;
using System.Collections;

namespace MivaNia.Dungeon {
    /// <summary>
    /// One pooled explosion tile of a bomb; tiles further from the centre go off later, so the
    /// blast spreads outward, and each tile returns itself to the pool when its animation is over.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class BombExplosion : MonoBehaviour {
        public float propagationVelocity = 10;
        public float duration = 0.6f;

        public static BombExplosion Spawn(GameObject prefab, Transform parent, Vector3 worldPos, float distFromCenter, bool isCenter) {
            var obj = MivaNia.Util.UnitySingleton<MivaNia.Util.ObjectPool>.Instance.RequestObject(prefab);
            obj.transform.parent = parent;
            obj.SetActive(true);
            var script = obj.GetComponent<BombExplosion>();
            script.transform.position = worldPos;
            script.StartCoroutine(script.Run(distFromCenter / script.propagationVelocity, isCenter));
            return script;
        }

        IEnumerator Run(float delay, bool isCenter) {
            yield return new WaitForSeconds(delay);
            GetComponent<Animator>().Play(isCenter ? "ExplosionCenter" : "Explosion");
            yield return new WaitForSeconds(duration);
            MivaNia.Util.UnitySingleton<MivaNia.Util.ObjectPool>.Instance.ReturnObject(this.gameObject);
        }
    }
}
