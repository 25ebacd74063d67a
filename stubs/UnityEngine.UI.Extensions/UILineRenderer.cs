// Stand-in for UnityEngine.UI.Extensions' UILineRenderer: a UI line through a list of points.
// Nothing is drawn; the drawn points are the given points, joined by straight segments.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField]
        private Vector2[] _points;

        public Vector2[] Points
        {
            get { return _points; }
            set
            {
                _points = value;
                DrawingPoints = value == null ? null : (Vector2[])value.Clone();
            }
        }

        // The points of the line as last drawn; null until points are given.
        public Vector2[] DrawingPoints { get; set; }
    }
}
