/*
 * Pairs a hex coordinate with a world position, built from either one through Util conversions, or
 * from both as given without checking that they match.
 */
using HexMap;
using UnityEngine;

public struct HexPosition {
    public HexCoordinates Hex;
    public Vector3 Position;

    public HexPosition(HexCoordinates hex, Vector3 position) {
        this.Hex = hex;
        this.Position = position;
    }

    public static HexPosition Create(HexCoordinates hex, Vector3 position) {
        return new HexPosition(hex, position);
    }

    public static HexPosition FromHex(HexCoordinates hex) {
        return new HexPosition(hex, Util.Position(hex));
    }

    public static HexPosition FromPosition(Vector3 position) {
        return new HexPosition(Util.Hex(position), position);
    }
}
