// Stand-in for UnityEngine.EventSystems: the event data and handler interfaces; there is no pointer, so no event is raised by the host itself.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	/// <summary>Becomes <see cref="current"/> when enabled, as in Unity.</summary>
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		public int pixelDragThreshold { get; set; } = 5;

		public BaseInputModule currentInputModule { get { return GetComponent<BaseInputModule>(); } }

		void OnEnable() { if (current == null) current = this; }
		void OnDisable() { if (current == this) current = null; }

		/// <summary>Nothing is hit: nothing is drawn.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { }

		/// <summary>
		/// Gives false for any pointer here, where Unity asks the current input module whether the
		/// pointer is over a UI object.
		/// </summary>
		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int pointerId) { return false; }
	}

	public abstract class BaseInputModule : UIBehaviour
	{
		public virtual bool IsPointerOverGameObject(int pointerId) { return false; }
	}

	public abstract class AbstractEventData
	{
		protected bool m_Used;
		public virtual void Use() { m_Used = true; }
	}

	public class BaseEventData : AbstractEventData
	{
		/// <summary>
		/// The event system passed in is not kept, unlike Unity, whose BaseEventData holds it and
		/// reaches the input module through it.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public GameObject pointerDrag { get; set; }
		public Vector2 position { get; set; }
		public int pointerId { get; set; }
		public Camera pressEventCamera { get; internal set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public bool isValid { get { return gameObject != null; } }
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
