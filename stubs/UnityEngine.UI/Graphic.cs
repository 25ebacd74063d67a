// Stand-in for the engine's Graphic and MaskableGraphic: a UI element's colour. Nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [UnityEngine.PlaceholderDefault(typeof(Image))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color _color = new Color(1f, 1f, 1f, 1f);

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        // Sizes the element to its content; the stand-in has no layout, so nothing changes.
        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
