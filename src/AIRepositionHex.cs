/*
 * Holds a hex with its distance and center angle, all fixed by the constructor.
 */
using UnityEngine;
using HexMap;

public class AIRepositionHex {
    public HexCoordinates Hex;
    public int Distance;
    public float CenterAngle;

    public AIRepositionHex(HexCoordinates hex, int distance, float centerAngle) {
        Hex = hex;
        Distance = distance;
        CenterAngle = centerAngle;
    }
}
