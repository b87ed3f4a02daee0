// Stand-in for TextMesh Pro (TMPro) without FastAction, which the client has itself: the text components hold their text and materials.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
		public virtual Material fontSharedMaterial { get; set; }
		public virtual Material fontMaterial { get; set; }

		public void SetText(string text) { this.text = text; }
	}

	public class TextMeshProUGUI : TMP_Text { }

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMeshPro : TMP_Text
	{
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public int sortingOrder { get { return renderer.sortingOrder; } set { renderer.sortingOrder = value; } }
	}

	public static class ShaderUtilities
	{
		public static int ID_UnderlayColor = 1;
	}
}
