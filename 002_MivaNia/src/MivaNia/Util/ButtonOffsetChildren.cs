/*
 * Shifts every direct child of a button by offset while the button is held, so its contents look
 * pressed. Pointer down and up set isPressed. Leaving the button while it is held restores the
 * children, and coming back in pushes them again. buttonUp guards both moves, so the offset is
 * added at most once and removed only after it was added.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace MivaNia.Util
{
    [RequireComponent(typeof(Button))]
    public class ButtonOffsetChildren : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Vector2 offset = new Vector2(5, -5);
        bool isPressed;
        bool buttonUp = true;

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            isPressed = true;
            PressedState();
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            isPressed = false;
            UpState();
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            if (isPressed)
            {
                UpState();
            }
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            if (isPressed)
            {
                PressedState();
            }
        }

        void UpState()
        {
            if (buttonUp)
                return;

            buttonUp = true;
            // Iterating a Transform visits only direct children, and the RectTransform cast needs
            // every child to be one.
            foreach (RectTransform child in transform)
            {
                child.anchoredPosition -=  offset;
            }
        }

        void PressedState()
        {
            if (!buttonUp)
                return;

            buttonUp = false;
            foreach (RectTransform child in transform)
            {
                child.anchoredPosition += offset;
            }
        }
    }
}
