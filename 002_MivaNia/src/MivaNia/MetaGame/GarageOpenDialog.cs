/*
 * Garage overlay that passes drags on itself to the garage scroll view, then fades and deactivates
 * as that view's panel scrolls. Each frame Update reads the panel's anchored y: alpha stays 1
 * below the fade threshold, drops linearly toward 0 up to the close threshold, and the object
 * deactivates beyond it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MivaNia.Util;
using Crutils;

namespace MivaNia.MetaGame
{
    public class GarageOpenDialog : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        public RectTransform garageScrollPanel;
        public ScrollRect garageScrollRect;
        private CanvasGroup canvasGroup;
        public float beginFadeOutThresholdInScrollUnits;
        public float closeThresholdInScrollUnits;

        void IBeginDragHandler.OnBeginDrag(PointerEventData evt)
        {
            garageScrollRect.OnBeginDrag(evt);
        }

        void IDragHandler.OnDrag(PointerEventData evt)
        {
            garageScrollRect.OnDrag(evt);
        }

        void IEndDragHandler.OnEndDrag(PointerEventData evt)
        {
            garageScrollRect.OnEndDrag(evt);
        }

        void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        public void Show()
        {
            gameObject.Show();
            UnitySingleton<MetaGameUI>.Instance.PositionChild(transform);
        }

        void Update()
        {
            var scrollUnitsDown = garageScrollPanel.anchoredPosition.y;
            if (scrollUnitsDown > closeThresholdInScrollUnits)
            {
                gameObject.SetActive(false);
            }
            else if (scrollUnitsDown < beginFadeOutThresholdInScrollUnits
                 || closeThresholdInScrollUnits - beginFadeOutThresholdInScrollUnits <= 1)
            {
                // This branch also covers thresholds 1 unit or less apart, which keeps the fade
                // from dividing by a tiny or negative range.
                canvasGroup.alpha = 1f;
            }
            else
            {
                // With fade at 100 and close at 300, y = 200 gives 1 - 100/200 = 0.5.
                canvasGroup.alpha = 1f - (scrollUnitsDown - beginFadeOutThresholdInScrollUnits)/
                                    (closeThresholdInScrollUnits - beginFadeOutThresholdInScrollUnits);
            }
        }
    }
}
