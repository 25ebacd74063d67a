/*
 * Describes a siege entrance: name, entry area, target areas and its own copy of the fort hexes,
 * so a null fort list throws.
 */
using HexMap;
using System.Collections.Generic;

public class AISiegeEntrance {
    public string Name;
    public AIArea EntryArea;
    public List<AIArea> TargetAreas;
    public List<HexCoordinates> FortHexes = new List<HexCoordinates>();

    public AISiegeEntrance(string name, AIArea entryArea, List<AIArea> targetAreas, List<HexCoordinates> fortHexes) {
        Name = name;
        EntryArea = entryArea;
        TargetAreas = targetAreas;
        FortHexes.AddRange(fortHexes);
    }

    public bool IsBreached(bool isAxis) {
        // Breached only when every fort hex is friendly to the side; an entrance with no fort
        // hexes counts as breached.
        foreach (HexCoordinates fortHex in FortHexes) {
            if (!Util.IsHexFriendly(fortHex, isAxis)) {
                return false;
            }
        }
        return true;
    }
}
