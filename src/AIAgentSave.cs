/*
 * Flattens an AIAgent into a serializable record that keeps names instead of object references:
 * objectives by ObjectiveName, areas and groups by Name. A null TargetObjectives or TargetAreas
 * becomes an empty list, and a null TargetAgent is saved as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class AIAgentSave {
    public string Name;
    //three groups of attributes can be separated by C<L> and NA<L>
    public List<string> Attributes;
    public bool IsAxis;
    public AIAgentType AgentType;
    public List<string> TargetObjectives;
    public List<string> TargetAreas;
    public string TargetAgent;
    public List<string> StartingAreaList;
    public List<string> Groups;

    public AIAgentSave(AIAgent agent) {
        Name = agent.Name;
        Attributes = agent.Attributes;
        IsAxis = agent.IsAxis;
        AgentType = agent.AgentType;
        TargetObjectives = agent.TargetObjectives != null ? agent.TargetObjectives.Select(x => x.ObjectiveName).ToList() : new List<string>();
        TargetAreas = agent.TargetAreas != null ? agent.TargetAreas.Select(x => x.Name).ToList() : new List<string>();
        TargetAgent = agent.TargetAgent != null ? agent.TargetAgent.Name : null;
        // StartingAreaList and Groups have no null check, so the agent must have both set.
        StartingAreaList = agent.StartingAreaList.Select(x => x.Name).ToList();
        Groups = agent.Groups.Select(x => x.Name).ToList();
    }
}
