/*
 * Drives one pooled smoke tile through the appear, hold and fade states of its Animator. The
 * timing makes the cloud grow outward from its centre and clear from its edge inwards. Spawn takes
 * an object from the pool and calls Init, which starts Run with delays derived from the tile's
 * distance from the centre and the cloud's radius. Stop lets Run move on to fading, and
 * FadeOutFinished ends the wait so the object can go back to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MivaNia.Dungeon {
    public class SmokeBomb : MonoBehaviour {
        public float propagationVelocity = 10;

        bool stopRequested = false;
        bool animationFinished = false;
        Coroutine runCoroutine;

        public void FadeOutFinished() {
            this.animationFinished = true;
        }

        void OnDisable() {
            // Unity stops coroutines on disable, so the handle is dropped here and Refresh does
            // not try to stop a coroutine that is no longer running.
            this.runCoroutine = null;
        }

        /*
         * 0: Normal
         * 1: NormalTop
         * 2: Gas
         * 3: GasTop
         * 
         */
        public enum TileType {
            Normal = 0,
            NormalTop,
            Gas,
            GasTop,
        }

        public static SmokeBomb Spawn(GameObject prefab, Transform parent, Vector3 worldPos, float distFromCenter, float maxDistFromCenter, TileType tileType, bool fadeIn) {
            var obj = MivaNia.Util.UnitySingleton<MivaNia.Util.ObjectPool>.Instance.RequestObject(prefab);
            obj.transform.parent = parent;
            obj.SetActive(true);
            var script = obj.GetComponent<SmokeBomb>();
            script.Init(worldPos, distFromCenter, maxDistFromCenter, tileType, fadeIn);
            return script;
        }

        private void Init(Vector3 worldPos, float distFromCenter, float maxDistFromCenter, TileType tileType, bool fadeIn) {
            this.transform.position = worldPos;
            // With a propagationVelocity of 10, a tile 3 from the centre of a radius-5 cloud
            // appears after 0.3 s when fadeIn is set, and starts fading 0.2 s after Stop. The
            // centre tile waits 0.5 s.
            this.runCoroutine = StartCoroutine(this.Run(
                fadeIn ? distFromCenter / this.propagationVelocity : 0,
                (maxDistFromCenter - distFromCenter) / this.propagationVelocity,
                tileType));
        }

        public void Refresh(float distFromCenter, float maxDistFromCenter, TileType tileType) {
            // Restarting resets both flags and skips the appear delay, so an existing tile returns
            // to holding right away.
            if (this.runCoroutine != null) StopCoroutine(this.runCoroutine);
            this.runCoroutine = StartCoroutine(this.Run(
                0,
                (maxDistFromCenter - distFromCenter) / this.propagationVelocity,
                tileType));
        }

        IEnumerator Run(float appearDelay, float disappearDelay, TileType tileType) {
            this.stopRequested = false;
            this.animationFinished = false;
            var animator = this.GetComponent<Animator>();
            animator.SetInteger("Type", (int)tileType);
            animator.SetInteger("State", 0);
            yield return null;
            // State 0 is held for one frame plus the appear delay before switching to 1.
            yield return new WaitForSeconds(appearDelay);
            animator.SetInteger("State", 1);
            while (!this.stopRequested) {
                yield return null;
            }
            yield return new WaitForSeconds(disappearDelay);
            animator.SetInteger("State", 2);
            var t0 = Time.time;
            // The wait also ends after 10 seconds, so the object is returned to the pool even if
            // FadeOutFinished is never called.
            while (!this.animationFinished && Time.time - t0 < 10) {
                yield return null;
            }
            MivaNia.Util.UnitySingleton<MivaNia.Util.ObjectPool>.Instance.ReturnObject(this.gameObject);
        }

        public void Stop() {
            this.stopRequested = true;
        }
    }
}
