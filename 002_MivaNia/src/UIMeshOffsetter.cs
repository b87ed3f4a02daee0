/*
 * Shifts every vertex of the attached Graphic by offset when its mesh is built. A changed offset
 * takes effect only after the graphic's vertices are marked dirty.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (Graphic))]
public class UIMeshOffsetter : BaseMeshEffect
{
    public Vector3 offset;

    protected UIMeshOffsetter()
    { }

    public override void ModifyMesh(VertexHelper vh)
    {
        var count = vh.currentVertCount;
        for (var i = 0; i < count; i++)
        {
           var uiVertex = UIVertex.simpleVert;
            vh.PopulateUIVertex(ref uiVertex, i);

            uiVertex.position += offset;
            vh.SetUIVertex(uiVertex, i);
        }
    }
}
