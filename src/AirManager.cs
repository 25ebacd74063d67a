/*
 * Runs the air war: selected air units become one-unit missions, and each mission moves every game
 * cycle toward a strike target, recon waypoints or a ferry airfield and then back home. DoCycle is
 * the per-tick driver. It counts down reload timers, rolls anti-aircraft losses for strikes near
 * their target, applies air combat through explosion data from GetAirCombatData, and lands,
 * reroutes or destroys missions. Air units link to missions only through AirMissionId, so every
 * land, damage or destroy path scans ScenarioData.AirUnits for that id. On multiplayer clients,
 * creation is forwarded to the opponent, and deletes and notifications are queued through
 * GameGlobal.AddMultiplayerCycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class AirManager {

    // Static Data --------------------------------------------------------------------------------

    public static int DailyMissions = 3;
    /// <summary>
    /// GetFerryAirfield only picks airfields whose GetUnitCount() is strictly below this, so an
    /// airfield already holding 8 units counts as full.
    /// </summary>
    public static int AirfieldCapacity = 8;

    /// <summary>
    /// Added to ReadyInSeconds when a flying mission lands, and counted down by gameTimeDelta in
    /// DoCycle; for example, 7200 left minus a 600 delta leaves 6600.
    /// </summary>
    private static int _airReloadSeconds = 2 * 60 * 60;        // every 2 hours
    
    /// <summary>
    /// Arrival radius: a mission within this distance of its current target counts as having
    /// arrived.
    /// </summary>
    private static float _overheadDistance = 0.5f;
    /// <summary>
    /// Overshoot radius: inside this distance, a mission that is now farther away than its closest
    /// recorded approach (MinimalDistance) also counts as arrived, so a step that jumps past the
    /// target still lands; for example, distances 1.2, 0.8, 0.6 and then 0.7 trigger arrival.
    /// </summary>
    private static float _proximityDistance = 2f;

    // Initialization -----------------------------------------------------------------------------

    public static void Initialize() {
        
    }

    // Day Cycle ----------------------------------------------------------------------------------

    public static void EndDay() {
        // Exception: Ferry is always successful
        for (int i = ScenarioData.AirMissions.Count - 1; i >= 0; i--) {
            // The loop walks backwards so indices stay valid if the delete below removes the
            // mission from the list; every mission still aloft is ended at day end.
            AirMission airMission = ScenarioData.AirMissions[i];
            if (airMission.TypeOfMission == AirMissionType.Ferry) {
                foreach (AirUnit airUnit in airMission.GetAirUnits()) {
                    // Ferry units take the destination as their home even if the mission has not
                    // reached it yet.
                    airUnit.AirfieldId = airMission.FerryAirfieldId;
                }
            }
            // The delete is queued for the multiplayer peer before the local delete, as in
            // LandAirMission and DestroyMission.
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AirMissionDelete, airMission.AirMissionId);
            AirMission.DeleteAirMission(airMission);
        }

        // Reset Damaged air units to Active + Random Repair (re-calculate air missions)

        List<AirUnit> damagedAxis = ScenarioData.AirUnits.Where(x => x.State == AirMissionState.Damaged && x.IsAxis).ToList();
        // At most one damaged unit per side is repaired each day, chosen at random; Random.Range
        // with int bounds excludes the upper bound, so the index stays inside the list.
        if (damagedAxis.Count > 0) {
            int index = UnityEngine.Random.Range(0, damagedAxis.Count);
            damagedAxis[index].State = AirMissionState.Active;
        }

        List<AirUnit> damagedAllied = ScenarioData.AirUnits.Where(x => x.State == AirMissionState.Damaged && !x.IsAxis).ToList();
        if (damagedAllied.Count > 0) {
            int index = UnityEngine.Random.Range(0, damagedAllied.Count);
            damagedAllied[index].State = AirMissionState.Active;
        }

        // Reset Active air units
        foreach (AirUnit airUnit in ScenarioData.AirUnits.Where(x => x.State == AirMissionState.Active).ToList()) {
            // This runs after the repair step, so a unit repaired this morning also gets its full
            // DailyMissions count and a zero reload timer.
            airUnit.AirMissionId = -1;
            airUnit.ReadyInSeconds = 0;
            airUnit.AvailableMissions = AirManager.DailyMissions;
        }
    }

    // Create Air Mission

    public static void CreateMission(List<AirUnit> selectedAirUnits, int airfieldId, AirMissionType typeOfMission, 
        string strikeUnitName, HexMap.HexCoordinates reconHex, int ferryAirfieldId, DateTime launchTime) {

        // A multiplayer client only sends the request to its opponent and creates nothing locally;
        // the strike target travels as a unit id, or 0 when no name is given.
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost) {
            int strikeUnitId = (strikeUnitName != null && strikeUnitName != "") ? ScenarioData.Units.Find(strikeUnitName).UnitId : 0;
            NetworkMessage.Send_AirCreateMission(GameGlobal.Multiplayer_OpponentID, selectedAirUnits, airfieldId,
                typeOfMission, strikeUnitId, reconHex, ferryAirfieldId);   
            return;
        }

        // New missions start at this airfield's transform position.
        Airfield airfield = ScenarioData.Airfields.Find(airfieldId);

        // Create AirMissions
        foreach (AirUnit airUnit in selectedAirUnits) {
            // Units with no sorties left are skipped silently; each eligible unit gets a mission
            // of its own and spends one sortie.
            if (airUnit.AvailableMissions > 0) {
                AirMission airMission = AirMission.CreateAirMission(ScenarioData.NextAirMissionId++, airUnit.IsAxis, 1, airfieldId, typeOfMission, strikeUnitName, reconHex, ferryAirfieldId, launchTime.ToString("yyyy-MM-dd HH:mm:ss"), airfield.transform.position.x, airfield.transform.position.y);
                airUnit.AirMissionId = airMission.AirMissionId;
                airUnit.AvailableMissions--;
                // Launches are staggered by a random 3 to 6 minutes, so three units ordered at
                // 10:00 leave at 10:00, around 10:04 and around 10:09; skipped units don't advance
                // the clock.
                launchTime = launchTime.AddSeconds(UnityEngine.Random.Range(3 * 60f, 6 * 60f));
            }
        }
    }

    // Move Air Missions

    public static void DoCycle(float gameTimeDelta) {
        // AirUnits reload
        foreach (AirUnit airUnit in ScenarioData.AirUnits) {
            // Only idle, active units reload; the timers of units on a mission, damaged units or
            // destroyed units stay frozen, and the countdown is clamped at 0.
            if (airUnit.AirMissionId == -1 && airUnit.State == AirMissionState.Active && airUnit.ReadyInSeconds > 0) {
                if (airUnit.ReadyInSeconds > 0)
                    airUnit.ReadyInSeconds -= gameTimeDelta;
                if (airUnit.ReadyInSeconds < 0)
                    airUnit.ReadyInSeconds = 0;
            }
        }

        // Air Mission On peak hours trigger explosion and reset missions
        for (int i = ScenarioData.AirMissions.Count - 1; i >= 0; i--) {
            // The loop walks backwards again because DestroyMission and LandAirMission delete
            // missions partway through it.
            AirMission airMission = ScenarioData.AirMissions[i];
            float distance = 0;

            // This is cleared every cycle and set again only while a strike is within one hex of
            // its target stack.
            airMission.UnderAAFire = false;

            if (airMission.TypeOfMission == AirMissionType.Strike) {

                HexMap.HexCoordinates hex = Util.Hex(airMission.transform.position);
                Stack stack = ScenarioData.GetUnitStack(airMission.StrikeUnitName);
                // AA fire applies when the mission's hex is at most one offset hex from the target
                // stack, that is, over it or next to it.
                if (stack != null && Util.HexOffsetDistance(stack.HexCoord, hex) <= 1) {
                    airMission.UnderAAFire = true;

                    // The flak effect is created once per mission and kept in AAExplosion for
                    // later cycles.
                    if (airMission.AAExplosion == null) {
                        airMission.AAExplosion = ExplosionFlak.CreateExplosion(ScenarioData.NextExplosionFlakId++, airMission.transform.position);
                    }

                    // Losses are rolled once per hex entered: staying in the same hex across
                    // cycles does not roll again, while moving into a new hex in range does.
                    if (!airMission.AAHex.HasValue || !airMission.AAHex.Equals(hex)) {
                        airMission.AAHex = hex;

                        // The roll is 1..1000 inclusive; with the default thresholds, 1-5 destroys
                        // the mission (0.5%), 6-40 damages it (3.5%), and anything higher has no
                        // effect.
                        int roll = UnityEngine.Random.Range(1, 1001);
                        int lossCheck = 5;
                        int damagedCheck = 35;

                        // From this date, Axis missions face thresholds of 7 and 50 per thousand,
                        // and Allied missions face 1 and 10.
                        if (ScenarioData.GameTime >= GameGlobal.AlamHalfaDate) {      // ? historical AA decrease in El Alamein
                            if (airMission.IsAxis) {
                                lossCheck = 7;
                                damagedCheck = 50;
                            }
                            else {
                                lossCheck = 1;
                                damagedCheck = 10;
                            }
                        }

                        // When this holds for the mission's side, the thresholds scale with AI
                        // level: Easy doubles them (5/35 becomes 10/70), and Hard halves them
                        // rounding up (5/35 becomes 3/18, 1/10 becomes 1/5).
                        if (ScenarioData.IsAIvsHuman(airMission.IsAxis)) {
                            // Easy: AA Down. Hard: AA Up!
                            if (ScenarioData.AILevel == AILevelType.Easy) {
                                lossCheck = Mathf.CeilToInt(lossCheck * 2);
                                damagedCheck = Mathf.CeilToInt(damagedCheck * 2);
                            }
                            else if (ScenarioData.AILevel == AILevelType.Hard) {
                                lossCheck = Mathf.CeilToInt(lossCheck / 2f);
                                damagedCheck = Mathf.CeilToInt(damagedCheck / 2f);
                            }
                        }

                        // The loss threshold is tested first, so the damage band begins right
                        // after it.
                        if (roll <= lossCheck) {
                            DestroyMission(airMission, true);
                            // The mission has already been deleted, so its movement is skipped.
                            continue;
                        }
                        else if (lossCheck < roll && roll <= lossCheck + damagedCheck) {
                            // Damage turns the mission home but does not end this cycle for it:
                            // the direction check below then moves it on its return leg.
                            DamageMission(airMission);
                        }
                    }
                    

                    
                }


            }

            // Every branch uses the same arrival test, either inside _overheadDistance or past the
            // closest approach inside _proximityDistance; otherwise MinimalDistance is lowered and
            // the mission steps forward.
            if (airMission.MissionDirection == AirMissionDirection.Work) {
                if (airMission.TypeOfMission == AirMissionType.Strike) {
                    Stack defenderStack = ScenarioData.GetUnitStack(airMission.StrikeUnitName);
                    if (defenderStack != null) {

                        // The distance is measured to the stack's current position, so a strike
                        // follows a target that moves.
                        distance = Util.Distance(defenderStack.transform.position, airMission.transform.position);

                        if (distance <= _overheadDistance || (distance > airMission.MinimalDistance && distance <= _proximityDistance)) {
                            // On arrival the strike resolves with two explosions per plane model,
                            // and then the mission heads home.
                            int explosionCount = airMission.ModelList.Count * 2;
                            // The luck roll and per-pair combat data are computed once and shared
                            // by every explosion of this strike.
                            List<ExplosionData> dataList = GetAirExplosionList(airMission, explosionCount);

                            // The first explosion fires 3 seconds out at game speeds below 128 and
                            // 1.5 seconds out at higher speeds; each later one adds 0.1 to 0.7
                            // seconds.
                            float explosionTime = ScenarioData.GameSpeed < 128 ? 3 : 1.5f;
                            for (int j = 0; j < explosionCount; j++) {
                                //Combat vs. the Defending Stack
                                int explosionId = ScenarioData.NextExplosionId++;
                                Explosion.CreateExplosion(explosionId, dataList, defenderStack.HexCoord, explosionTime, ExplosionType.Air);
                                explosionTime += UnityEngine.Random.Range(0.1f, 0.7f);
                            }

                            ReturnToAirfield(airMission);
                        } else if (airMission.LaunchTime == null || ScenarioData.GameTime >= DateTime.Parse(airMission.LaunchTime)) {
                            // Outbound missions wait for LaunchTime before moving, and a null
                            // LaunchTime moves at once; MinimalDistance only ever drops, so a
                            // later rise marks an overshoot.
                            if (distance < airMission.MinimalDistance) airMission.MinimalDistance = distance;
                            airMission.MoveForward(gameTimeDelta);
                        }
                    } else {
                        // Last Known Defender Stack was destroyed
                        ReturnToAirfield(airMission);
                    }
                } else if (airMission.TypeOfMission == AirMissionType.Recon) {
                    // Recon flies to Waypoints[0], so the list must hold at least one entry here.
                    distance = Util.Distance(Util.Position(airMission.Waypoints[0]), airMission.transform.position);
                    if (distance <= _overheadDistance || (distance > airMission.MinimalDistance && distance <= _proximityDistance)) {
                        if (airMission.Waypoints.Count > 1) {
                            // MinimalDistance is reset so the overshoot test starts fresh for the
                            // next waypoint instead of comparing against the old one.
                            airMission.RemoveFirstWaypoint();
                            airMission.MinimalDistance = float.MaxValue;
                        } else {
                            // At the last waypoint the mission turns home; ReturnToAirfield keeps
                            // that single waypoint.
                            ReturnToAirfield(airMission);
                        }
                    } else if (airMission.LaunchTime == null || ScenarioData.GameTime >= DateTime.Parse(airMission.LaunchTime)) {
                        if (distance < airMission.MinimalDistance) airMission.MinimalDistance = distance;
                        airMission.MoveForward(gameTimeDelta);
                    }
                } else if (airMission.TypeOfMission == AirMissionType.Ferry) {
                    // If the ferry destination is now held by the other side, the mission returns
                    // to its home airfield instead.
                    Airfield ferryAirfield = ScenarioData.Airfields.Find(airMission.FerryAirfieldId);
                    distance = Util.Distance(ferryAirfield.transform.position, airMission.transform.position);

                    // If Enemy Owns the ferry airfield, return
                    if (ferryAirfield.IsAxis == airMission.IsAxis) {
                        if (distance <= _overheadDistance || (distance > airMission.MinimalDistance && distance <= _proximityDistance)) {
                            // Change AirfieldId of each AirUnit to FerryAirfield
                            foreach (AirUnit airUnit in ScenarioData.AirUnits) {
                                // Home is rewritten before landing so that the landed units belong
                                // to the new airfield.
                                if (airUnit.AirMissionId == airMission.AirMissionId) {
                                    airUnit.AirfieldId = airMission.FerryAirfieldId;
                                }
                            }

                            LandAirMission(airMission);
                        } else if (airMission.LaunchTime == null || ScenarioData.GameTime >= DateTime.Parse(airMission.LaunchTime)) {
                            if (distance < airMission.MinimalDistance) airMission.MinimalDistance = distance;
                            airMission.MoveForward(gameTimeDelta);
                        }
                    } else {
                        ReturnToAirfield(airMission);
                    }
                }
            } else if (airMission.MissionDirection == AirMissionDirection.Return) {
                // The return leg ignores LaunchTime and moves every cycle.
                Airfield airfield = ScenarioData.Airfields.Find(airMission.AirfieldId);

                // If Enemy Owns the airfield, fly to friendly
                if (airfield.IsAxis != airMission.IsAxis) {
                    // If home has fallen, the mission searches within range 60 for a friendly
                    // airfield, accepting ones without targets or with enemies nearby, and the
                    // result becomes the mission's home.
                    airfield = GetFerryAirfield(airfield, 60, airMission.IsAxis, evenWithoutTargets: true, evenWithEnemy: true);
                    if (airfield != null) {
                        airMission.AirfieldId = airfield.AirfieldId;
                    } else {
                        // There is no friendly airfield nearby, so air mission will be destroyed.
                        DestroyMission(airMission, false);
                        // With no friendly airfield that has room, the mission and its units are
                        // lost without an explosion effect.
                        continue;
                    }
                }

                distance = Util.Distance(airfield.transform.position, airMission.transform.position);
                if (distance <= _overheadDistance || (distance > airMission.MinimalDistance && distance <= _proximityDistance)) {
                    LandAirMission(airMission);
                } else {
                    if (distance < airMission.MinimalDistance) airMission.MinimalDistance = distance;
                    airMission.MoveForward(gameTimeDelta);
                }
            }
        }

        


    }

    /// <summary>
    /// Frees every unit on this mission. A flying mission adds the reload time on top of any timer
    /// left; otherwise the sortie spent at creation is refunded and the timer cleared.
    /// </summary>
    public static void LandAirMission(AirMission airMission) {
        foreach (AirUnit airUnit in ScenarioData.AirUnits) {
            if (airUnit.AirMissionId == airMission.AirMissionId) {
                airUnit.AirMissionId = -1;
                if (airMission.IsFlying) {
                    // Landed
                    airUnit.ReadyInSeconds += _airReloadSeconds;
                }
                else if (!airMission.IsFlying) {
                    // Just return
                    airUnit.ReadyInSeconds = 0;
                    airUnit.AvailableMissions++;
                }
            }
        }

        // Multiplayer
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AirMissionDelete, airMission.AirMissionId);

        // Units are unlinked first because, once the mission is deleted, nothing with this id is
        // left to match them.
        AirMission.DeleteAirMission(airMission);
    }

    /// <summary>
    /// Relocates or loses every unit based at a captured airfield. The query is copied to a list
    /// first because the loop rewrites AirfieldId, which would otherwise change what the Where
    /// yields during iteration.
    /// </summary>
    public static void AirfieldCaptured(Airfield airfield) {

        // Ferry AirUnits to other airfield
        DateTime launchTime = ScenarioData.GameTime;
        foreach (AirUnit airUnit in ScenarioData.AirUnits.Where(x => x.AirfieldId == airfield.AirfieldId).ToList()) {
            // Find good ferry airfield
            Airfield airfieldFrom = ScenarioData.Airfields.Find(airUnit.AirfieldId);
            // airfieldFrom is the captured airfield itself and is passed as the one to avoid; the
            // unit's CloseRange bounds the target search.
            Airfield ferryTo = GetFerryAirfield(airfieldFrom, airUnit.CloseRange, airUnit.IsAxis, evenWithoutTargets: true, evenWithEnemy: true);

            // Ready units with a destination get a new ferry mission, and units already flying
            // keep their mission but get a new home; every other unit is destroyed, including all
            // units when no destination exists.
            if (airUnit.Ready && ferryTo != null) {
                // Launch new ferry mission with 100% chance to success
                AirMission airMission = AirMission.CreateAirMission(ScenarioData.NextAirMissionId++, airUnit.IsAxis, 1, airUnit.AirfieldId, AirMissionType.Ferry, null, GameGlobal.NullHex, ferryTo.AirfieldId, launchTime.ToString("yyyy-MM-dd HH:mm:ss"), airfieldFrom.transform.position.x, airfieldFrom.transform.position.y);
                // The home changes at once, before the ferry flies, and the ferry spends one of
                // the unit's sorties.
                airUnit.AirfieldId = ferryTo.AirfieldId;
                airUnit.AirMissionId = airMission.AirMissionId;
                airUnit.AvailableMissions--;
                launchTime = launchTime.AddSeconds(UnityEngine.Random.Range(3 * 60f, 6 * 60f));
            } else if (airUnit.OnMission && ferryTo != null) {
                // Move mission to different Airfield
                AirMission airMission = airUnit.Mission;
                airMission.AirfieldId = ferryTo.AirfieldId;
                // Only missions that have a ferry destination (not -1) are redirected; strike and
                // recon missions keep their targets.
                if (airMission.FerryAirfieldId != -1) {
                    airMission.FerryAirfieldId = ferryTo.AirfieldId;
                }
                airUnit.AirfieldId = ferryTo.AirfieldId;
            } else {
                // Destroy AirUnits
                DestroyAirUnit(airUnit);
            }
        }
    }

    /// <summary>
    /// Picks a random airfield of the given side, other than avoidAirfield, holding fewer than
    /// AirfieldCapacity units. Candidates fall into three tiers: enemy stacks in its AI area, enemy
    /// stacks within reach of closeRange, or neither. The tiers are tried as targets first, then no
    /// targets if evenWithoutTargets, then enemy area if evenWithEnemy, and null is returned when
    /// none qualifies.
    /// </summary>
    public static Airfield GetFerryAirfield(Airfield avoidAirfield, int closeRange, bool isAxis, bool evenWithoutTargets, bool evenWithEnemy = false) {

        List<Airfield> ferryFriendWithTargets = new List<Airfield>();
        List<Airfield> ferryEnemy = new List<Airfield>();
        List<Airfield> ferryFriendWithoutTargets = new List<Airfield>();

        List<Airfield> airfieldsFiltered = ScenarioData.Airfields.Where(x => 
            x.IsAxis == isAxis && x != avoidAirfield && x.GetUnitCount() < AirfieldCapacity).ToList();

        // Prepare Lists
        foreach (Airfield airfield in airfieldsFiltered.ToList()) {
            // The enemy-area test runs first, so an airfield with both enemies in its area and
            // targets in reach counts only as an enemy airfield.
            if (IsEnemyInAirfieldArea(airfield)) {
                ferryEnemy.Add(airfield);
            } else if (AITacManager.GetStacksWithinDistance(airfield.Hex, !isAxis, 5, closeRange, true).Count > 0) {
                ferryFriendWithTargets.Add(airfield);
            } else {
                ferryFriendWithoutTargets.Add(airfield);
            }
        }

        // Return random airfield from lists
        if (ferryFriendWithTargets.Count > 0) {
            int index = UnityEngine.Random.Range(0, ferryFriendWithTargets.Count);
            return ferryFriendWithTargets[index];
        } else if (evenWithoutTargets && ferryFriendWithoutTargets.Count > 0) {
            int index = UnityEngine.Random.Range(0, ferryFriendWithoutTargets.Count);
            return ferryFriendWithoutTargets[index];
        } else if (evenWithEnemy && ferryEnemy.Count > 0) {
            int index = UnityEngine.Random.Range(0, ferryEnemy.Count);
            return ferryEnemy[index];
        } else {
            return null;
        }
    }

    public static bool IsEnemyInAirfieldArea(Airfield airfield) {
        // Looks up the AI area holding the airfield's hex and checks it for stacks of the opposite
        // side; a hex with no area gives false.
        AIArea area = AIData.GetAreaForHex(airfield.Hex);
        if (area != null && AIOpsManager.GetStacksInArea(area, !airfield.IsAxis).Count > 0) {
            return true;
        }
        return false;
    }

    // Damage and Destroy Air Mission -------------------------------------------------------------

    public static void DamageMission(AirMission airMission) {
        // The Damaged state also drives the fire animation of the mission's models in
        // AirUnitModel.LateUpdate.
        airMission.State = AirMissionState.Damaged;
        foreach (AirUnit airUnit in ScenarioData.AirUnits) {
            if (airUnit.AirMissionId == airMission.AirMissionId) {
                DamageAirUnit(airUnit);
            }
        }
        ReturnToAirfield(airMission);
    }

    /// <summary>
    /// Marks the unit damaged and posts the notification twice: queued for the peer with the prefix
    /// inverted, and shown locally, so each side sees "ENEMY" for the other side's units.
    /// </summary>
    private static void DamageAirUnit(AirUnit airUnit) {
        airUnit.State = AirMissionState.Damaged;

        // Add SFX and Notification
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AddNotification, 0,
                JsonUtility.ToJson(new Data_AddNotification(NotificationType.AirUnitDamaged, null, true,
                    text: ((airUnit.IsAxis != ScenarioData.IsPlayerAxis) ? "AIR UNIT DAMAGED: " : "ENEMY AIR UNIT DAMAGED: ") + airUnit.Model + " (" + airUnit.AirfieldName + ")",
                    hex: airUnit.Hex)));

        PanelNotification.AddNotification(NotificationType.AirUnitDamaged, null, true,
            text: ((airUnit.IsAxis == ScenarioData.IsPlayerAxis) ? "AIR UNIT DAMAGED: " : "ENEMY AIR UNIT DAMAGED: ") + airUnit.Model + " (" + airUnit.AirfieldName + ")", 
            hex: airUnit.Hex);
    }

    public static void DestroyMission(AirMission airMission, bool createExplosion) {
        airMission.State = AirMissionState.Destroyed;
        // Units are destroyed before the mission is deleted, while their AirMissionId still
        // matches.
        foreach (AirUnit airUnit in ScenarioData.AirUnits) {
            if (airUnit.AirMissionId == airMission.AirMissionId) {
                DestroyAirUnit(airUnit);
            }
        }

        // Multiplayer
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AirMissionDelete, airMission.AirMissionId);

        AirMission.DeleteAirMission(airMission);

        // Create Explosion
        if (createExplosion) {
            // The wreck explosion is placed at the mission's last position; AA kills pass true,
            // and a return flight with no airfield passes false.
            ExplosionAirplane.CreateExplosion(ScenarioData.NextExplosionAirplaneId++, airMission.transform.position);
        }
    }

    private static void DestroyAirUnit(AirUnit airUnit) {
        // Add SFX and Notification
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AddNotification, 0,
                JsonUtility.ToJson(new Data_AddNotification(NotificationType.AirUnitDestroyed, airUnit.IsAxis == ScenarioData.IsPlayerAxis, true,
                    text: ((airUnit.IsAxis != ScenarioData.IsPlayerAxis) ? "AIR UNIT DESTROYED: " : "ENEMY AIR UNIT DESTROYED: ") + airUnit.Model + " (" + airUnit.AirfieldName + ")",
                    hex: airUnit.Hex)));

        // The boolean argument is mirrored between the local copy and the queued copy, just like
        // the text prefix.
        PanelNotification.AddNotification(NotificationType.AirUnitDestroyed, airUnit.IsAxis != ScenarioData.IsPlayerAxis, true,
            text: ((airUnit.IsAxis == ScenarioData.IsPlayerAxis) ? "AIR UNIT DESTROYED: " : "ENEMY AIR UNIT DESTROYED: ") + airUnit.Model + " (" + airUnit.AirfieldName + ")",
            hex: airUnit.Hex);

        // Clearing both ids detaches the unit, so later scans by airfield or mission id skip it.
        airUnit.State = AirMissionState.Destroyed;
        airUnit.AirfieldId = -1;
        airUnit.AirMissionId = -1;
    }

    // Static Helpers

    private static void ReturnToAirfield(AirMission airMission) {
        // Trims the route to its final waypoint; MinimalDistance is reset because the next target
        // is the home airfield, which the return branch of DoCycle steers to.
        while (airMission.Waypoints.Count > 1) {
            airMission.RemoveFirstWaypoint();
        }
        airMission.MinimalDistance = float.MaxValue;
        airMission.MissionDirection = AirMissionDirection.Return;
    }

    /// <summary>
    /// Builds one combat entry for each pair of attacking unit and defending unit, all using one
    /// shared luck roll; the target stack must exist, which DoCycle checks before calling.
    /// </summary>
    private static List<ExplosionData> GetAirExplosionList(AirMission airMission, int explosionCount) {
        List<ExplosionData> dataList = new List<ExplosionData>();
        Stack defenderStack = ScenarioData.GetUnitStack(airMission.StrikeUnitName);
        int luck = CombatManager.GetRandomLuck(airMission.IsAxis);

        // Calculate Data for each Air Unit
        foreach (AirUnit airUnit in airMission.GetAirUnits()) {

            // Calculate Data for each defending unit
            foreach (Unit defender in defenderStack.Units) {
                ExplosionData explosionData = default(ExplosionData);
                explosionData.Data = GetAirCombatData(airUnit, defender, defenderStack, luck);
                // Each entry holds 1/explosionCount of the computed loss: with two models,
                // explosionCount is 4, so a pair loss of 0.02 becomes 0.005 per entry.
                explosionData.Data.Loss /= explosionCount;
                explosionData.Data.MoraleLoss /= explosionCount;
                dataList.Add(explosionData);
            }
        }

        return dataList;
    }

    // Combat Effects

    public static CombatData GetAirCombatData(AirUnit airAttacker, Unit defender, Stack defenderStack, int luck = (int)LuckType.Normal) {
        // Computes one air attack on one defender. A difference is built from firepower, a fixed
        // -1 defence and terrain and luck shifts, clamped, and turned into a loss coefficient;
        // that coefficient is then scaled by the defender's share of the stack and by luck. The
        // returned CombatData carries every step plus two tooltip texts.
        CombatData combatData = new CombatData() { 
            AirAttacker = airAttacker,
            Defender = defender, 
            DefenderStack = defenderStack,
            Luck = luck,
            TooltipDiff = "",
            TooltipEff = ""
        };

        // The builders are static and shared with GetAirCombatShift, so they are cleared at the
        // start of each call and read into strings before it returns.
        _tooltipBuilderDiff.Clear();
        _tooltipBuilderEff.Clear();

        int fp = airAttacker.Firepower;
        _tooltipBuilderDiff.Append(string.Format("+{0} : Firepower\n", fp));

        _tooltipBuilderDiff.Append("-1 : Defence Factor for Air Strike\n");

        int combatShift = GetAirCombatShift(defender, luck, combatData);

        // For example, firepower 4 against a soft artillery unit in a fort with normal luck gives
        // a shift of -5, so diff = 4 - 1 - 5 = -2.
        int diff = fp - 1 + combatShift;

        // Verify Boundaries of the Difference value
        string temp = "";
        // The difference is held to -3..99; firepower 1 with very bad luck against that same unit
        // yields -6, which becomes -3, and the tooltip notes the clamp.
        if (diff < -3) {
            diff = -3;
            temp = " (clamped)";
        } else if (diff > 99) {
            diff = 99;
            temp = " (clamped)";
        }

        _tooltipBuilderDiff.Append("---------------------------\n");
        _tooltipBuilderDiff.Append(string.Format("DIFF = {0}{1}", diff, temp));



        float lossCoeff = CombatManager.GetLossCoeff(defender.IsAxis, isHard: false, diff);



        // Efficency Modifiers

        float efficencyMod = 1f;

        // This is the defender's share of its stack's strength, and a stack with zero strength
        // counts as 1; a defender of 4 in a stack of 10 gives 0.4, and very good luck then makes
        // it 0.5, shown as "EFF = 50%".
        float defenderShare = (defenderStack.Strength != 0) ? (float)defender.Strength / (float)defenderStack.Strength : 1f;      // Fix for divide by 0
        if (defenderShare != 1) _tooltipBuilderEff.Append(Mathf.RoundToInt(defenderShare * 100f).ToString() + "% : Multiple Defenders\n");
        efficencyMod *= defenderShare;

        if (luck == (int)LuckType.VeryBad) {
            efficencyMod *= 0.75f;
            _tooltipBuilderEff.Append("75% : Luck\n");
        } else if (luck == (int)LuckType.VeryGood) {
            efficencyMod *= 1.25f;
            _tooltipBuilderEff.Append("125% : Luck\n");
        }

        _tooltipBuilderEff.Append("---------------------------\n");
        _tooltipBuilderEff.Append(string.Format("EFF = {0}%", Mathf.RoundToInt(efficencyMod * 100f)));

        float baseLoss = 0.07f;      // small air strike
        // With an efficiency of 0.5 this works out to lossCoeff × 0.035.
        float loss = lossCoeff * efficencyMod * baseLoss;

        // Set CombatData
        combatData.FP = fp;
        combatData.CombatShift = combatShift;
        combatData.Difference = diff;
        combatData.LossCoeff = lossCoeff;
        combatData.Efficency = efficencyMod;
        combatData.Loss = loss;

        // Morale loss is derived from the final loss, so it follows every modifier above.
        float moraleLoss = CombatManager.GetMoraleLoss(defender, loss);
        combatData.MoraleLoss = moraleLoss;

        combatData.TooltipDiff = _tooltipBuilderDiff.ToString();
        combatData.TooltipEff = _tooltipBuilderEff.ToString();

        // Remove New Line from End (unity bug)
        combatData.TooltipDiff = Util.RemoveNewlineFromEnd(combatData.TooltipDiff);
        combatData.TooltipDiff = Util.RemoveNewlineFromEnd(combatData.TooltipDiff);
        combatData.TooltipEff = Util.RemoveNewlineFromEnd(combatData.TooltipEff);
        combatData.TooltipEff = Util.RemoveNewlineFromEnd(combatData.TooltipEff);


        return combatData;
    }

    private static StringBuilder _tooltipBuilderDiff = new StringBuilder();
    private static StringBuilder _tooltipBuilderEff = new StringBuilder();

    /// <summary>
    /// Sums the terrain and luck shifts and appends one tooltip line per term to the shared diff
    /// builder, so it must run between the firepower lines and the separator in GetAirCombatData.
    /// </summary>
    private static int GetAirCombatShift(Unit defender, int luck, CombatData combatData) {
        int combatShift = 0;

        bool isTown = MapManager.IsTown(defender.Hex);
        bool isFort = MapManager.IsFort(defender.Hex);
        // Small fort and box share one flag, so a unit in either gets the same -1.
        bool isBox = MapManager.IsSmallFort(defender.Hex) || MapManager.IsBox(defender.Hex);

        // Air attack vs. artillery gives a total bonus of -3.
        if (defender.TypeOfUnit == UnitType.Artillery) {
            combatShift -= 3;
            _tooltipBuilderDiff.Append("-3 : Air vs Artillery\n");
        }

        // A fort costs -2 against soft units and -1 against hard ones; a soft unit in a hex that
        // is both fort and box gets -3 from terrain, and artillery adds a further -3.
        if (isFort && !defender.IsHard) {
            combatShift -= 2;
            _tooltipBuilderDiff.Append("-2 : Defender in Fort\n");
        }
        if (isFort && defender.IsHard) {
            combatShift -= 1;
            _tooltipBuilderDiff.Append("-1 : Hard Defender in Fort\n");
        }

        if (isBox && !defender.IsHard) {
            combatShift -= 1;
            _tooltipBuilderDiff.Append("-1 : Defender in Small Fort or Box\n");
        }

        // Luck moves the difference by one here and also scales efficiency in GetAirCombatData, so
        // very good or very bad luck counts twice.
        if (luck == (int)LuckType.VeryBad) {
            combatShift -= 1;
            _tooltipBuilderDiff.Append("-1 : Luck\n");
        } else if (luck == (int)LuckType.VeryGood) {
            combatShift += 1;
            _tooltipBuilderDiff.Append("+1 : Luck\n");
        }

        return combatShift;
    }

}
