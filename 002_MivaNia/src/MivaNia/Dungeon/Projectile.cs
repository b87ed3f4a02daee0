/*
 * Moves a pooled projectile in tile coordinates from a start tile to a destination. When an Actor
 * is given, the destination is that Actor's live position, so a moving target is followed. Spawn
 * takes an object from the pool, parents it and calls Init, which stores the flight data and
 * starts Run. Run plays an optional emergence animation, then flies with an optional flare in tow
 * and invokes the finished callback on arrival. Depending on the attack result it then explodes or
 * keeps flying off screen, and finally it returns the object to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MivaNia.Dungeon {
    public class Projectile : MonoBehaviour {
        /// <summary>
        /// None adds no flare. Normal and Soul choose which kind of flare Run asks Flares to add at
        /// the start tile.
        /// </summary>
        public enum FlareType {
            None = 0,
            Normal,
            Soul,
        };
        public string emergenceAnim;
        public string explosionAnim;
        public FlareType flareType;
        public bool rotateSprite;
        public float velocity = 12.0f;
        public float minDuration;

        TorvaRio.Math.IntVec2 startPos;
        Actor target;
        TorvaRio.Math.IntVec2 tgtPos;
        AttackResult result;
        Camera cam;
        Flares flares;
        System.Action finishedDelegate;
        Torch torchObj;

        public static void Spawn(GameObject prefab, Transform parent, Camera cam, Flares flares, TorvaRio.Math.IntVec2 startPos, Actor target, TorvaRio.Math.IntVec2 tgtPos, AttackResult result = default(AttackResult), System.Action finishedDelegate = null, Sprite overrideSprite = null) {
            var projectile = MivaNia.Util.UnitySingleton<MivaNia.Util.ObjectPool>.Instance.RequestObject(prefab);
            projectile.SetActive(true);
            // Passing false keeps the object's local transform values under the new parent instead
            // of preserving its world position.
            projectile.transform.SetParent(parent, false);

            if (overrideSprite != null) {
                var renderer = projectile.GetComponent<SpriteRenderer>();
                renderer.sprite = overrideSprite;
            }

            var script = projectile.GetComponent<Projectile>();
            script.Init(startPos, target, tgtPos, result, cam, flares, finishedDelegate);
        }

        TorvaRio.Math.IntVec2 CurrentTgtPos {
            get {
                // A set target wins over tgtPos, so the destination can change while the
                // projectile is in flight.
                return this.target != null ? target.Position : this.tgtPos;
            }
        }

        private void Init(TorvaRio.Math.IntVec2 startPos, Actor target, TorvaRio.Math.IntVec2 tgtPos, AttackResult result, Camera cam, Flares flares, System.Action finishedDelegate) {
            this.startPos = startPos;
            this.target = target;
            this.tgtPos = tgtPos;
            this.result = result;
            this.cam = cam;
            this.flares = flares;
            this.finishedDelegate = finishedDelegate;
            this.torchObj = null;

            this.StartCoroutine(this.Run());
        }

        /// <summary>
        /// Releases a flare that is still held if the object is disabled before Run has finished.
        /// </summary>
        void OnDisable() {
            if (this.flares != null && this.torchObj != null) {
                this.flares.DestroyDynamicFlare(torchObj);
                this.torchObj = null;
            }
        }

        IEnumerator Run() {
            var t = this.transform;
            // Every position in Run adds 0.5 to each tile coordinate, so tile (3,2) is placed at
            // (3.5, 2.5).
            t.localPosition = new Vector3(startPos.x + 0.5f, startPos.y + 0.5f, 0);
            if (this.rotateSprite && this.CurrentTgtPos != this.startPos) {
                var delta = (Vector2)this.CurrentTgtPos + 0.5f * Vector2.one - new Vector2(t.localPosition.x, t.localPosition.y);
                var dir = delta.normalized;
                // Up is set to dir turned 90° counter-clockwise, which turns the sprite's x axis
                // to point along dir.
                t.localRotation = Quaternion.LookRotation(Vector3.forward, new Vector3(-dir.y, dir.x, 0));
            } else {
                t.localRotation = Quaternion.identity;
            }

            this.torchObj = null;
            switch (this.flareType) {
                case FlareType.Normal:
                    this.torchObj = this.flares.AddDynamicFlare(this.startPos);
                    break;
                case FlareType.Soul:
                    this.torchObj = this.flares.AddSoulFlare(this.startPos);
                    break;
            }

            yield return null;
            if (!string.IsNullOrEmpty(this.emergenceAnim)) {
                var animator = this.GetComponent<Animator>();
                animator.Play(this.emergenceAnim);
                while (true) {
                    yield return null;
                    var info = animator.GetCurrentAnimatorStateInfo(0);
                    // length times normalizedTime is the time spent in the state, so the wait ends
                    // after one second of playback or as soon as the animator leaves the named
                    // state.
                    if (!info.IsName(this.emergenceAnim) || info.length * info.normalizedTime > 1f) {
                        break;
                    }
                }
            }

            var destPos = this.CurrentTgtPos;
            if (this.startPos != destPos) {
                var startTime = Time.time;
                // A minDuration above about zero caps the speed so the flight lasts at least that
                // long. For example, 6 tiles with a minDuration of 1 and a velocity of 12 gives 6
                // tiles per second.
                var vel = minDuration > 0.0001f ? System.Math.Min(((Vector2)(destPos - this.startPos)).magnitude / this.minDuration, this.velocity) : this.velocity;
                while (true) {
                    var endPos = this.CurrentTgtPos;
                    var delta = (Vector2)endPos + 0.5f * Vector2.one - new Vector2(t.localPosition.x, t.localPosition.y);
                    var dist = delta.magnitude;
                    var progress = vel * Time.deltaTime;
                    // The loop stops when the next step would reach or pass the target, or after 2
                    // seconds. Without the time limit, a target that keeps moving away could hold
                    // the projectile indefinitely.
                    if (dist <= progress || Time.time - startTime > 2f) {
                        break;
                    }

                    var dir = delta / dist;
                    t.localPosition += progress * (Vector3)dir;
                    if (this.rotateSprite) {
                        t.localRotation = Quaternion.LookRotation(Vector3.forward, new Vector3(-dir.y, dir.x, 0));
                    }
                    if (this.torchObj != null) {
                        this.torchObj.transform.localPosition = t.localPosition;
                    }
                    yield return null;
                }
            } else {
                var startTime = Time.time;
                // When start and destination are the same tile there is no flight, only a
                // half-second pause before the arrival steps.
                while (Time.time - startTime < 0.5f) {
                    yield return null;
                }
            }

            var finalEndPos = this.CurrentTgtPos;
            // Snaps onto the current target tile, whether the flight ended by arrival or by the
            // time limit.
            t.localPosition = new Vector3(finalEndPos.x + 0.5f, finalEndPos.y + 0.5f, 0);
            t.localRotation = Quaternion.identity;
            if (this.torchObj != null) {
                this.torchObj.transform.localPosition = this.transform.localPosition;
            }
            if (this.finishedDelegate != null) {
                this.finishedDelegate();
            }
            // The callback runs before any explosion or fly-off and is cleared, so it fires at
            // most once per Init.
            this.finishedDelegate = null;
            // A hit (the default) or a critical hit explodes in place; other results keep flying.
            if (this.result == default(AttackResult) || this.result == AttackResult.CriticalHit) {
                if (this.torchObj != null) {
                    this.flares.DestroyDynamicFlare(torchObj);
                    this.torchObj = null;
                }
                if (!string.IsNullOrEmpty(this.explosionAnim)) {
                    var animator = this.GetComponent<Animator>();
                    animator.Play(this.explosionAnim);
                    while (true) {
                        yield return null;
                        var info = animator.GetCurrentAnimatorStateInfo(0);
                        if (!info.IsName(this.explosionAnim) || info.length * info.normalizedTime > 1f) {
                            break;
                        }
                    }
                }
            } else if (this.startPos != finalEndPos) {
                // continue a bit since it didn't hit anything yet.
                var delta = (Vector2)(finalEndPos - this.startPos);
                var dir = delta.normalized;

                if (this.result == AttackResult.Miss) {
                    // A miss turns the reversed direction by up to ±0.4π radians (±72°), so the
                    // projectile flies back toward the start side rather than on past the target.
                    var randomAngle = Random.Range(-Mathf.PI / 2 * 0.8f, Mathf.PI / 2 * 0.8f);
                    dir = -new Vector2(
                        dir.x * Mathf.Cos(randomAngle) - dir.y * Mathf.Sin(randomAngle),
                        dir.x * Mathf.Sin(randomAngle) + dir.y * Mathf.Cos(randomAngle));
                }

                if (this.rotateSprite) {
                    t.localRotation = Quaternion.LookRotation(Vector3.forward, new Vector3(-dir.y, dir.x, 0));
                }
                var viewportPos = this.cam.WorldToViewportPoint(t.localPosition);
                // The viewport rectangle is enlarged by a quarter on every side, so the fly-off
                // continues until the projectile is well past the screen edge. This phase moves at
                // the uncapped velocity.
                var viewportRect = new Rect(-0.25f, -0.25f, 1.5f, 1.5f);
                while (viewportRect.Contains(viewportPos)) {
                    t.localPosition += (Vector3)(dir * this.velocity * Time.deltaTime);
                    if (this.torchObj != null) {
                        this.torchObj.transform.localPosition = t.localPosition;
                    }
                    viewportPos = this.cam.WorldToViewportPoint(t.localPosition);
                    yield return null;
                }
            }

            if (this.torchObj != null) {
                // Releases a flare still held after the fly-off, then hands the object back to the
                // pool.
                this.flares.DestroyDynamicFlare(torchObj);
            }
            MivaNia.Util.UnitySingleton<MivaNia.Util.ObjectPool>.Instance.ReturnObject(this.gameObject);
        }
    }
}
