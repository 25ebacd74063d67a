/*
 * Serializable list of history entries, each holding text and image strings.
 */
using System.Collections.Generic;

[System.Serializable]
public class ScenarioHistory
{
    public List<ScenarioHistoryItem> History = new List<ScenarioHistoryItem>();
}
