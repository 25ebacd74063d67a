/*
 * Builds a turn-by-turn AI log. Each UpdateLog call appends one AILogTimeline holding a snapshot
 * of every group in ScenarioData.Groups, the game time, an objective score and the victory text.
 * GetGroupData counts each group's units and sums their factors, and GetScore tallies objectives
 * by side. Timeline is not created here, so it must be set before the first UpdateLog call.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AILogSave
{
    public string ScenarioName;
    public int ScenarioMap;
    public List<AILogTimeline> Timeline;

    public void UpdateLog(int turn, string victory)
    {
        // A fresh list is built on each call, so earlier timeline entries keep their own group
        // rows.
        List<AILogGroup> aiLogGroupList = new List<AILogGroup>();
        foreach (Group group in ScenarioData.Groups)
        {
            List<int> currentAreaIds = new List<int>();
            foreach (AIArea aiArea in group.CurrentAreas)
            {
                currentAreaIds.Add(aiArea.Id);
            }

            int unitsActive, unitsRouted, AFs, AFh, DF, routedAFs, routedAFh, routedDF;
            GetGroupData(group, out unitsActive, out unitsRouted, out AFs, out AFh, out DF, out routedAFs, out routedAFh, out routedDF);
            AILogGroup logGroup = new AILogGroup
            {
                Name = group.Name,
                AICurrentState = group.AICurrentState,
                CurrentAreas = currentAreaIds,
                UnitsActive = unitsActive,
                UnitsRouted = unitsRouted,
                AFs = AFs,
                AFh = AFh,
                DF = DF,
                RoutedAFs = routedAFs,
                RoutedAFh = routedAFh,
                RoutedDF = routedDF
            };
            aiLogGroupList.Add(logGroup);
        }

        // GameTime is stored as text in a year-month-day format with a 24-hour clock.
        Timeline.Add(new AILogTimeline
        {
            Turn = turn,
            GameTime = ScenarioData.GameTime.ToString("yyyy-MM-dd HH:mm:ss"),
            Score = GetScore(),
            Victory = victory,
            Groups = aiLogGroupList
        });
    }

    /// <summary>
    /// Only units whose State is Active are counted, in one of two buckets. Each factor is
    /// multiplied by StrengthFloat and truncated for each unit before it is summed. For example, a
    /// soft attack of 5 at strength 0.5 adds (int)2.5 = 2. A group with no stacks reports all
    /// zeros.
    /// </summary>
    private void GetGroupData(Group group, out int unitsActive, out int unitsRouted, out int aFs, out int aFh, out int dF, out int routedAFs, out int routedAFh, out int routedDF)
    {
        unitsActive = 0;
        unitsRouted = 0;
        aFs = 0;
        aFh = 0;
        dF = 0;
        routedAFs = 0;
        routedAFh = 0;
        routedDF = 0;
        foreach (Stack stack in group.Stacks)
        {
            foreach (Unit unit in stack.Units)
            {
                if (unit.State == UnitState.Active && !unit.InRout)
                {
                    unitsActive++;
                    aFs += (int)(unit.AttackFactorSoft * unit.StrengthFloat);
                    aFh += (int)(unit.AttackFactorHard * unit.StrengthFloat);
                    dF += (int)(unit.DefenceFactor * unit.StrengthFloat);
                }
                // Active units that are in rout go to the routed bucket, so no unit is counted
                // twice.
                if (unit.State == UnitState.Active && unit.InRout)
                {
                    unitsRouted++;
                    routedAFs += (int)(unit.AttackFactorSoft * unit.StrengthFloat);
                    routedAFh += (int)(unit.AttackFactorHard * unit.StrengthFloat);
                    routedDF += (int)(unit.DefenceFactor * unit.StrengthFloat);
                }
            }
        }
    }

    /// <summary>
    /// Every objective whose IsAxis is set adds 10, and every other objective subtracts 10. For
    /// example, 3 Axis objectives and 1 other give 20. No objectives give 0.
    /// </summary>
    private int GetScore()
    {
        int score = 0;
        foreach (Objective objective in ScenarioData.Objectives)
        {
            if (objective.IsAxis)
            {
                score += 10;
            }
            else
            {
                score -= 10;
            }
        }

        return score;
    }
}
