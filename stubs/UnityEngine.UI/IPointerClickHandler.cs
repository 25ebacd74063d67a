// Stand-in for the engine's IPointerClickHandler: a component the host tells about clicks on its object.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
