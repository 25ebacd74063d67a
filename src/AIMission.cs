using System.Collections.Generic;
using System.IO;
using HexMap;
using UnityEngine;
#if !UNITY_EDITOR && UNITY_IOS
#endif

public class AIMission {
    //used for serialization
    public int Id;
    public Group ResponseGroup; //the group that will carry out the mission
    public string GroupState; //state of group when mission created
    public AIMissionType TypeOfMission;
    public List<AIArea> TargetAreas; //targeted areas for all mission types (area type can be null only for direct response mission)
    public Group TargetGroup; //targeted group for direct response mission
    public List<int> Path; //area list in index format (excludes responseGroup.CurrentArea and includes first target area)
    public HexRect AreaBounds; //area containing Path being used to limit targetableAreaList
    public bool ByRoad; //path can only use road links
    public bool ByLand; //path cannot use sea links
    public bool NoFormation; //can ignore formation pending result
    public bool NoBypass; //cannot bypass any area
    public bool AreaOnly; //full resolution in areas
    public bool InTransit; //created a mission because unit is in transit 
    public string MissionAttributes = ""; //any other info
    public int TimestampCycle; //start of mission

    public bool NeedsRedraw = true;

    public AIMission() {
    }

    public static AIMission CreateMission(
        Group responseGroup,
        AIMissionType typeOfMission,
        List<AIArea> targetAreas,
        Group targetGroup,
        HexRect areaBounds,
        bool byRoad,
        bool byLand,
        bool noFormation,
        bool noBypass,
        bool areaOnly,
        bool inTransit,
        string missionAttributes) {
        return new AIMission {
            Id = GameGlobal.GetMissionId(),
            ResponseGroup = responseGroup,
            GroupState = responseGroup.AICurrentState,
            TypeOfMission = typeOfMission,
            TargetAreas = targetAreas,
            TargetGroup = targetGroup,
            Path = null,
            AreaBounds = areaBounds,
            ByRoad = byRoad,
            ByLand = byLand,
            NoFormation = noFormation,
            NoBypass = noBypass,
            AreaOnly = areaOnly,
            InTransit = inTransit,
            MissionAttributes = missionAttributes,
            TimestampCycle = GameGlobal.GameCycle,
            NeedsRedraw = true
        };
    }
}
