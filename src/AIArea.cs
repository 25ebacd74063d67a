/*
 * Models one AI planning area on the hex map: its central hex and position, fortification level,
 * distance scores, per-side battle strength and unit counts, links to neighbouring areas, and the
 * hexes inside it sorted by kind. Setup code calls AddLink to connect areas and AddAreaHex to fill
 * the hex lists, which also gathers the area's objectives, supply sources, airfields and boxes.
 * Random, AxisBC and AlliedBC raise NeedsRedraw only when their value actually changes.
 */
using HexMap;
using System.Collections.Generic;
using UnityEngine;

public class AIArea {

   public int Id;
   public string Name;
   public HexCoordinates CentralHex;
   public Vector3 CentralPosition;
   public int FortificationLevel;
   public int ObjectiveDistanceClosest;
   public int ObjectiveDistanceTotal;
   public int PrimarySupplyDistanceAX;
   public int PrimarySupplyDistanceAL;
   public bool? InfluenceAxis;

   /// <summary>
   /// Writing this field directly skips the redraw flag that the Random setter raises.
   /// </summary>
   public int _random;
   public int Random {
      get {
         return _random;
      }
      set {
         if (_random == value) {
            return;
         }
         _random = value;
         NeedsRedraw = true;
      }
   }

   int _axisBC;
   public int AxisBC {
      get {
         return _axisBC;
      }
      set {
         if (_axisBC == value) {
            return;
         }
         _axisBC = value;
         NeedsRedraw = true;
      }
   }

   int _alliedBC;
   public int AlliedBC {
      get {
         return _alliedBC;
      }
      set {
         if (_alliedBC == value) {
            return;
         }
         _alliedBC = value;
         NeedsRedraw = true;
      }
   }

   /// <summary>
   /// Links are one-way: AddLink adds only to this area's list, so a two-way connection needs a
   /// call on each area.
   /// </summary>
   public List<AILink> Links = new List<AILink>();
   /// <summary>
   /// HexesAll keeps one entry per hex, the first one added; each typed list below also keeps one
   /// entry per hex.
   /// </summary>
   public List<AIAreaHex> HexesAll = new List<AIAreaHex>();
   public List<AIAreaHex> HexesNone = new List<AIAreaHex>();
   public List<AIAreaHex> HexesObjective = new List<AIAreaHex>();
   public List<AIAreaHex> HexesSupplySource = new List<AIAreaHex>();
   public List<AIAreaHex> HexesAirfield = new List<AIAreaHex>();
   public List<AIAreaHex> HexesFort = new List<AIAreaHex>();
   public List<AIAreaHex> HexesTown = new List<AIAreaHex>();
   public List<AIAreaHex> HexesVillage = new List<AIAreaHex>();
   public List<AIAreaHex> HexesBox = new List<AIAreaHex>();
   public List<AIAreaHex> HexesTerrain = new List<AIAreaHex>();
   public List<Objective> Objectives = new List<Objective>();
   public List<SupplySource> SupplySources = new List<SupplySource>();
   public List<Airfield> Airfields = new List<Airfield>();
   public List<Box> Boxes = new List<Box>();
   public int UnitCountAX;
   public int UnitCountAL;
   public int MinefieldCount;
   public bool NeedsRedraw = true;

   public AIArea(int id, string name, HexCoordinates centralHex, int fortificationLevel) {
      Id = id;
      Name = name;
      CentralHex = centralHex;
      // Computed once from the central hex; it is not updated if CentralHex is changed later.
      CentralPosition = Util.Position(centralHex);
      FortificationLevel = fortificationLevel;
   }

   public void AddLink(AILinkType linkType, AIArea adjacentArea) {
      // Null neighbours are ignored, which lets the multi-area overloads pass unused optional
      // slots straight through. The duplicate check relies on AILink's equality.
      if (adjacentArea == null) {
         return;
      }
      AILink link = new AILink(this, adjacentArea, linkType);
      if (!Links.Contains(link)) {
         Links.Add(link);
      }
   }

