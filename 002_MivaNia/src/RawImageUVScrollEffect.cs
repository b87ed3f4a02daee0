/*
 * Scrolls a RawImage's texture horizontally each frame, with one tile every textureTileSize local
 * units of width.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(RawImage))]
public class RawImageUVScrollEffect : MonoBehaviour
{
	private RawImage rawImage;

	private RectTransform rectTransform;

	private Vector3[] corners = new Vector3[4];

	public float textureTileSize = 330f;

	public float textureScrollSpeed = 120f;

	private float textureOffset;

	private void Awake()
	{
		rectTransform = base.GetComponent<RectTransform>();
		rawImage = base.GetComponent<RawImage>();
	}

	private void LateUpdate()
	{
		rectTransform.GetLocalCorners(corners);
		// Corners 1 and 2 are the top-left and top-right, so this is the rect's local width.
		float width = corners[2].x - corners[1].x;
		// The offset advances by speed over tile size each second, which is 120/330 ≈ 0.36, and
		// wraps into 0 to 1.
		textureOffset = Mathf.Repeat(textureOffset + textureScrollSpeed * Time.deltaTime / textureTileSize, 1f);
		// The UV width of width/textureTileSize sets the repeat count; a 660-wide rect shows two
		// tiles.
		rawImage.uvRect = new Rect(-width / textureTileSize - textureOffset, 0f, width / textureTileSize, 1f);
	}
}
