/*
 * Lets a user pan a photo with one finger and pinch-zoom it with two, keeping it covering its
 * parent's area. The pointer-down and pointer-up handlers track each pressed pointer's last known
 * screen position. The drag-begin and drag-end handlers track which pointers are dragging. OnDrag
 * reads both to choose between panning and scaling, then clamps the resulting position. Start must
 * run before any handler, since it creates the collections and caches the child and parent rect
 * transforms that OnDrag measures.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Trigger
{

	public class PhotoView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
	{

		public TooltipView TurnOffOnDrag;

		/// <summary>
		/// Last screen position per pressed pointer id; during a pinch it is updated only for the
		/// pointer whose drag event is being handled, so the other pointer's entry stays at its
		/// last own update.
		/// </summary>
		Dictionary<int, Vector2> _pointers;
        Dictionary<int, GameObject> _tapping;
        /// <summary>
        /// Ids of pointers currently dragging; a count of exactly one selects panning in OnDrag.
        /// </summary>
        List<int> _dragging;
        RectTransform _rectTransform;
        RectTransform _childRectTransform;

        public void Start()
        {
            // The first child is the image whose rect size, times this object's scale, sets the
            // pan limits; the parent rect is the visible area and the pinch scale divisor.
            _childRectTransform = transform.GetChild(0).GetComponent<RectTransform>();
            _rectTransform = transform.parent.GetComponent<RectTransform>();

            _pointers = new Dictionary<int, Vector2>();
            _tapping = new Dictionary<int, GameObject>();
            _dragging = new List<int>();
        }

		public virtual void OnPointerDown(PointerEventData eventData)
		{
            if (!_pointers.ContainsKey(eventData.pointerId))
            {
                _pointers.Add(eventData.pointerId, eventData.position);
                _tapping.Add(eventData.pointerId, eventData.pointerCurrentRaycast.gameObject);
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData)
		{
            if (_pointers.ContainsKey(eventData.pointerId))
            {
                _pointers.Remove(eventData.pointerId);
                _tapping.Remove(eventData.pointerId);
            }       
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
            if (!_dragging.Contains(eventData.pointerId))
            {
                _dragging.Add(eventData.pointerId);
            }
            // The tooltip is told to fade out on every drag start, not only the first.
            TurnOffOnDrag.FadeOutAndDisable();
		}

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (_dragging.Contains(eventData.pointerId))
            {
                _dragging.Remove(eventData.pointerId);
            }
        }

		public void OnDrag(PointerEventData eventData)
		{
            if (_dragging.Count == 1)
            {
                // One dragging pointer pans: its screen delta is converted to world units and
                // added to the local position.
                Vector3 dv = ScreenToWorldDelta(eventData.pressEventCamera, eventData.delta);
                transform.localPosition += dv;
            }
            else if (_pointers.Count == 2 && _pointers.ContainsKey(eventData.pointerId))
            {
                // Reached only when the dragging count is not one and exactly two pointers are
                // pressed; the loop leaves p1 holding the other pointer's id.
                int p1 = eventData.pointerId;

                foreach (var entry in _pointers)
                {
                    if (entry.Key != eventData.pointerId)
                    {
                        p1 = entry.Key;
                    }
                }

                Vector2 p1_start = _pointers[p1];
                Vector2 p2_start = _pointers[eventData.pointerId];

                _pointers[eventData.pointerId] = eventData.position;

                Vector2 p2_end = eventData.position;
                // Zoom amount is how far this pointer moved toward or away from the other's stored
                // position; e.g. a start distance of 100 px and a new distance of 130 px give dist
                // 30, zooming in.
                float dist = Vector2.Distance(p1_start, p2_end) - Vector2.Distance(p1_start, p2_start);

                Vector3 pinchDelta = ScreenToWorldDelta(eventData.pressEventCamera, new Vector2(dist, 0));
                // The world-space pinch distance is divided by the diagonal length of the parent's
                // sizeDelta, so a pinch as long as that diagonal adds 1 to the scale.
                float scaleDelta = pinchDelta.x / _rectTransform.sizeDelta.magnitude;
                transform.localScale += Vector3.one * scaleDelta;

                // Scale below 1 snaps back to 1, so the photo never shrinks below its original
                // size.
                if (transform.localScale.x < 1)
                {
                    transform.localScale = Vector3.one;
                }
            }

            Vector3 p = transform.localPosition;        
            float img_x = _childRectTransform.rect.width * transform.localScale.x;
            float img_y = _childRectTransform.rect.height * transform.localScale.y;

            float parent_x = _rectTransform.rect.width;
            float parent_y = _rectTransform.rect.height;

            // Runs after either branch, and also when neither applied. Limits let the scaled image
            // slide only until its edge meets the parent's edge; e.g. a 1200 wide image in an 800
            // wide parent keeps x between -200 and 200.
            float max_x = (-parent_x + img_x) / 2;
            float min_x = (parent_x - img_x) / 2;

            float max_y = (-parent_y + img_y) / 2;
            float min_y = (parent_y - img_y) / 2;

            if (p.x > max_x)
            {
                p.x = max_x;
            }
            else if (p.x < min_x)
            {
                p.x = min_x;
            }

            if (p.y > max_y)
            {
                p.y = max_y;
            }
            else if (p.y < min_y)
            {
                p.y = min_y;
            }

            transform.localPosition = p;
        }

        /// <summary>
        /// Maps both the screen origin and the offset to world space and subtracts, so the camera's
        /// own position cancels and only the offset remains.
        /// </summary>
        static Vector3 ScreenToWorldDelta(Camera pressEventCamera, Vector2 screenDelta)
        {
            Vector3 p0 = pressEventCamera.ScreenToWorldPoint(Vector3.zero);
            Vector3 p1 = pressEventCamera.ScreenToWorldPoint(screenDelta);
            return p1 - p0;
        }

    }

}