   /// <summary>
   /// Links up to seven areas with the same link type; unused slots stay null and are skipped.
   /// </summary>
   public void AddLink(AILinkType linkType, AIArea adjacentArea, AIArea adjacentArea2 = null, AIArea adjacentArea3 = null, AIArea adjacentArea4 = null, AIArea adjacentArea5 = null, AIArea adjacentArea6 = null, AIArea adjacentArea7 = null) {
      AddLink(linkType, adjacentArea);
      AddLink(linkType, adjacentArea2);
      AddLink(linkType, adjacentArea3);
      AddLink(linkType, adjacentArea4);
      AddLink(linkType, adjacentArea5);
      AddLink(linkType, adjacentArea6);
      AddLink(linkType, adjacentArea7);
   }

   /// <summary>
   /// Same as above, using the Standard link type.
   /// </summary>
   public void AddLink(AIArea adjacentArea, AIArea adjacentArea2 = null, AIArea adjacentArea3 = null, AIArea adjacentArea4 = null, AIArea adjacentArea5 = null, AIArea adjacentArea6 = null, AIArea adjacentArea7 = null) {
      AddLink(AILinkType.Standard, adjacentArea);
      AddLink(AILinkType.Standard, adjacentArea2);
      AddLink(AILinkType.Standard, adjacentArea3);
      AddLink(AILinkType.Standard, adjacentArea4);
      AddLink(AILinkType.Standard, adjacentArea5);
      AddLink(AILinkType.Standard, adjacentArea6);
      AddLink(AILinkType.Standard, adjacentArea7);
   }

   public void AddAreaHex(AIAreaHexType hexType, object areaObject, HexCoordinates hex, Vector3 position, int value, int defenceDirection = 0) {
      // Wraps a single defence direction, 0 by default, in a one-element list.
      AddAreaHex(hexType, areaObject, hex, position, value, new List<int> { defenceDirection });
   }

   public void AddAreaHex(AIAreaHexType hexType, object areaObject, HexCoordinates hex, Vector3 position, int value, List<int> defenceDirections) {
      List<AIAreaHex> areaHexList = null;
      // Picks the typed list for the hex. For objective, supply source, airfield and box hexes, it
      // also records the owning object once in the matching list, so areaObject must be of that
      // type for the cast.
      if (hexType == AIAreaHexType.None) {
         areaHexList = HexesNone;
      } else if (hexType == AIAreaHexType.Objective) {
         areaHexList = HexesObjective;
         if (!Objectives.Contains(((Objective)areaObject))) {
            Objectives.Add(((Objective)areaObject));
         }
      } else if (hexType == AIAreaHexType.SupplySource) {
         areaHexList = HexesSupplySource;
         if (!SupplySources.Contains((SupplySource)areaObject)) {
            SupplySources.Add((SupplySource)areaObject);
         }
      } else if (hexType == AIAreaHexType.Airfield) {
         areaHexList = HexesAirfield;
         if (!Airfields.Contains(((Airfield)areaObject))) {
            Airfields.Add(((Airfield)areaObject));
         }
      } else if (hexType == AIAreaHexType.Fort) {
         areaHexList = HexesFort;
      } else if (hexType == AIAreaHexType.Town) {
         areaHexList = HexesTown;
      } else if (hexType == AIAreaHexType.Village) {
         areaHexList = HexesVillage;
      } else if (hexType == AIAreaHexType.Box) {
         areaHexList = HexesBox;
         if (!Boxes.Contains(((Box)areaObject))) {
            Boxes.Add((Box)areaObject);
         }
      } else if (hexType == AIAreaHexType.Terrain) {
         areaHexList = HexesTerrain;
      }
      // A new AIAreaHex with a fresh id is built even when the hex is already listed and nothing
      // is added.
      AIAreaHex areaHex = new AIAreaHex(hexType, areaObject, hex, position, value, defenceDirections);
      if (!AIListExtensions.ContainsHex(areaHexList, hex)) {
         areaHexList.Add(areaHex);
      }
      // If the same hex is added under two types, HexesAll keeps the first instance and the second
      // appears only in its typed list.
      if (!AIListExtensions.ContainsHex(HexesAll, hex)) {
         HexesAll.Add(areaHex);
      }
   }

}
