/*
 * Holds air missions, and its two lookups each scan in order, returning the first mission with a
 * matching AirMissionId, or null if none matches.
 */
using System.Collections.Generic;

public class AirMissionList : List<AirMission>
{
    public AirMission FindById(int id)
    {
        foreach (AirMission item in this)
        {
            if (item.AirMissionId == id)
                return item;
        }

        return null;
    }

    public AirMission Find(int missionId)
    {
        foreach (AirMission item in this)
        {
            if (item.AirMissionId == missionId)
                return item;
        }

        return null;
    }
}
