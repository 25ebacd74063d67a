/*
 * Two search modes for autocomplete: ArraySort, which is 0 and the default, and Linq.
 */
namespace UnityEngine.UI.Extensions
{
    public enum AutoCompleteSearchType
    {
        ArraySort,
        Linq
    }
}
