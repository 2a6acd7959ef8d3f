// Stands in for the Unity engine: transforms, with parent, children and sibling order.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal readonly List<Transform> Children = new List<Transform>();
		Transform _parent;

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 forward = new Vector3(0, 0, 1);

		public Transform parent {
			get { return _parent; }
			set { SetParent(value); }
		}

		public void SetParent(Transform parent)
		{
			_parent?.Children.Remove(this);
			_parent = parent;
			parent?.Children.Add(this);
		}

		public int childCount => Children.Count;

		public Transform GetChild(int index) => Children[index];

		public void SetAsFirstSibling()
		{
			_parent.Children.Remove(this);
			_parent.Children.Insert(0, this);
		}

		public void LookAt(Vector3 target)
		{
			forward = (target - localPosition).normalized;
		}
	}

	// Anchors at the parent's centre: the anchored position is the local position, the rect is sizeDelta.
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;

		public Vector2 anchoredPosition {
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
	}
}
