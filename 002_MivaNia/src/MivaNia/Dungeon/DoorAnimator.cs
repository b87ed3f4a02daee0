/*
 * Renders one door from a background, a door sprite, a lock and a two-layer lock-pick meter. Awake
 * gives the door its own sprite copy and a quad mesh, and LateUpdate crops that mesh whenever
 * yOffset changes. Open and Close drive the Animator's State parameter, and OnEnable replays the
 * remembered state instantly. DisplayLockPickMeter starts a meter that Update advances and later
 * hides. SetSpriteMaterial creates the per-door material that SetIsLit and SetVisibility modify,
 * so it must run before those two.
 */
using UnityEngine;
using UnityEngine.UI;
using MivaNia.Messages;
using MivaNia.Util;
using MivaNia.Engine;
using DarkTonic.MasterAudio;

namespace MivaNia.Dungeon
{
public class DoorAnimator : MonoBehaviour
    {
        /// <summary>
        /// The meter hides this many seconds after DisplayLockPickMeter, counted from the call and
        /// not from the end of the fill.
        /// </summary>
        public float lockPickMeterDisplayDuration = 2f;
        /// <summary>
        /// Meter fill per second, in the same 0 to 1 units as the values passed to
        /// DisplayLockPickMeter.
        /// </summary>
        public float lockPickMeterSpeed = 0.5f;
        /// <summary>
        /// Number of leading meter sprites folded into the lowest progress step; see
        /// UpdateLockPickMeter.
        /// </summary>
        public int lockPickMeterMinValue = 1;

        public SpriteRenderer bgRenderer;
        public SpriteRenderer doorRenderer;
        public float yOffset;
        /// <summary>
        /// Starts at 0, so a yOffset of 0 triggers no geometry update; the quad built in Awake
        /// already matches that case.
        /// </summary>
        private float prevYOffset;
        public SpriteRenderer lockRenderer;
        public SpriteRenderer lockPickMeter;
        public SpriteRenderer lockPickMeterOverlay;

        private Animator animator;
        /// <summary>
        /// Quad corners in sprite pixel coordinates, rewritten in LateUpdate and reused rather than
        /// reallocated.
        /// </summary>
        private Vector2[] vertices;
        private ushort[] triangles;
        private Sprite doorSpriteCopy;
        private bool lockPickAnimating;
        private float lockPickCurrentValue;
        private float lockPickTargetValue;
        private float lockPickT;

        private bool isOpen;
        private Material baseMaterial;
        private Material spriteMaterial;
        private Texture2D spriteSheet;
        private Texture2D maskSheet;
        private Texture2D shadowSheet;

        private void Awake()
        {
            animator = GetComponent<Animator>();

            // The door gets its own sprite copy so cropping it leaves other doors untouched.
            doorSpriteCopy = Instantiate(doorRenderer.sprite);
            doorRenderer.sprite = doorSpriteCopy;

            var rect = doorRenderer.sprite.rect;
            vertices = new[] {
                new Vector2(0, 0),
                new Vector2(rect.width, 0),
                new Vector2(rect.width, rect.height),
                new Vector2(0, rect.height),
            };
            // Two triangles, 0-1-2 and 0-2-3, cover the quad.
            triangles = new ushort[] { 0, 1, 2, 0, 2, 3 };
        }

        /// <summary>
        /// Re-applies the three textures last passed to SetSpriteMaterial, if a material instance
        /// exists.
        /// </summary>
        void OnApplicationFocus()
        {
            if (spriteMaterial != null)
            {
                spriteMaterial.SetTexture("_SpriteSheet", spriteSheet);
                spriteMaterial.SetTexture("_MaskSheet", maskSheet);
                spriteMaterial.SetTexture("_ShadowSheet", shadowSheet);
            }
        }

        /// <summary>
        /// While animating, the value rises toward the target and stops exactly on it. The meter
        /// hides once the value is above 0.999 or the display time has passed. For example, a fill
        /// from 0.2 to 0.8 at 0.5 per second takes 1.2 s, leaving 0.8 s of the default 2 s shown
        /// full.
        /// </summary>
        void Update()
        {
            if (lockPickMeter.gameObject.activeSelf)
            {
                if (lockPickAnimating)
                {
                    lockPickCurrentValue += Time.deltaTime * lockPickMeterSpeed;
                    if (lockPickCurrentValue >= lockPickTargetValue)
                    {
                        lockPickCurrentValue = lockPickTargetValue;
                        lockPickAnimating = false;
                    }
                    UpdateLockPickMeter();
                }

                if (lockPickCurrentValue > 0.999f || Time.time >= lockPickT + lockPickMeterDisplayDuration)
                    lockPickMeter.gameObject.SetActive(false);
            }
        }

        void LateUpdate()
        {
            if (yOffset != prevYOffset)
            {
                prevYOffset = yOffset;

                var rect = doorRenderer.sprite.rect;
                var pixelsPerUnit = doorRenderer.sprite.pixelsPerUnit;

                doorRenderer.transform.localPosition = new Vector3(0, yOffset, 0);
                // Moving the door down crops its bottom at the original edge. For example, yOffset
                // -0.5 at 32 pixels per unit raises the bottom corners by 16 pixels. A positive
                // offset clamps to 0 and crops nothing.
                vertices[0] = new Vector2(0, Mathf.Clamp(-yOffset * pixelsPerUnit, 0, rect.height));
                vertices[1] = new Vector2(rect.width, Mathf.Clamp(-yOffset * pixelsPerUnit, 0, rect.height));
                vertices[2] = new Vector2(rect.width, rect.height);
                vertices[3] = new Vector2(0, rect.height);
                // OverrideGeometry changes the Sprite object itself; this door uses its own copy
                // made in Awake.
                doorRenderer.sprite.OverrideGeometry(vertices, triangles);
            }
        }

