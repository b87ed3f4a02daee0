/*
 * Extends the UI shadow effect to draw a stack of shadow copies, each pass offset further along
 * direction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MivaNia.Util {
	
	public class Shadow3D : Shadow 
	{
		public Vector2 direction;
		public int length;
		public Color color;
		
		public override void ModifyMesh(VertexHelper vh)
		{
			List<UIVertex> results = new List<UIVertex>();
			vh.GetUIVertexStream(results);
			// Pass i offsets by (i+1)*direction. With direction (2,-1) and length 3, that is
			// (2,-1), (4,-2), (6,-3). results.Count is reread each pass, so a pass also covers
			// vertices added by earlier passes.
			for (int i = 0; i < length; i++) {
				ApplyShadow (results, color, 0, results.Count, (i + 1) * direction.x, (i + 1) * direction.y);
			}
			vh.AddUIVertexTriangleStream(results);
		}
	}
}
