/*
 * Gradient options: Global or Local mode, and vertical, horizontal or either diagonal direction.
 */
namespace UnityEngine.UI.Extensions
{
    public enum GradientMode
    {
        Global,
        Local
    }

    public enum GradientDir
    {
        Vertical,
        Horizontal,
        DiagonalLeftToRight,
        DiagonalRightToLeft
    }
}
