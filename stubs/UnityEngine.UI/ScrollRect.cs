// Stand-in for the engine's UI ScrollRect: the scrolled content and its scroll position. No layout.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        // Not filled as a child named after the field: in the scene the content is the
        // Viewport/Content child, which some callers also reach by name (see content).
        [SerializeField, UnityEngine.NoPlaceholderFill]
        private RectTransform _content;

        // 1 is the top. Without layout the position is only kept, nothing moves.
        [SerializeField]
        private float _verticalNormalizedPosition = 1f;

        public RectTransform content
        {
            get
            {
                if (_content == null && gameObject.IsPlaceholder)
                {
                    _content = (RectTransform)transform.Find("Viewport").Find("Content");
                }
                return _content;
            }
            set { _content = value; }
        }

        public float verticalNormalizedPosition
        {
            get { return _verticalNormalizedPosition; }
            set { _verticalNormalizedPosition = Math.Clamp(value, 0f, 1f); }
        }
    }
}
