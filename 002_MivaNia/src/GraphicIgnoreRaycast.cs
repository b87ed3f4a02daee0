/*
 * Rejects every raycast point, so this object's graphics never receive pointer hits.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GraphicIgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter
{
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return false;
    }
}
