/*
 * Scroll rect context: a scroll direction plus a callback returning scroll width and height.
 */
using System;

using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public interface IFancyScrollRectContext
    {
        ScrollDirection ScrollDirection { get; set; }
        Func<(float width, float height)> CalculateScrollSize { get; set; }
    }
}
