/*
 * Describes one hex inside an AI area: its kind, coordinates, world position, a value and its
 * defence directions. The constructor takes a fresh id from GameGlobal and stores the map object
 * only in the field that matches the hex type, leaving the others null.
 */
using HexMap;
using System.Collections.Generic;
using UnityEngine;

public class AIAreaHex {

   public int Id;
   public AIAreaHexType TypeOfHex;
   public HexCoordinates Hex;
   public Vector3 Position;
   public Objective HexObjective;
   public SupplySource HexSupplySource;
   public Airfield HexAirfield;
   public Box HexBox;

   int _value;
   public int Value {
      get {
         return _value;
      }
      set {
         // Only a real change raises NeedsRedraw.
         if (_value == value) {
            return;
         }
         _value = value;
         NeedsRedraw = true;
      }
   }

   public List<int> DefenceDirections = new List<int>();
   public bool NeedsRedraw = true;
   public int TimestampCycle;

   public AIAreaHex(AIAreaHexType hexType, object hexObject, HexCoordinates hex, Vector3 position, int value, List<int> defenceDirections) {
      Id = GameGlobal.GetAreaHexId();
      TypeOfHex = hexType;
      Hex = hex;
      Position = position;
      Value = value;
      // The list is kept by reference and shared with the caller.
      DefenceDirections = defenceDirections;
      if (hexType == AIAreaHexType.Objective) {
         HexObjective = (Objective)hexObject;
      } else if (hexType == AIAreaHexType.SupplySource) {
         HexSupplySource = (SupplySource)hexObject;
      } else if (hexType == AIAreaHexType.Airfield) {
         HexAirfield = (Airfield)hexObject;
      } else if (hexType == AIAreaHexType.Box) {
         HexBox = (Box)hexObject;
      }
   }

}
