/*
 * Base class for meta-game dialogs that close on a click once a configured delay has passed since
 * Show. Close respects AllowDismiss, lets subclasses react through OnClose, hides the dialog and
 * then calls the dismiss callback that Show received. Drags on the dialog are consumed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using MivaNia.Util;

namespace MivaNia.MetaGame
{
    using MivaNia;
    using MivaNia.Engine;

    public class MetaGameDialog : MonoBehaviour, IPointerClickHandler, IDragHandler, IEventSystemHandler
    {
        protected System.Action onDismiss;
        private float displayTime;

        public bool AllowDismiss { get; set; }

        void IPointerClickHandler.OnPointerClick(PointerEventData e)
        {
            // Clicks arriving before the configured delay after Show are ignored.
            if(Time.time < displayTime + Main.Instance.GameConfig.Ivariables.prevent_dialog_closing_delay)
            {
                return;
            }
            Close();
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            eventData.Use();
        }
        /// <summary>
        /// Hook for subclasses; it runs before the dialog is hidden and before the dismiss
        /// callback.
        /// </summary>
        protected virtual void OnClose() { }

        /// <summary>
        /// Virtual so subclasses can extend it; an override should call this to keep the dialog
        /// starting hidden.
        /// </summary>
        protected virtual void Awake()
        {
            gameObject.Hide();
        }

        public void Show(System.Action onDismiss)
        {
            this.onDismiss = onDismiss;
            gameObject.Show();
            MetaGameUI.Instance.PositionChild(transform);
            displayTime = Time.time;
            // Each Show re-enables dismissal, so a block set earlier does not carry over.
            AllowDismiss = true;
        }

        protected void Close()
        {
            // While dismissal is disabled, Close does nothing at all, including the callback.
            if(!AllowDismiss)
            {
                return;
            }
            OnClose();
            gameObject.Hide();
            if(onDismiss != null)
            {
                onDismiss();
            }
        }

    }
}
