/*
 * Indexes the four RGBA channels as 0 to 3, then hue, saturation and value as 4 to 6.
 */
namespace UnityEngine.UI.Extensions.ColorPicker
{
    /// <summary>
    /// Color values. 
    /// </summary>
    public enum ColorValues
    {
        R,
        G,
        B,
        A,
        Hue,
        Saturation,
        Value
    }
}
