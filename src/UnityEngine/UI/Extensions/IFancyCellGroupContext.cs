/*
 * Context giving a cell group its template object and a group count callback.
 */
using System;

using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public interface IFancyCellGroupContext
    {
        GameObject CellTemplate { get; set; }
        Func<int> GetGroupCount { get; set; }
    }
}
