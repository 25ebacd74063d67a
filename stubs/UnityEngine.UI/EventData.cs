// Stand-in for the engine's event data: BaseEventData, PointerEventData (which button, what was hit)
// and RaycastResult. The host fills them when it clicks.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        // The code only passes EventSystem.current here; nothing reads it back.
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        // Left is 0, as in the engine, so new data is a left click.
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
