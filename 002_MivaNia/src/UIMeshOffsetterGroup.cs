using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIMeshOffsetterGroup : MonoBehaviour {

	public Vector3 offset;

	Vector3 prevOffset;

	void Awake () {
		// Includes inactive children; graphics added after Awake get no offsetter.
		var graphics = GetComponentsInChildren<Graphic> (true);
		foreach (var g in graphics) {
			var comp = g.gameObject.GetComponent<UIMeshOffsetter> ();
			if (comp == null)
				comp = g.gameObject.AddComponent<UIMeshOffsetter> ();
			comp.offset = offset;
		}
		prevOffset = offset;
	}

	void LateUpdate () {
		// Vertices are marked dirty so the new offset is applied on the next mesh rebuild.
		if (prevOffset != offset) {
			var comps = GetComponentsInChildren<UIMeshOffsetter> (true);
			foreach (var c in comps) {
				c.offset = offset;
				c.GetComponent<Graphic> ().SetVerticesDirty ();
			}
			prevOffset = offset;
		}
	}
}
