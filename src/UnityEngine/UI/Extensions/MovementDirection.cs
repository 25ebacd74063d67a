using UnityEngine.EventSystems;
using UnityEngine.UI.Extensions;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Movement direction.
    /// </summary>
    public enum MovementDirection
    {
        /// <summary>
        /// The left.
        /// </summary>
        Left,
        /// <summary>
        /// The right.
        /// </summary>
        Right,
        /// <summary>
        /// The up.
        /// </summary>
        Up,
        /// <summary>
        /// The down.
        /// </summary>
        Down,
    }
}
