/*
 * Represents one AI-controlled formation: its side, target objectives, areas or agent, starting
 * areas, the groups it commands and "key: value" attribute strings. It is built directly or from a
 * save record whose names are looked up in the ScenarioData and AIData lists, which must be filled
 * first. The query methods aggregate over Groups, their current areas and their stacks.
 */
using System.Collections.Generic;
using System.Linq;

public class AIAgent {
   public string Name;
   public List<string> Attributes;
   public bool IsAxis;
   public AIAgentType AgentType;
   public List<Objective> TargetObjectives;
   public List<AIArea> TargetAreas;
   public AIAgent TargetAgent;
   public int TempDistance;
   public List<int> TempSpearheadPath;
   public List<AIArea> StartingAreaList = new List<AIArea>();
   public List<Group> Groups = new List<Group>();

   public AIAgent(string name, List<string> attributes, bool isAxis, AIAgentType agentType, List<Objective> targetObjectives = null, 
      List<AIArea> targetAreas = null, AIAgent targetAgent = null, List<AIArea> startingAreaList = null, List<Group> groups = null) {
      Name = name;
      Attributes = attributes ?? new List<string>();
      IsAxis = isAxis;
      AgentType = agentType;
      TargetObjectives = targetObjectives;
      TargetAreas = targetAreas;
      TargetAgent = targetAgent;
      StartingAreaList = startingAreaList ?? new List<AIArea>();
      Groups = groups ?? new List<Group>();
      // Each group's AI gets its own copy of the starting areas, so later edits to one list leave
      // the others alone.
      foreach (var group in Groups) {
         if (group.AIGroup != null) {
            group.AIGroup.StartingAreaList = StartingAreaList.ToList();
         }
      }
   }

   public AIAgent(AIAgentSave agentSave, List<AIAgent> agentList = null) {
      Name = agentSave.Name;
      Attributes = agentSave.Attributes;
      IsAxis = agentSave.IsAxis;
      AgentType = agentSave.AgentType;
      // Only saved names that match an existing objective, area or group are kept; unmatched names
      // are dropped.
      TargetObjectives = ScenarioData.Objectives.Where(x => agentSave.TargetObjectives.Contains(x.ObjectiveName)).ToList();
      TargetAreas = AIData.AreaList.Where(x => agentSave.TargetAreas.Contains(x.Name)).ToList();
      // Resolved only when agentList is given, as the first agent whose name the saved value
      // contains.
      TargetAgent = agentList?.Where(x => agentSave.TargetAgent != null && agentSave.TargetAgent.Contains(x.Name)).FirstOrDefault();
      StartingAreaList = AIData.AreaList.Where(x => agentSave.StartingAreaList.Contains(x.Name)).ToList();
      Groups = ScenarioData.Groups.Where(x => agentSave.Groups.Contains(x.Name)).ToList();
   }

   public void SetStartingArea(AIArea area) {
      StartingAreaList = new List<AIArea> { area };
      foreach (var group in Groups) {
         if (group.AIGroup != null) {
            group.AIGroup.StartingAreaList = new List<AIArea> { area };
         }
      }
   }

   public bool InTargetArea() {
      foreach (var group in Groups) {
         var common = group.CurrentAreas.Intersect(TargetAreas);
         if (common.Any()) {
            return true;
         }
      }
      return false;
   }

   public bool AllObjectivesCaptured() {
      int res = 0;
      // An objective counts when its side matches the agent's. With no target objectives, both
      // this and AllObjectivesLost return true.
      foreach (var objective in TargetObjectives) {
         if (objective.IsAxis == IsAxis) {
            res++;
         }
      }
      return res == TargetObjectives.Count;
   }

   public bool AllObjectivesLost() {
      int res = 0;
      foreach (var objective in TargetObjectives) {
         if (objective.IsAxis != IsAxis) {
            res++;
         }
      }
      return res == TargetObjectives.Count;
   }

   public int AverageMoraleLosses() {
      int numerator = 0;
      int denominator = 0;
      foreach (var group in Groups) {
         // Unit-weighted mean: 4 units at 10 and 1 unit at 20 give (40 + 20) / 5 = 12, truncated
         // toward zero.
         numerator += group.Stacks.UnitCount * AIOpsManager.AverageMoraleLosses(group.Stacks, group.IsAxis, false);
         denominator += group.Stacks.UnitCount;
      }
      return (int)((float)numerator / denominator);
   }

   public bool AdjacentToArea(AIArea area) {
      foreach (var link in area.Links) {
         foreach (var group in Groups) {
            // Looks at the area's linked neighbours, not at the area itself.
            if (group.CurrentAreas.Contains(link.AdjacentArea)) {
               return true;
            }
         }
      }
      return false;
   }

   public bool HasEnemies() {
      foreach (var group in Groups) {
         foreach (var area in group.CurrentAreas) {
            // Enemy means battle strength of the opposite side in any area a group occupies.
            if ((group.IsAxis && area.AlliedBC > 0) || (!group.IsAxis && area.AxisBC > 0)) {
               return true;
            }
         }
      }
      return false;
   }

   public int GetUnitCount() {
      int res = 0;
      foreach (var group in Groups) {
         foreach (var stack in group.Stacks) {
            res += stack.UnitCount;
         }
      }
      return res;
   }

   public int GetBC() {
      int res = 0;
      foreach (var group in Groups) {
         foreach (var stack in group.Stacks) {
            res += stack.BC;
         }
      }
      return res;
   }

   public string GetAttribute(string key) {
      for (int i = 0; i < Attributes.Count; i++) {
         // Takes the first entry that contains the key anywhere and strips every occurrence of the
         // key and of ": ". For example, "Mode: Attack" with key "Mode" gives "Attack".
         if (Attributes[i].Contains(key)) {
            return Attributes[i].Replace(key, "").Replace(": ", "");
         }
      }
      return null;
   }

   public void SetAttribute(string key, string value = null) {
      // A null value yields "key: ". The first entry containing the key is overwritten; otherwise
      // a new entry is appended.
      string element = key + ": " + value;
      for (int i = 0; i < Attributes.Count; i++) {
         if (Attributes[i].Contains(key)) {
            Attributes[i] = element;
            return;
         }
      }
      Attributes.Add(element);
   }

   public void DeleteAttribute(string key) {
      for (int i = 0; i < Attributes.Count; i++) {
         // Removes only the first matching entry.
         if (Attributes[i].Contains(key)) {
            Attributes.RemoveAt(i);
            return;
         }
      }
   }

}
