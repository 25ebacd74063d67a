/*
 * Serializable container for a list of tooltip entries, each holding name, position, title and
 * text strings.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class IntelData
{
    public List<IntelDataTooltip> Tooltips = new List<IntelDataTooltip>();
}

[System.Serializable]
public class IntelDataTooltip
{
    public string Name;
    public string Position;
    public string Title;
    public string Text;
}
