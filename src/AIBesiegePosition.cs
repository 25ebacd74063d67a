/*
 * Stores one besiege position: a hex, a priority and an area name.
 */
using HexMap;

public class AIBesiegePosition {

   public string AreaName;
   public int Priority;
   public HexCoordinates Hex;

   public AIBesiegePosition(string areaName, int priority, HexCoordinates hex) {
      AreaName = areaName;
      Priority = priority;
      Hex = hex;
   }

}
