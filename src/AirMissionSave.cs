/*
 * Converts a live AirMission to a serializable record and back. The constructor copies the scalar
 * fields, stores the recon hex and each waypoint as a HexSave, and records the mission's world
 * position. Create hands most of these to the AirMission factory and then restores the rest on the
 * returned object.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AirMissionSave
{
    public int AirMissionId;
    public bool IsAxis;
    public int AirUnitCount;
    public int AirfieldId;
    public AirMissionDirection MissionDirection;
    public AirMissionState State;
    public AirMissionType TypeOfMission;
    public string StrikeUnitName;
    public HexSave ReconHex;
    public int FerryAirfieldId;
    public string LaunchTime;
    public List<HexSave> Waypoints = new List<HexSave>();
    public Vector3 Position;

    public AirMissionSave(AirMission airMission)
    {
        AirMissionId = airMission.AirMissionId;
        IsAxis = airMission.IsAxis;
        AirUnitCount = airMission.AirUnitCount;
        AirfieldId = airMission.AirfieldId;
        MissionDirection = airMission.MissionDirection;
        State = airMission.State;
        TypeOfMission = airMission.TypeOfMission;
        StrikeUnitName = airMission.StrikeUnitName;
        ReconHex = new HexSave(airMission.ReconHex);
        FerryAirfieldId = airMission.FerryAirfieldId;
        LaunchTime = airMission.LaunchTime;

        // Replaces the initializer's list with a new one and adds the waypoints in their original
        // order, so Create can rebuild them in the same sequence.
        Waypoints = new List<HexSave>();
        foreach (var waypoint in airMission.Waypoints)
        {
            Waypoints.Add(new HexSave(waypoint));
        }

        // Read from the mission's transform, so this is its world position at the moment of
        // saving.
        Position = airMission.transform.position;
    }

    /// <summary>
    /// Waypoints, State and MissionDirection are not passed to the factory, so they are applied
    /// after creation; only the x and y of Position are used.
    /// </summary>
    public AirMission Create()
    {
        AirMission airMission = AirMission.CreateAirMission(
            AirMissionId, IsAxis, AirUnitCount, AirfieldId, TypeOfMission,
            StrikeUnitName, ReconHex.Hex(), FerryAirfieldId, LaunchTime,
            Position.x, Position.y);

        airMission.MissionDirection = MissionDirection;
        airMission.State = State;
        // Empties whatever waypoints the factory produced before adding the saved ones, so the
        // restored list matches the saved one with no leftover or duplicate entries.
        airMission.Waypoints.Clear();
        foreach (var waypoint in Waypoints)
        {
            airMission.Waypoints.Add(waypoint.Hex());
        }

        return airMission;
    }

}
