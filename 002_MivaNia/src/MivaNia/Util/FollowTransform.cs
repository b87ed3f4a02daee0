/*
 * Keeps this UI element on the bottom-left world corner of another RectTransform plus localOffset,
 * converting that corner into the parent's local space each frame. Awake needs a parent that has a
 * RectTransform.
 */
using UnityEngine;

namespace MivaNia.Util{
    public class FollowTransform : MonoBehaviour
    {
        public RectTransform targetTransform;
        private RectTransform parentRect;
        private RectTransform myRect;
        public Vector3 localOffset = Vector3.zero;
        private Vector3[] corners = new Vector3[4];
        private Vector3 lastPosition = Vector3.zero;
        // Use this for initialization
        void Awake ()
        {
            myRect = this.transform.GetComponent<RectTransform>();
            parentRect = this.transform.parent.GetComponent<RectTransform>();
        }
        
        // Update is called once per frame
        void Update ()
        {
            if (targetTransform == null)
            {
                return;
            }

            targetTransform.GetWorldCorners(corners);

            // Skips work while the target's corner hasn't moved, so an edited localOffset takes
            // effect only after the target moves.
            if (corners[0] == lastPosition)
            {
                return;
            }
        
            Vector3 local3D = parentRect.InverseTransformPoint(corners[0]);
            myRect.localPosition = local3D + localOffset;
            lastPosition = corners[0];
        }
    }
}