        /// <summary>
        /// The sprite copy belongs to this door alone, so it is destroyed with it.
        /// </summary>
        private void OnDestroy()
        {
            if (doorSpriteCopy != null)
                Destroy(doorSpriteCopy);
        }

        /// <summary>
        /// Hides the meter and snaps the Animator back to the remembered open or closed state when
        /// the door is re-enabled.
        /// </summary>
        void OnEnable()
        {
            lockPickMeter.gameObject.SetActive(false);
        
            if (isOpen)
                Open(true);
            else
                Close(true);
        }

        /// <summary>
        /// Animation runs only for an increase of more than 0.001. Otherwise the meter just shows
        /// from until the display time passes. Each call restarts that timer.
        /// </summary>
        public void DisplayLockPickMeter(float from, float to)
        {
            lockPickMeter.gameObject.SetActive(true);
            lockPickAnimating = to - from > 0.001f;
            lockPickCurrentValue = from;
            lockPickTargetValue = to;
            lockPickT = Time.time;
            UpdateLockPickMeter();
        }

        /// <summary>
        /// Spacing doors by 10 leaves room for their five layers. For example, order 3 uses 30 to
        /// 34, so parts of neighbouring doors never interleave.
        /// </summary>
        public void SetSortingOrder(int sortingOrder)
        {
            var actualOrder = sortingOrder * 10;

            bgRenderer.sortingOrder = actualOrder;
            doorRenderer.sortingOrder = actualOrder + 1;
            lockRenderer.sortingOrder = actualOrder + 2;
            lockPickMeter.sortingOrder = actualOrder + 3;
            lockPickMeterOverlay.sortingOrder = actualOrder + 4;
        }

        /// <summary>
        /// Only the background is flipped; the door, lock and meter keep their orientation.
        /// </summary>
        public void SetMirrored(bool b)
        {
            bgRenderer.transform.localScale = new Vector3(b ? -1 : 1, 1, 1);
        }

        public void Lock()
        {
            lockRenderer.gameObject.SetActive(true);
        }

        public void Unlock()
        {
            lockRenderer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Instantly jumps straight to the Open state; otherwise only the State parameter (0 here,
        /// 1 for closed) is set and the Animator's transitions carry the change.
        /// </summary>
        public void Open(bool instantly)
        {
            if (instantly)
                animator.Play("Open");

            isOpen = true;
            animator.SetInteger("State", 0);
        }

        public void Close(bool instantly)
        {
            if (instantly)
                animator.Play("Closed");

            isOpen = false;
            animator.SetInteger("State", 1);
        }

        /// <summary>
        /// A new instance is made only when the base material changes, and the previous instance is
        /// destroyed first. All three renderers share the one instance, so SetIsLit and
        /// SetVisibility affect all of them. The textures are kept for OnApplicationFocus.
        /// </summary>
        public void SetSpriteMaterial(Material mat, Texture2D spriteSheet, Texture2D maskSheet, Texture2D shadowSheet)
        {
            if (baseMaterial == null || baseMaterial != mat)
            {
                if (spriteMaterial != null)
                {
                    Destroy(spriteMaterial);
                }
                baseMaterial = mat;
                spriteMaterial = Instantiate(mat);
            }

            bgRenderer.sharedMaterial = spriteMaterial;
            doorRenderer.sharedMaterial = spriteMaterial;
            lockRenderer.sharedMaterial = spriteMaterial;

            spriteMaterial.SetTexture("_SpriteSheet", spriteSheet);
            spriteMaterial.SetTexture("_MaskSheet", maskSheet);
            spriteMaterial.SetTexture("_ShadowSheet", shadowSheet);

            this.spriteSheet = spriteSheet;
            this.maskSheet = maskSheet;
            this.shadowSheet = shadowSheet;
        }

        /// <summary>
        /// _Darken is 1 when the door is not lit and 0 when it is.
        /// </summary>
        public void SetIsLit(bool isLit)
        {
            spriteMaterial.SetInt("_Darken", isLit ? 0 : 1);
        }

        /// <summary>
        /// _Shadow is 1 when the door should not be visible and 0 when it should.
        /// </summary>
        public void SetVisibility(bool b)
        {
            spriteMaterial.SetInt("_Shadow", b ? 0 : 1);
        }

        /// <summary>
        /// Maps progress onto the sprite list and cross-fades into the next sprite. With 5 sprites
        /// and min value 1, the minimum is 0.2. A value of 0.5 remaps to (0.3 * 4) / 0.8 = 1.5,
        /// showing sprite 1 with sprite 2 over it at alpha 0.5. Values at or below 0.2 stay on
        /// sprite 0, and 1.0 shows the last sprite with no overlay.
        /// </summary>
        private void UpdateLockPickMeter()
        {
            var sprites = UnitySingleton<Icons>.Instance.lockPickMeterSprites;

            var minProgressPct = (float)lockPickMeterMinValue / sprites.Length;
            var progress = Mathf.Clamp(lockPickCurrentValue, minProgressPct, 1f);
            var remappedProgress = (progress - minProgressPct) * (sprites.Length - 1) / (1 - minProgressPct);
            var index = Mathf.Max(0, Mathf.FloorToInt(remappedProgress));
            var fadePct = Mathf.Repeat(remappedProgress, 1);
            
            lockPickMeter.sprite = sprites[index];
            if (index < sprites.Length - 1)
            {
                lockPickMeterOverlay.gameObject.SetActive(true);
                lockPickMeterOverlay.sprite = sprites[index + 1];
                lockPickMeterOverlay.color = new Color(1, 1, 1, fadePct);
            }
            else
            {
                lockPickMeterOverlay.gameObject.SetActive(false);
            }
        }
    }
}
