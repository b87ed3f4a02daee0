/*
 * Builds a flat quad mesh between two points and scrolls its material's _Offset over time, making
 * an animated line whose texture repeats along its length. Awake clones the renderer's material,
 * so the scrolling does not affect other users of it. Set rebuilds the mesh only when an endpoint
 * changes.
 */
using UnityEngine;

namespace MivaNia.Dungeon {
    [RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
    public class SightLine : MonoBehaviour {
        public float thickness = 0.0625f;
        /// <summary>
        /// One texture repeat covers aspectRatio times thickness world units: 18 × 0.0625 = 1.125.
        /// </summary>
        public float aspectRatio = 18f; // 18:1 ratio of length:thickness
        public float animationSpeed = 4f;
        public string sortingLayerName;
        public int orderInLayer;

        Material material;
        MeshRenderer meshRenderer;
        MeshFilter meshFilter;
        Mesh mesh;
        Vector3[] vertices = new Vector3[4];
        Vector2[] uv = new Vector2[4];
        int[] triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        Color32[] colors = new Color32[] { Color.white, Color.white, Color.white, Color.white };
        Vector2 prevA, prevB;

        void Awake() {
            this.meshRenderer = this.GetComponent<MeshRenderer>();
            this.meshFilter = this.GetComponent<MeshFilter>();
            this.material = Instantiate(this.meshRenderer.sharedMaterial);
            this.meshRenderer.sharedMaterial = this.material;
            this.meshRenderer.sortingLayerName = "Effects";
            this.meshRenderer.sortingOrder = this.orderInLayer;

            this.mesh = new Mesh();
            this.meshFilter.mesh = this.mesh;
        }

        void Update() {
            // Mathf.Repeat wraps the offset into [0, 1); at an animationSpeed of 4 it cycles four
            // times per second.
            this.material.SetFloat("_Offset", Mathf.Repeat(Time.time * this.animationSpeed, 1f));
        }

        public void Set(Vector2 a, Vector2 b) {
            // prevA and prevB start at zero, so a first call with both points at the origin builds
            // no mesh.
            if (a == this.prevA && b == this.prevB) return;
            this.prevA = a;
            this.prevB = b;

            var towards = (b - a).normalized;
            // Each end is moved half the thickness to either side along towards turned by 90°.
            // Equal points give a zero direction and a flat quad.
            this.vertices[0] = a + 0.5f * this.thickness * new Vector2(towards.y, -towards.x);
            this.vertices[1] = b + 0.5f * this.thickness * new Vector2(towards.y, -towards.x);
            this.vertices[2] = b + 0.5f * this.thickness * new Vector2(-towards.y, towards.x);
            this.vertices[3] = a + 0.5f * this.thickness * new Vector2(-towards.y, towards.x);

            var length = (b - a).magnitude;
            this.uv[0] = Vector2.zero;
            // U counts texture repeats along the line, so a 4.5-unit line gets u running to 4.
            this.uv[1] = Vector2.zero + (length / (this.aspectRatio * this.thickness)) * Vector2.right;
            this.uv[2] = Vector2.up + (length / (this.aspectRatio * this.thickness)) * Vector2.right;
            this.uv[3] = Vector2.up;

            this.mesh.Clear();
            this.mesh.vertices = this.vertices;
            this.mesh.uv = this.uv;
            this.mesh.triangles = this.triangles;
            this.mesh.colors32 = this.colors;
        }
    }
}
