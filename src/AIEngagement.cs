/*
 * Pairs an enemy stack with up to two responding stacks, each with a hex and a preferred flag, and
 * keeps the resulting combat ratio and engagement type. UpdateResponse1 and UpdateResponse2
 * recompute CombatRatio from all three stacks and stamp the current game cycle; a changed stamp
 * raises NeedsRedraw. Index 1 selects the first response, and any other index selects the second.
 */
using HexMap;

public class AIEngagement {

   public int Id;
   public Stack Enemy;
   public Stack Response1;
   public HexCoordinates Hex1;
   public bool Preferred1;
   public Stack Response2;
   public HexCoordinates Hex2;
   public bool Preferred2;
   public float CombatRatio;
   public AIEngagementType TypeOfEngagement;
   public string Info;
   public float EndTime;

   /// <summary>
   /// Only the three defence types count; Enemy and EnemySiege are covered by IsEnemy.
   /// </summary>
   public bool IsDefence { get {
         return TypeOfEngagement == AIEngagementType.DefenceBefore || TypeOfEngagement == AIEngagementType.DefenceAfter || TypeOfEngagement == AIEngagementType.DefenceBesiege;
      }
   }

   public bool IsEnemy { get {
         return TypeOfEngagement == AIEngagementType.Enemy || TypeOfEngagement == AIEngagementType.EnemySiege;
      }
   } 

   int _timestampCycle;
   public int TimestampCycle {
      get {
         return _timestampCycle;
      }
      set {
         if (_timestampCycle == value) {
            return;
         }
         _timestampCycle = value;
         NeedsRedraw = true;
      }
   }

   /// <summary>
   /// Creates an engagement with a new id, no responses, a null second hex and an end time of 0.
   /// </summary>
   public AIEngagement(Stack enemy, HexCoordinates hex1, AIEngagementType typeOfEngagement, string info) : this(GameGlobal.GetEngagementId(), enemy, null, hex1, false, null, GameGlobal.NullHex, false, typeOfEngagement, info, 0) {
   }

   /// <summary>
   /// Field initializers run before either constructor body, so a new engagement always starts
   /// flagged for redraw.
   /// </summary>
   public bool NeedsRedraw = true;

   public AIEngagement(int id, Stack enemy, Stack response1, HexCoordinates hex1, bool preferred1, Stack response2, HexCoordinates hex2,
      bool preferred2, AIEngagementType typeOfEngagement, string info, float endTime) {
      Id = id;
      Enemy = enemy;
      Response1 = response1;
      Hex1 = hex1;
      Preferred1 = preferred1;
      Response2 = response2;
      Hex2 = hex2;
      Preferred2 = preferred2;
      CombatRatio = CombatManager.GetCombatRatio(enemy, response1, response2);
      TypeOfEngagement = typeOfEngagement;
      Info = info;
      EndTime = endTime;
      TimestampCycle = GameGlobal.GameCycle;
   }

   public void UpdateResponse(Stack response, int responseIndex) {
      HexCoordinates hex = responseIndex == 1 ? Hex1 : Hex2;
      // Keeps the stored hex for that slot but resets its preferred flag to false.
      UpdateResponse(response, hex, false, responseIndex);
   }

   public void UpdateResponse(Stack response, HexCoordinates hex, bool preferred, int responseIndex) {
      if (responseIndex == 1) {
         UpdateResponse1(response, hex, preferred);
      } else {
         UpdateResponse2(response, hex, preferred);
      }
   }

   public void UpdateResponse1(Stack response1, HexCoordinates hex1, bool preferred1 = false) {
      Response1 = response1;
      Hex1 = hex1;
      Preferred1 = preferred1;
      CombatRatio = CombatManager.GetCombatRatio(Enemy, Response1, Response2);
      TimestampCycle = GameGlobal.GameCycle;
   }

   public void UpdateResponse2(Stack response2, HexCoordinates hex2, bool preferred2 = false) {
      Response2 = response2;
      Hex2 = hex2;
      Preferred2 = preferred2;
      CombatRatio = CombatManager.GetCombatRatio(Enemy, Response1, Response2);
      TimestampCycle = GameGlobal.GameCycle;
   }

   public HexCoordinates GetHex(int index) {
      if (index == 1) {
         return Hex1;
      }
      return Hex2;
   }

   public Stack GetResponse(int index) {
      if (index == 1) {
         return Response1;
      }
      return Response2;
   }

}
