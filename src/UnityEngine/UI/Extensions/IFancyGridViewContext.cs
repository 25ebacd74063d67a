/*
 * Grid view context joining the scroll and cell group contexts, adding callbacks for start-axis
 * spacing and cell size.
 */
using System;

using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public interface IFancyGridViewContext : IFancyScrollRectContext, IFancyCellGroupContext
    {
        Func<float> GetStartAxisSpacing { get; set; }
        Func<float> GetCellSize { get; set; }
    }
}
