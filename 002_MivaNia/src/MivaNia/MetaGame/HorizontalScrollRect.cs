/*
 * Eases a ScrollRect's content sideways toward a snap x whenever it is not being dragged. Each
 * LateUpdate, after the base one, moves the content part of the way to GetSnapPosFunc's value,
 * then sets it exactly once within half a unit. Drag shifts it by a given amount, and every move
 * is reported through onValueChanged.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MivaNia.MetaGame
{
    /// <summary>
    /// A ScrollRect whose content, when not dragged, glides to the x that GetSnapPosFunc gives.
    /// Drag moves the content sideways by an amount, as a finger would.
    /// </summary>
    public class HorizontalScrollRect : ScrollRect
    {
        public float snapSpeed = 10f;

        public Func<float> GetSnapPosFunc;

        bool dragging;

        public void Drag(Vector2 amount)
        {
            MoveContentTo(content.anchoredPosition.x + amount.x);
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            dragging = true;
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            dragging = false;
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (dragging || content == null || GetSnapPosFunc == null) {
                return;
            }
            // Drops the inertia velocity the base class keeps, so a fling does not drift the
            // content against the glide.
            velocity = Vector2.zero;
            float x = content.anchoredPosition.x;
            float target = GetSnapPosFunc();
            if (Mathf.Abs(target - x) > 0.5f) {
                // E.g. snapSpeed 10 at 50 fps gives a factor of 0.2, so the content goes from x 0
                // toward target 100 to 20; the clamp keeps a long frame from overshooting.
                MoveContentTo(Mathf.Lerp(x, target, Mathf.Clamp01(snapSpeed * Time.deltaTime)));
            } else if (x != target) {
                MoveContentTo(target);
            }
        }

        void MoveContentTo(float x)
        {
            var position = content.anchoredPosition;
            position.x = x;
            content.anchoredPosition = position;
            onValueChanged.Invoke(normalizedPosition);
        }
    }
}
