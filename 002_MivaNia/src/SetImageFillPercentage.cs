/*
 * Drives a vertical fill limit on an Image through the material float _FillLimitWorldY. Each
 * LateUpdate projects the reference rect (or the Image's own rect) to screen space with the main
 * camera. It takes the y at fillPercentage between the rect's bottom and top, maps it to the -1..1
 * range of screen height, and writes it to the material. Images without an ItemIcon get their own
 * copy of the shared fill material, which is destroyed along with the component.
 */
using MivaNia.Util;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class SetImageFillPercentage : MonoBehaviour {

    public RectTransform referenceRect;

    RectTransform rectTransform;
    Image image;
    Material material;

    bool replaceMaterial; 

    float fillLimitWorldY = 1f;

    [HideInInspector]
    public float fillPercentage = 1f;

    Vector3[] worldCorners = new Vector3[4];

    void Awake() {
        image = GetComponent<Image>();
        rectTransform = GetComponent<RectTransform>();
        // With an ItemIcon present, the Image's existing material is used unchanged.
        replaceMaterial = GetComponent<ItemIcon>() == null;
    }

    void OnEnable() {
        if (replaceMaterial && material == null) {
            material = Instantiate (Icons.Instance.fillPercentageMaterial);
            GetComponent<Image> ().material = material;
        }
        // Pushes the last limit immediately so the material has a value before the first
        // LateUpdate; the initial 1 means the top of the screen.
        image.materialForRendering.SetFloat ("_FillLimitWorldY", fillLimitWorldY);
    }

    void OnDestroy() {
        if (material != null) {
            Destroy(material);
        }
    }

    void LateUpdate () {

        RectTransform rt = referenceRect != null ? referenceRect : rectTransform;
        // The bounds start inverted so the first corner sets both min and max.
        Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 max = new Vector2(float.MinValue, float.MinValue);

        rt.GetWorldCorners (worldCorners);
        foreach (var corner in worldCorners) {
            Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint (Camera.main, corner);
            min = Vector2.Min (min, screenPoint);
            max = Vector2.Max (max, screenPoint);
        }

        // Example: bottom 100, top 300, fill 0.5 and screen height 800 give a lerp of 200, so the
        // limit is -1 + 400/800 = -0.5.
        fillLimitWorldY = -1 + 2 * Mathf.Lerp (min.y, max.y, fillPercentage) / Screen.height;
        image.materialForRendering.SetFloat ("_FillLimitWorldY", fillLimitWorldY);
    }
}
