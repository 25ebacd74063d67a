/*
 * Pairs a map hex with an AIArea, both set once.
 */
using UnityEngine;
using HexMap;

public class AISausageHex {
    public AIArea Area;
    public HexCoordinates Hex;

    public AISausageHex(AIArea area, HexCoordinates hex) {
        Area = area;
        Hex = hex;
    }
}
