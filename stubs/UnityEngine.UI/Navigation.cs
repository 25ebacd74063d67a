// Stand-in for the engine's UI Navigation: which control keyboard navigation moves to.
namespace UnityEngine.UI
{
    public struct Navigation
    {
        // Automatic is 0, so a default Navigation is automatic as in the engine.
        public enum Mode
        {
            Automatic,
            Explicit
        }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
    }
}
