/*
 * Describes an AI strike trigger, built from values or parsed from a script string.
 */
using HexMap;
using UnityEngine;
using UnityEngine.UI;

public class AIStrikeTrigger {
    public AIStrikeTriggerType TriggerType;
    public bool Priority;
    public HexCoordinates Hex;
    public AIArea Area = null;

    public AIStrikeTrigger(AIStrikeTriggerType triggerType, bool priority, HexCoordinates hex, AIArea area = null) {
        TriggerType = triggerType;
        Priority = priority;
        Hex = hex;
        Area = area;
    }

    public AIStrikeTrigger(string triggerString) {
        // Both calls remove their part from triggerString through ref, leaving the rest for the
        // branches below.
        Priority = AIOpsManager.PopBool("Priority", ref triggerString);
        var triggerTypeString = AIOpsManager.PopOrderType(2, ref triggerString);

        if (triggerTypeString == "Enemy AdjacentToFriendly") {
            TriggerType = AIStrikeTriggerType.AdjacentToFriendly;
            // An empty remainder gives GameGlobal.NullHex; otherwise the next element is parsed as
            // the hex.
            if (triggerString.Length > 0) {
                Hex = AIOpsManager.HexFromString(AIOpsManager.PopElement(ref triggerString));
            } else { 
                Hex = GameGlobal.NullHex;
            }
        }
        else if (triggerTypeString == "Enemy InArea") {
            TriggerType = AIStrikeTriggerType.InArea;
            // The rest of the string is the area name; any other type string leaves TriggerType
            // and Hex at defaults.
            Area = AIData.GetAreaByName(triggerString);
        }
    }
}
