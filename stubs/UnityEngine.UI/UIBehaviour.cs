// Stand-in for the engine's UIBehaviour: the common base of the UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        // Active in the hierarchy and enabled, as the engine's UI checks before acting on a click.
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
