// Stand-in for the engine's Transform and RectTransform: parent/children of the scene graph, Find by name
// (a placeholder makes a missing child on first use), local and world position, rotation and scale.
// Every GameObject's transform is a RectTransform here.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1,
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        internal List<Transform> Children
        {
            get { return _children; }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == _parent)
            {
                return;
            }
            for (Transform t = p; t != null; t = t._parent)
            {
                if (t == this)
                {
                    throw new InvalidOperationException("A transform cannot be parented to itself or its child.");
                }
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            Detach();
            _parent = p;
            if (p == null)
            {
                Engine.AddRoot(gameObject);
            }
            else
            {
                Engine.RemoveRoot(gameObject);
                p._children.Add(this);
            }
            if (worldPositionStays)
            {
                Vector3 parentScale = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, parentScale.x), Div(scale.y, parentScale.y), Div(scale.z, parentScale.z));
                rotation = rot;
                position = pos;
            }
            Engine.RefreshTree(gameObject);
        }

        // Takes the transform out of its parent's children (or the roots) without further change.
        internal void Detach()
        {
            if (_parent != null)
            {
                _parent._children.Remove(this);
                _parent = null;
            }
            else
            {
                Engine.RemoveRoot(gameObject);
            }
        }

        // Puts this transform under p keeping its local values, without lifecycle messages (Instantiate).
        internal void AttachQuietly(Transform p)
        {
            Detach();
            _parent = p;
            p._children.Add(this);
        }

        internal virtual void CopyLocal(Transform source)
        {
            _localPosition = source._localPosition;
            _localRotation = source._localRotation;
            _localScale = source._localScale;
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        /// <summary>
        /// When a step of the path is missing under a placeholder object that is not destroyed,
        /// this stub makes a placeholder child with that name and goes on. Unity's Find returns
        /// null for any child that is not found.
        /// </summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = current.FindChild(part);
                if (next == null)
                {
                    if (!current.gameObject.IsPlaceholder || current.IsDestroyed)
                    {
                        return null;
                    }
                    next = Placeholders.MakeChild(current, part);
                }
                current = next;
            }
            return current;
        }

        internal Transform FindChild(string n)
        {
            foreach (Transform child in _children)
            {
                if (child.gameObject.name == n)
                {
                    return child;
                }
            }
            return null;
        }

        public IEnumerator GetEnumerator()
        {
            // A copy, so that the loop body may reparent or destroy children.
            return new List<Transform>(_children).GetEnumerator();
        }

        public int GetSiblingIndex()
        {
            return _parent == null ? Engine.RootIndex(gameObject) : _parent._children.IndexOf(this);
        }

        /// <summary>
        /// For a transform with no parent, this stub returns at once and leaves the order of the
        /// roots unchanged, though GetSiblingIndex still reports a root's index. Unity moves a root
        /// object within its scene's root order.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (_parent == null)
            {
                return;
            }
            _parent._children.Remove(this);
            index = Mathf.Clamp(index, 0, _parent._children.Count);
            _parent._children.Insert(index, this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        internal virtual Vector3 GetLocalPosition()
        {
            return _localPosition;
        }

        internal virtual void SetLocalPosition(Vector3 value)
        {
            _localPosition = value;
        }

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set { SetLocalPosition(value); }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return _localRotation.eulerAngles; }
            set { _localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// This stub keeps lossyScale internal, where Unity's is public. It multiplies only the
        /// per-axis scales of the transform and its ancestors and ignores their rotations, so it
        /// matches Unity only where no rotated parent skews the scale.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.rotation = rotation;
            this.position = position;
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self)
            {
                _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
            }
            else
            {
                rotation = Quaternion.AngleAxis(angle, axis) * rotation;
            }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = localPosition + _localRotation * Vector3.Scale(_localScale, position);
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = _parent == null ? position : _parent.InverseTransformPoint(position);
            p = Quaternion.Inverse(_localRotation) * (p - localPosition);
            return new Vector3(Div(p.x, _localScale.x), Div(p.y, _localScale.y), Div(p.z, _localScale.z));
        }
    }

    public sealed class RectTransform : Transform
    {
        private Vector2 _anchoredPosition;
        private float _z;
        private Vector2 _sizeDelta;
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return _anchoredPosition; }
            set { _anchoredPosition = value; }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        public Vector2 anchorMin
        {
            get { return _anchorMin; }
            set { _anchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return _anchorMax; }
            set { _anchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return _pivot; }
            set { _pivot = value; }
        }

        // The rectangle in local space, around the pivot; stretched anchors add a share of the parent's size.
        public Rect rect
        {
            get
            {
                Vector2 size = Size;
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        private Vector2 Size
        {
            get
            {
                Rect? parentRect = ParentRect;
                Vector2 parentSize = parentRect.HasValue ? new Vector2(parentRect.Value.width, parentRect.Value.height) : Vector2.zero;
                return new Vector2(_sizeDelta.x + parentSize.x * (_anchorMax.x - _anchorMin.x),
                    _sizeDelta.y + parentSize.y * (_anchorMax.y - _anchorMin.y));
            }
        }

        private Rect? ParentRect
        {
            get
            {
                RectTransform p = parent as RectTransform;
                return p == null ? (Rect?)null : p.rect;
            }
        }

        public Vector2 offsetMin
        {
            get { return _anchoredPosition - Scale(_sizeDelta, _pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                _sizeDelta = _sizeDelta - offset;
                _anchoredPosition = _anchoredPosition + Scale(offset, Vector2.one - _pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return _anchoredPosition + Scale(_sizeDelta, Vector2.one - _pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                _sizeDelta = _sizeDelta + offset;
                _anchoredPosition = _anchoredPosition + Scale(offset, _pivot);
            }
        }

        private static Vector2 Scale(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x * b.x, a.y * b.y);
        }

        // The point in the parent's space that anchoredPosition is measured from.
        private Vector2 AnchorReference
        {
            get
            {
                Rect? parentRect = ParentRect;
                if (!parentRect.HasValue)
                {
                    return Vector2.zero;
                }
                Rect p = parentRect.Value;
                float ax = _anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x;
                float ay = _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y;
                return new Vector2(p.x + p.width * ax, p.y + p.height * ay);
            }
        }

        internal override void CopyLocal(Transform source)
        {
            base.CopyLocal(source);
            RectTransform r = source as RectTransform;
            if (r != null)
            {
                _anchoredPosition = r._anchoredPosition;
                _z = r._z;
                _sizeDelta = r._sizeDelta;
                _anchorMin = r._anchorMin;
                _anchorMax = r._anchorMax;
                _pivot = r._pivot;
            }
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 xy = AnchorReference + _anchoredPosition;
            return new Vector3(xy.x, xy.y, _z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            _anchoredPosition = new Vector2(value.x, value.y) - AnchorReference;
            _z = value.z;
        }

        /// <summary>
        /// This stub does not check the array, so an array that is null or holds fewer than four
        /// elements throws here. Unity logs an error and returns without filling it.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.y, 0f));
        }
    }

    // Screen space is world space here (the camera maps one to one), so the camera argument is not needed.
    public sealed class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            float minX = Math.Min(Math.Min(corners[0].x, corners[1].x), Math.Min(corners[2].x, corners[3].x));
            float maxX = Math.Max(Math.Max(corners[0].x, corners[1].x), Math.Max(corners[2].x, corners[3].x));
            float minY = Math.Min(Math.Min(corners[0].y, corners[1].y), Math.Min(corners[2].y, corners[3].y));
            float maxY = Math.Max(Math.Max(corners[0].y, corners[1].y), Math.Max(corners[2].y, corners[3].y));
            return screenPoint.x >= minX && screenPoint.x <= maxX && screenPoint.y >= minY && screenPoint.y <= maxY;
        }

        /// <summary>
        /// This stub ignores the camera and always returns true. Unity returns false when the
        /// screen point's ray does not meet the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam,
            out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}
