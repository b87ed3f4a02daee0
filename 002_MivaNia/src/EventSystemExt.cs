/*
 * Forwards a pointer-over-object query for one pointer id to the current input module.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public static class EventSystemExt {
    public static bool IsPointerOverGameObject(int pointerId) {
        return EventSystem.current.currentInputModule.IsPointerOverGameObject(pointerId);
    }
}
