/*
 * Drops physics copies of the stage's non-hero actors into a box of colliders fitted to the stage
 * camera's view. Awake finds the actors root and the four walls by scene path. SetupPhysics, run
 * as a coroutine, places the walls after one frame and then starts dropMonsters, which spawns one
 * pooled body per actor at intervals. Every spawned body is kept in monsters so that Stop can hand
 * them all back to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MivaNia.Dungeon {
    public class MonsterDropper : MonoBehaviour {
        public GameObject monsterDropperBodyPrefab;
        public Camera stageCamera;
        public PhysicsMaterial2D monsterMaterial;
        public Vector2 monsterColliderOffset = new Vector2(0, 5.0f / 8.0f);

        private Transform actorsRoot;
        private BoxCollider2D floorCollider;
        private BoxCollider2D ceilingCollider;
        private BoxCollider2D rightCollider;
        private BoxCollider2D leftCollider;
        private List<Rigidbody2D> monsters = new List<Rigidbody2D>();

        public float timeBetweenDrops;
        public float monsterScale;
        public float monsterGravityScale;
        public float shakeFactor;
        public float monsterAngularDrag;
        public float monsterMass;
        public float velocityVariance;
        public float velocityMul;
        public float rotationVariance;
        public float rotationMul;
        public float sideWallOffset;
        public Color monsterSpriteColor;
        public Vector2 monsterColliderSize;

        Rnd rnd = new Rnd();
        private Vector2 lastAccel = new Vector2();

        void Awake() {
            // GameObject.Find returns null for a missing path, so each of these lines throws if
            // the scene lacks that object.
            this.actorsRoot = GameObject.Find("StageView/Actors").transform;
            this.floorCollider = GameObject.Find("StageView/CorpseColliders/Floor").GetComponent<BoxCollider2D>();
            this.ceilingCollider = GameObject.Find("StageView/CorpseColliders/Ceiling").GetComponent<BoxCollider2D>();
            this.leftCollider = GameObject.Find("StageView/CorpseColliders/Left").GetComponent<BoxCollider2D>();
            this.rightCollider = GameObject.Find("StageView/CorpseColliders/Right").GetComponent<BoxCollider2D>();
        }
        public void Update() { }
        public void FixedUpdate() { }

        public IEnumerator SetupPhysics() {
            yield return null; // wait 1 frame or stage camera will be in wrong rotation

            // Both offsets are measured from the bottom-centre screen point: the floor sits half a
            // unit below it and the ceiling 40.5 units above it.
            this.floorCollider.transform.position = this.stageCamera.ScreenToWorldPoint(new Vector3(this.stageCamera.pixelWidth / 2, 0, 0)) + new Vector3(0, -0.5f, 0);
            this.ceilingCollider.transform.position = this.stageCamera.ScreenToWorldPoint(new Vector3(this.stageCamera.pixelWidth / 2, 0, 0)) + new Vector3(0, 40.5f, 0);
            // The side walls are pushed outward from the bottom screen corners by 0.5 plus
            // sideWallOffset, so raising sideWallOffset widens the box on both sides.
            this.leftCollider.transform.position = this.stageCamera.ScreenToWorldPoint(new Vector3(0, 0, 0)) + new Vector3(-0.5f - sideWallOffset, 0, 0);
            this.rightCollider.transform.position = this.stageCamera.ScreenToWorldPoint(new Vector3(this.stageCamera.pixelWidth, 0, 0)) + new Vector3(0.5f + sideWallOffset, 0, 0);

            StartCoroutine(this.dropMonsters());
        }

        IEnumerator dropMonsters() {
            // childCount is read on every pass. Only children with a non-hero ActorAnimator get a
            // body, and skipped children cost no wait.
            for (int i = 0; i < this.actorsRoot.childCount; ++i) {
                var srcObj = this.actorsRoot.GetChild(i).gameObject;
                var script = srcObj.GetComponent<ActorAnimator>();
                if (script == null || script.IsHero) continue;

                var obj = MivaNia.Util.UnitySingleton<MivaNia.Util.ObjectPool>.Instance.RequestObject(this.monsterDropperBodyPrefab);
                obj.transform.parent = this.floorCollider.transform.parent;
                Vector3 dropPos;
                // The spawn point is two units above the top-centre of the screen, and z is forced
                // to 0 so the body is not placed at the camera's depth.
                dropPos = this.stageCamera.ScreenToWorldPoint(new Vector3(this.stageCamera.pixelWidth / 2, this.stageCamera.pixelHeight, 0))
                        + new Vector3(0, 2, 0);
                dropPos.z = 0;
                obj.transform.position = dropPos;
                obj.transform.localScale = new Vector3(this.monsterScale, this.monsterScale, 1.0f);

                var rend = obj.GetComponent<SpriteRenderer>();
                rend.color = this.monsterSpriteColor;
                rend.sprite = script.spriteRenderer.sprite;
                rend.sharedMaterial = script.spriteRenderer.sharedMaterial;

                Rigidbody2D body = obj.GetComponent<Rigidbody2D>();
                body.gravityScale = this.monsterGravityScale;
                body.mass = this.monsterMass;
                body.angularDrag = this.monsterAngularDrag;

                // Each body starts with only a random horizontal speed,
                // NormalDouble(velocityVariance) times velocityMul, and gravity does the falling.
                // Spin is drawn the same way from rotationVariance and rotationMul.
                body.velocity = new Vector2((float)this.rnd.NormalDouble(this.velocityVariance), 0) * this.velocityMul;
                body.angularVelocity = (float)this.rnd.NormalDouble(this.rotationVariance) * this.rotationMul;

                this.monsters.Add(body);

                var collider = obj.GetComponent<BoxCollider2D>();
                collider.sharedMaterial = this.monsterMaterial;
                collider.size = this.monsterColliderSize;
                collider.offset = this.monsterColliderOffset;

                // With a timeBetweenDrops of 0.2 and five monsters, the last drop comes 0.8 s
                // after the first.
                yield return new WaitForSeconds(this.timeBetweenDrops);
            }
        }

        public void Stop() {
            for (int a = 0; a < this.monsters.Count; ++a) {
                MivaNia.Util.UnitySingleton<MivaNia.Util.ObjectPool>.Instance.ReturnObject(monsters[a].gameObject);
            }
            // Clearing the list means a second Stop releases nothing. Only bodies already dropped
            // are released.
            this.monsters.Clear();
        }
    }
}
