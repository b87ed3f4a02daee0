/*
 * Gives every child Graphic, including inactive ones, a UIMeshOffsetter carrying one shared
 * offset. Missing offsetters are added in Awake. It also runs in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIMeshOffsetterGroup : MonoBehaviour {

	public Vector3 offset;

	Vector3 prevOffset;

	void Awake () {
		var graphics = GetComponentsInChildren<Graphic> (true);
		foreach (var graphic in graphics) {
			var offsetter = graphic.gameObject.GetComponent<UIMeshOffsetter> ();
			if (offsetter == null)
				offsetter = graphic.gameObject.AddComponent<UIMeshOffsetter> ();
			offsetter.offset = offset;
		}
		prevOffset = offset;
	}

	void LateUpdate () {
		// Only when the offset changes does it push the new value and mark vertices dirty so the
		// meshes rebuild. Graphics added after Awake are reached only if they already have an
		// offsetter.
		if (prevOffset != offset) {
			var offsetters = GetComponentsInChildren<UIMeshOffsetter> (true);
			foreach (var offsetter in offsetters) {
				offsetter.offset = offset;
				offsetter.GetComponent<Graphic> ().SetVerticesDirty ();
			}
			prevOffset = offset;
		}
	}
}
