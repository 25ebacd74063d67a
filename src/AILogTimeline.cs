/*
 * One turn's entry in the AI log: turn number, formatted game time, objective score, victory text
 * and one row per group.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AILogTimeline
{
    public int Turn;
    public string GameTime;
    public int Score;
    public string Victory;
    public List<AILogGroup> Groups;
}
