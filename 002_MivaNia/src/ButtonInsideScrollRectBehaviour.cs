/*
 * Stops a parent scroll view's inertial scrolling when this control is pressed, using the nearest
 * ScrollRect on this object or an ancestor, found once at Awake.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonInsideScrollRectBehaviour : MonoBehaviour, IEventSystemHandler, IDragHandler, IPointerDownHandler
{
    private ScrollRect scrollRect;

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        if (scrollRect != null)
            scrollRect.velocity = Vector2.zero;
    }

    /// <summary>
    /// Because this object handles drag, drags that start here come to this empty handler instead
    /// of the parent ScrollRect.
    /// </summary>
    void IDragHandler.OnDrag(PointerEventData eventData)
    {
    }

    void Awake()
    {
        scrollRect = FindParentScrollRect(transform);
    }

    static private ScrollRect FindParentScrollRect(Transform t)
    {
        var scrollRect = t.GetComponent<ScrollRect>();
        if (scrollRect != null)
            return scrollRect;
        if (t.parent != null)
            return FindParentScrollRect(t.parent);
        return null;
    }
}
