// Stands in for the Unity engine's event system: there is no renderer, so a raycast finds nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		public static EventSystem current => FindObjectOfType<EventSystem>();

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}
	}

	public class StandaloneInputModule : Behaviour { }

	public class TouchInputModule : Behaviour { }

	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	public class PointerEventData
	{
		public int pointerId;
		public Vector2 position;
		public Vector2 delta;
		public Camera pressEventCamera;
		public RaycastResult pointerCurrentRaycast;

		/// <summary>
		/// The event system argument is ignored here, while Unity's constructor keeps it with the
		/// event data.
		/// </summary>
		public PointerEventData(EventSystem eventSystem) { }
	}

	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
