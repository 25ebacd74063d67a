/*
 * Turns queued multiplayer changes into one binary LongDataStream message, and applies such a
 * message to local game state on the receiving side. SendDataCycle walks
 * GameGlobal.MultiplayerDataList and looks up each referenced object in ScenarioData. It copies
 * the object's current fields into a Data_* object, encodes that as UTF-8 JSON and writes it as a
 * type byte, a 4-byte length and the payload; then it empties the queue and sends the bytes.
 * ReadDataCycle walks the same layout and writes the decoded values back, or calls create, delete
 * and move routines. The DateTime helpers carry times as whole seconds from a fixed epoch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using TMPro;
using System.Linq;

/// <summary>
/// Has only static members and no fields, so every value it sends or applies lives in ScenarioData,
/// GameGlobal or the objects found there. Both ends must map each NetworkMessageType to the same
/// Data_* type, because JsonUtility matches payloads to fields by name.
/// </summary>
public class NetworkData
{
    // -------------------------------------------------------------------------------------------
    // Main Long Data Stream
    // -------------------------------------------------------------------------------------------

    public static void SendDataCycle()
    {
        // The whole message is built in memory first, so the number of records need not be known
        // in advance; ToArray at the end yields exactly the bytes written.
        MemoryStream memStream = new MemoryStream();
        BinaryWriter binWriter = new BinaryWriter(memStream);

        // The header byte marks the message as a LongDataStream, and ReadDataCycle is handed the
        // index just past it. If no record follows, the array stays one byte long and the length
        // check before sending drops the message.
        binWriter.Write((byte)NetworkMessageType.LongDataStream);

        // Items are written in queue order and ReadDataCycle applies them in that same order. A
        // create record must therefore come before any update for the same id, because the
        // receiver ignores an update whose object it cannot find.
        foreach (DataItem dataItem in GameGlobal.MultiplayerDataList)
        {
            // Stays null when the item's type has no branch below or its object cannot be found.
            // Such items are left out of the message, and because the queue is cleared afterwards
            // they are not retried.
            byte[] data = null;            

            if (dataItem.TypeOfData == NetworkMessageType.Data_Objective)
            {
                // The object is read now, at send time, not when the item was queued. If several
                // updates for one object are queued, each of them carries the object's latest
                // values.
                Objective objective = ScenarioData.Objectives.FindById(dataItem.DataObjectId);
                if (objective != null)
                {
                    Data_Objective dataObjective = new Data_Objective();
                    dataObjective.ObjectiveId = objective.ObjectiveId;                    
                    dataObjective.IsAxis = objective.IsAxis;
                    // JsonUtility writes the fields of the Data_* object as JSON text, and UTF-8
                    // turns that text into the payload bytes. The receiver must decode into the
                    // same type so that the field names match.
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataObjective));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_SupplySource)
            {
                // Ownership and visibility of a supply source travel together in one record, and
                // the receiver overwrites both.
                SupplySource supplySource = ScenarioData.SupplySources.FindById(dataItem.DataObjectId);
                if (supplySource != null)
                {
                    Data_SupplySource dataSupplySource = new Data_SupplySource();
                    dataSupplySource.SupplySourceId = supplySource.SupplySourceId;                    
                    dataSupplySource.IsAxis = supplySource.IsAxis;
                    dataSupplySource.VisibleToEnemy = supplySource.VisibleToEnemy;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataSupplySource));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_Airfield)
            {
                // Only the IsAxis flag of an airfield is sent, so this record changes nothing else
                // on the receiver.
                Airfield airfield = ScenarioData.Airfields.FindById(dataItem.DataObjectId);
                if (airfield != null)
                {
                    Data_Airfield dataAirfield = new Data_Airfield();
                    dataAirfield.AirfieldId = airfield.AirfieldId;                    
                    dataAirfield.IsAxis = airfield.IsAxis;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataAirfield));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_Box)
            {
                // Box updates carry only VisibleToEnemy; a box's position is sent once, in the
                // BoxCreate record.
                Box box = ScenarioData.Boxes.FindById(dataItem.DataObjectId);
                if (box != null)
                {
                    Data_Box dataBox = new Data_Box();
                    dataBox.BoxId = box.BoxId;
                    dataBox.VisibleToEnemy = box.VisibleToEnemy;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataBox));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_BoxCreate)
            {
                Box box = ScenarioData.Boxes.FindById(dataItem.DataObjectId);
                if (box != null)
                {
                    // Position goes as map plus the column and row of the box's hex, not as a
                    // world position. Box.Create on the receiver rebuilds the box from these
                    // values and from the sender's BoxId, so the box has the same id on both
                    // sides.
                    Data_BoxCreate dataBoxCreate = new Data_BoxCreate();
                    dataBoxCreate.BoxId = box.BoxId;
                    dataBoxCreate.Map = box.Map;
                    dataBoxCreate.Col = box.Hex.Col;
                    dataBoxCreate.Row = box.Hex.Row;
                    dataBoxCreate.CreatedByAxis = box.CreatedByAxis;
                    dataBoxCreate.VisibleToEnemy = box.VisibleToEnemy;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataBoxCreate));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_BoxDelete)
            {
                // Delete records carry only the queued id and do no lookup, so they are written
                // even when the object no longer exists locally. The receiver resolves the id
                // itself and does nothing when no object matches.
                Data_Id dataId = new Data_Id();
                dataId.Id = dataItem.DataObjectId;
                data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataId));
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_Bridge)
            {
                Bridge bridge = ScenarioData.Bridges.FindById(dataItem.DataObjectId);
                if (bridge != null)
                {
                    // Bridge updates carry build progress and the building and removing flags, but
                    // no position or owner.
                    Data_Bridge dataBridge = new Data_Bridge();
                    dataBridge.BridgeId = bridge.BridgeId;
                    dataBridge.StatePercent = bridge.StatePercent;
                    dataBridge.IsBuilding = bridge.IsBuilding;
                    dataBridge.IsRemoving = bridge.IsRemoving;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataBridge));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_BridgeCreate)
            {
                Bridge bridge = ScenarioData.Bridges.FindById(dataItem.DataObjectId);
                if (bridge != null)
                {
                    // The create record carries the full bridge state, including StatePercent and
                    // both flags, so a bridge that is already partly built or being removed
                    // arrives in that state.
                    Data_BridgeCreate dataBridgeCreate = new Data_BridgeCreate();
                    dataBridgeCreate.BridgeId = bridge.BridgeId;
                    dataBridgeCreate.Map = bridge.Map;
                    dataBridgeCreate.Col = bridge.Hex.Col;
                    dataBridgeCreate.Row = bridge.Hex.Row;
                    dataBridgeCreate.IsAxis = bridge.IsAxis;
                    dataBridgeCreate.StatePercent = bridge.StatePercent;
                    dataBridgeCreate.IsBuilding = bridge.IsBuilding;
                    dataBridgeCreate.IsRemoving = bridge.IsRemoving;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataBridgeCreate));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_BridgeDelete)
            {
                Data_Id dataId = new Data_Id();
                dataId.Id = dataItem.DataObjectId;
                data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataId));
            }
            
            else if (dataItem.TypeOfData == NetworkMessageType.Data_FormationCreateUpdate)
            {
                AIFormation formation = ScenarioData.Formations.FindById(dataItem.DataObjectId);
                if (formation != null)
                {
                    // One record type serves both create and update. The receiver builds a new
                    // formation when the id is unknown; otherwise it replaces only
                    // FormationPositions, so changes to the other fields of an existing formation
                    // never reach it.
                    Data_FormationCreate dataFormationCreate = new Data_FormationCreate();
                    dataFormationCreate.FormationId = formation.FormationId;                    
                    dataFormationCreate.IsAxis = formation.IsAxis;
                    dataFormationCreate.TypeOfFormation = formation.TypeOfFormation;
                    // Positions are converted with Data_FormationPosition.ListToData, and the
                    // receiver turns them back into a list with DataToList.
                    dataFormationCreate.FormationPositions = Data_FormationPosition.ListToData(formation.FormationPositions);
                    dataFormationCreate.FormationHexDistance = formation.FormationHexDistance;
                    dataFormationCreate.OriginalDestinationHex = formation.OriginalDestinationHex;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataFormationCreate));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_FormationDelete)
            {
                Data_Id dataId = new Data_Id();
                dataId.Id = dataItem.DataObjectId;
                data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataId));
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_Minefield)
            {
                Minefield minefield = ScenarioData.Minefields.FindById(dataItem.DataObjectId);
                if (minefield != null)
                {
                    // Minefield updates carry progress and the removing flag; owner and position
                    // go only in MinefieldCreate.
                    Data_Minefield dataMinefield = new Data_Minefield();
                    dataMinefield.MinefieldId = minefield.MinefieldId;
                    dataMinefield.StatePercent = minefield.StatePercent;
                    dataMinefield.IsRemoving = minefield.IsRemoving;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataMinefield));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_MinefieldCreate)
            {
                Minefield minefield = ScenarioData.Minefields.FindById(dataItem.DataObjectId);
                if (minefield != null)
                {
                    // Like BridgeCreate, this record carries the full state, so a minefield that
                    // is already being removed is created in that state.
                    Data_MinefieldCreate dataMinefieldCreate = new Data_MinefieldCreate();
                    dataMinefieldCreate.MinefieldId = minefield.MinefieldId;
                    dataMinefieldCreate.Map = minefield.Map;
                    dataMinefieldCreate.Col = minefield.Hex.Col;
                    dataMinefieldCreate.Row = minefield.Hex.Row;
                    dataMinefieldCreate.IsAxis = minefield.IsAxis;
                    dataMinefieldCreate.StatePercent = minefield.StatePercent;
                    dataMinefieldCreate.IsRemoving = minefield.IsRemoving;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataMinefieldCreate));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_MinefieldDelete)
            {
                // The item's Parameter is also sent, and the receiver passes it to bool.Parse
                // before destroying the minefield. It must therefore be text such as "True" or
                // "False".
                Data_IdParameter dataMinefieldDelete = new Data_IdParameter();
                dataMinefieldDelete.Id = dataItem.DataObjectId;
                dataMinefieldDelete.Parameter = dataItem.Parameter;
                data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataMinefieldDelete));
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_Group)
            {
                Group group = ScenarioData.Groups.FindById(dataItem.DataObjectId);
                if (group != null && group != null)
                {
                    Data_Group dataGroup = new Data_Group();
                    dataGroup.GroupId = group.GroupId;                    
                    // A group without an HQ unit is sent with HQUnitId -1.
                    dataGroup.HQUnitId = group.HQUnit != null ? group.HQUnit.UnitId : -1;
                    dataGroup.Locked = group.Locked;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataGroup));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_GroupListMove)
            {
                // This group is resolved through the ToGroup extension on the id, not through
                // Groups.FindById, and the id written is the one taken from the found group.
                Group group = dataItem.DataObjectId.ToGroup();
                if (group != null && group != null)
                {
                    Data_IdParameter dataIdParameter = new Data_IdParameter();
                    dataIdParameter.Id = group.GroupId;                    
                    // Parameter names the list the group moved to. The receiver acts only on
                    // "Groups" or "GroupsInactive" and ignores any other value.
                    dataIdParameter.Parameter = dataItem.Parameter;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataIdParameter));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_ExplosionCreate)
            {
                Explosion explosion = ScenarioData.Explosions.FindById(dataItem.DataObjectId);
                if (explosion != null)
                {
                    // Only the id, hex, delay and explosion type are sent; the receiver creates
                    // the explosion with an empty ExplosionData list.
                    Data_ExplosionCreate dataExplosionCreate = new Data_ExplosionCreate();
                    dataExplosionCreate.ExplosionId = explosion.ExplosionId;
                    dataExplosionCreate.Hex = explosion.Hex;
                    dataExplosionCreate.Delay = explosion.Delay;
                    dataExplosionCreate.TypeOfExplosion = explosion.TypeOfExplosion;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataExplosionCreate));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_ExplosionFlakCreate)
            {
                // Flak explosions are not looked up. The queued Parameter string is sent as is,
                // and the receiver decodes it as Data_ExplosionFlak JSON, so whoever queues this
                // item must store that JSON in Parameter. An empty Parameter gives zero bytes and
                // the record is dropped; a null one makes GetBytes throw.
                data = System.Text.Encoding.UTF8.GetBytes(dataItem.Parameter);
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_ExplosionAirplaneCreate)
            {                
                // Same pass-through as flak, except that the receiver decodes the text as
                // Data_ExplosionAirplane.
                data = System.Text.Encoding.UTF8.GetBytes(dataItem.Parameter);
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_AirUnit)
            {
                AirUnit airUnit = ScenarioData.AirUnits.FindById(dataItem.DataObjectId);
                if (airUnit != null)
                {
                    // Air units are only updated, never created, by this stream. The receiver
                    // copies each of these five fields back onto the unit it finds by AirUnitId.
                    Data_AirUnit dataAirUnit = new Data_AirUnit();
                    dataAirUnit.AirUnitId = airUnit.AirUnitId;
                    dataAirUnit.AirfieldId = airUnit.AirfieldId;
                    dataAirUnit.State = airUnit.State;
                    dataAirUnit.AirMissionId = airUnit.AirMissionId;
                    dataAirUnit.AvailableMissions = airUnit.AvailableMissions;
                    dataAirUnit.ReadyInSeconds = airUnit.ReadyInSeconds;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataAirUnit));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_AirMission)
            {
                AirMission airMission = ScenarioData.AirMissions.FindById(dataItem.DataObjectId);
                if (airMission != null)
                {
                    // Mission updates carry direction, state, visibility, AA-fire flag and target
                    // position; the receiver overwrites all five.
                    Data_AirMission dataAirMission = new Data_AirMission();
                    dataAirMission.AirMissionId = airMission.AirMissionId;                    
                    dataAirMission.MissionDirection = airMission.MissionDirection;
                    dataAirMission.State = airMission.State;
                    dataAirMission.VisibleToEnemy = airMission.VisibleToEnemy;
                    dataAirMission.UnderAAFire = airMission.UnderAAFire;
                    dataAirMission.PositionTarget = airMission.PositionTarget;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataAirMission));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_AirMissionCreate)
            {
                AirMission airMission = ScenarioData.AirMissions.FindById(dataItem.DataObjectId);
                if (airMission != null) 
                {
                    // The mission stores its strike target by name, but the record carries a unit
                    // id. The name is resolved here, and the receiver turns the id back into that
                    // unit's name. If no unit has the name, -1 is sent and the receiver passes a
                    // null name.
                    Unit strikeUnit = ScenarioData.Units.Find(airMission.StrikeUnitName);
                    Data_AirMissionCreate dataAirMissionCreate = new Data_AirMissionCreate();                    
                    dataAirMissionCreate.AirMissionId = airMission.AirMissionId;
                    dataAirMissionCreate.IsAxis = airMission.IsAxis;
                    dataAirMissionCreate.AirUnitCount = airMission.AirUnitCount;
                    dataAirMissionCreate.AirfieldId = airMission.AirfieldId;
                    dataAirMissionCreate.TypeOfMission = airMission.TypeOfMission;
                    dataAirMissionCreate.StrikeUnitId = strikeUnit != null ? strikeUnit.UnitId : -1;
                    dataAirMissionCreate.ReconHex = airMission.ReconHex;
                    dataAirMissionCreate.FerryAirfieldId = airMission.FerryAirfieldId;
                    // LaunchTime is copied as is. JsonUtility writes a null string as an empty
                    // one, and the receiver maps an empty value back to null.
                    dataAirMissionCreate.LaunchTime = airMission.LaunchTime;
                    // Only the x and y of the mission's world position are sent, and the receiver
                    // passes them to CreateAirMission; z is not transmitted.
                    dataAirMissionCreate.X = airMission.transform.position.x;
                    dataAirMissionCreate.Y = airMission.transform.position.y;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataAirMissionCreate));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_AirMissionDelete)
            {
                Data_Id dataId = new Data_Id();
                dataId.Id = dataItem.DataObjectId;
                data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataId));
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_AirMissionRemoveFirstWaypoint)
            {
                // Carries only the id. The receiver calls RemoveFirstWaypoint once per record, so
                // two queued items for one mission drop two waypoints.
                Data_Id dataId = new Data_Id();
                dataId.Id = dataItem.DataObjectId;
                data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataId));
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_Unit)
            {
                Unit unit = ScenarioData.Units.FindById(dataItem.DataObjectId);
                if (unit != null)
                {
                    // A full snapshot of the unit's changing values. Every field here has a
                    // matching assignment in the Data_Unit branch of ReadDataCycle, so a new field
                    // needs a line in both places.
                    Data_Unit dataUnit = new Data_Unit();
                    dataUnit.UnitId = unit.UnitId;
                    dataUnit.StrengthFloat = unit.StrengthFloat;
                    dataUnit.ArtilleryStrikeAvailable = unit.ArtilleryStrikeAvailable;
                    dataUnit.ArtilleryStrikeAvailableInSeconds = unit.ArtilleryStrikeAvailableInSeconds;
                    dataUnit.ArtilleryFireRemaining = unit.ArtilleryFireRemaining;
                    dataUnit.ArtilleryFireInSeconds = unit.ArtilleryFireInSeconds;
                    // A null target name becomes an empty string in the JSON, and the receiver
                    // turns an empty string back into null.
                    dataUnit.ArtilleryTargetName = unit.ArtilleryTargetName;
                    dataUnit.Morale = unit.Morale;
                    dataUnit.SupplyFuel = unit.SupplyFuel;
                    dataUnit.SupplyAmmo = unit.SupplyAmmo;
                    dataUnit.State = unit.State;
                    dataUnit.InRout = unit.InRout;
                    dataUnit.IsDetached = unit.IsDetached;
                    dataUnit.Disorganized = unit.Disorganized;
                    dataUnit.EnemiesKilled = unit.EnemiesKilled;
                    dataUnit.SupplyBoost = unit.SupplyBoost;
                    dataUnit.SupplyRTT = unit.SupplyRTT;
                    dataUnit.ResupplyETA = unit.ResupplyETA;
                    dataUnit.SupplyPath = unit.SupplyPath;
                    // Object references are sent as ids, with -1 when unset. The receiver replaces
                    // SupplySourceLast and ParentStack only when the id resolves, so a -1 never
                    // clears them there.
                    dataUnit.SupplySourceLastId = unit.SupplySourceLast != null ? unit.SupplySourceLast.SupplySourceId : -1;
                    dataUnit.RemovingMinefield = unit.RemovingMinefield;
                    dataUnit.RemovingBridge = unit.RemovingBridge;
                    dataUnit.BuildingBridge = unit.BuildingBridge;
                    dataUnit.FireMode = unit.FireMode;
                    dataUnit.ParentStackId = unit.ParentStack != null ? unit.ParentStack.StackId : -1;
                    
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataUnit));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_UnitListMove)
            {
                // Parameter names the unit's new list: "UnitsActive", "UnitsInactive",
                // "UnitsDestroyed" or "UnitsSurrendered". The receiver ignores any other value.
                Data_IdParameter dataIdParameter = new Data_IdParameter();
                dataIdParameter.Id = dataItem.DataObjectId;                
                dataIdParameter.Parameter = dataItem.Parameter;
                data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataIdParameter));
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_UnitActivate)
            {
                // Activation and deactivation send only the id; the receiver runs
                // GameManager.ActivateUnit or DeactivateUnit itself, rather than copying the
                // resulting state.
                Data_Id dataId = new Data_Id();
                dataId.Id = dataItem.DataObjectId;
                data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataId));
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_UnitDeactivate)
            {
                Data_Id dataId = new Data_Id();
                dataId.Id = dataItem.DataObjectId;
                data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataId));
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_UnitModelFire)
            {
                Unit unit = ScenarioData.Units.FindById(dataItem.DataObjectId);
                if (unit != null)
                {
                    // Parameter holds the model's index in ModelList as decimal text, and it is
                    // parsed twice: once here to pick the model, and once below for the index
                    // sent. Non-numeric text makes int.Parse throw, and an index outside ModelList
                    // throws on access.
                    UnitModel unitModel = unit.ModelList[int.Parse(dataItem.Parameter)];
                    Data_UnitModelFire dataUnitModelFire = new Data_UnitModelFire();
                    dataUnitModelFire.UnitId = dataItem.DataObjectId;
                    dataUnitModelFire.UnitModelIndex = int.Parse(dataItem.Parameter);
                    // Only the model's next fire time is sent; the receiver also raises
                    // ArtilleryMultiplayerTrigger on that model.
                    dataUnitModelFire.NextFireTime = unitModel.NextFireTime;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataUnitModelFire));
                }
            }
            
            else if (dataItem.TypeOfData == NetworkMessageType.Data_ScenarioDataFrequent)
            {
                // This snapshot reads global values, not one object, so DataObjectId is not used.
                // The game clock travels as whole seconds through DateTimeToSeconds.
                Data_ScenarioDataFrequent dataScenarioDataFrequent = new Data_ScenarioDataFrequent();
                dataScenarioDataFrequent.GameTimeElapsed = GameGlobal.GameTimeElapsed;
                dataScenarioDataFrequent.GameTime_Seconds = NetworkData.DateTimeToSeconds(ScenarioData.GameTime);
                dataScenarioDataFrequent.AxisFuel = ScenarioData.AxisFuel;
                dataScenarioDataFrequent.ScoreAX = ScenarioData.ScoreAX;
                dataScenarioDataFrequent.ScoreAL = ScenarioData.ScoreAL;
                dataScenarioDataFrequent.StrengthLossGer_Infantry = ScenarioData.StrengthLossGer_Infantry;
                dataScenarioDataFrequent.StrengthLossGer_Tank = ScenarioData.StrengthLossGer_Tank;
                dataScenarioDataFrequent.StrengthLossGer_AntiTank = ScenarioData.StrengthLossGer_AntiTank;
                dataScenarioDataFrequent.StrengthLossGer_Artillery = ScenarioData.StrengthLossGer_Artillery;
                dataScenarioDataFrequent.StrengthLossIta_Infantry = ScenarioData.StrengthLossIta_Infantry;
                dataScenarioDataFrequent.StrengthLossIta_Tank = ScenarioData.StrengthLossIta_Tank;
                dataScenarioDataFrequent.StrengthLossIta_AntiTank = ScenarioData.StrengthLossIta_AntiTank;
                dataScenarioDataFrequent.StrengthLossIta_Artillery = ScenarioData.StrengthLossIta_Artillery;
                dataScenarioDataFrequent.StrengthLossBrit_Infantry = ScenarioData.StrengthLossBrit_Infantry;
                dataScenarioDataFrequent.StrengthLossBrit_Tank = ScenarioData.StrengthLossBrit_Tank;
                dataScenarioDataFrequent.StrengthLossBrit_AntiTank = ScenarioData.StrengthLossBrit_AntiTank;
                dataScenarioDataFrequent.StrengthLossBrit_Artillery = ScenarioData.StrengthLossBrit_Artillery;
                data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataScenarioDataFrequent));
            }
            
            else if (dataItem.TypeOfData == NetworkMessageType.Data_ScenarioDataOccasional)
            {
                // Besides time mode, speed and per-side counters, this snapshot carries every
                // Next*Id counter. The receiver overwrites its own counters with the sender's
                // values.
                Data_ScenarioDataOccasional dataScenarioDataOccasional = new Data_ScenarioDataOccasional();
                dataScenarioDataOccasional.TimeMode = GameGlobal.TimeMode;
                dataScenarioDataOccasional.GameSpeed = ScenarioData.GameSpeed;
                dataScenarioDataOccasional.WeGoDuration = ScenarioData.WeGoDuration;
                dataScenarioDataOccasional.WeGoTurnActive = ScenarioData.WeGoTurnActive;
                // DateTimes in these records always go through DateTimeToSeconds; the receiver
                // rebuilds them with SecondsToDateTime and loses any fraction of a second.
                dataScenarioDataOccasional.WeGoStartTime_Seconds = NetworkData.DateTimeToSeconds(ScenarioData.WeGoStartTime);
                dataScenarioDataOccasional.NextAirMissionId = ScenarioData.NextAirMissionId;
                dataScenarioDataOccasional.NextAirUnitId = ScenarioData.NextAirUnitId;
                dataScenarioDataOccasional.NextBoxId = ScenarioData.NextBoxId;
                dataScenarioDataOccasional.NextBridgeId = ScenarioData.NextBridgeId;
                dataScenarioDataOccasional.NextFormationId = ScenarioData.NextFormationId;
                dataScenarioDataOccasional.NextExplosionId = ScenarioData.NextExplosionId;
                dataScenarioDataOccasional.NextExplosionFlakId = ScenarioData.NextExplosionFlakId;
                dataScenarioDataOccasional.NextExplosionAirplaneId = ScenarioData.NextExplosionAirplaneId;
                dataScenarioDataOccasional.NextGroupId = ScenarioData.NextGroupId;
                dataScenarioDataOccasional.NextMinefieldId = ScenarioData.NextMinefieldId;
                dataScenarioDataOccasional.NextObjectiveId = ScenarioData.NextObjectiveId;
                dataScenarioDataOccasional.NextStackId = ScenarioData.NextStackId;
                dataScenarioDataOccasional.NextSupplySourceId = ScenarioData.NextSupplySourceId;
                dataScenarioDataOccasional.NextAirfieldId = ScenarioData.NextAirfieldId;
                dataScenarioDataOccasional.NextUnitId = ScenarioData.NextUnitId;
                dataScenarioDataOccasional.DefaultFireModeAX = ScenarioData.DefaultFireModeAX;
                dataScenarioDataOccasional.DefaultFireModeAL = ScenarioData.DefaultFireModeAL;
                dataScenarioDataOccasional.ScenarioWeatherToday = ScenarioData.ScenarioWeatherToday;
                dataScenarioDataOccasional.ScenarioWeatherYesterday = ScenarioData.ScenarioWeatherYesterday;
                dataScenarioDataOccasional.ScenarioWeatherTwoDaysAgo = ScenarioData.ScenarioWeatherTwoDaysAgo;
                dataScenarioDataOccasional.AvailableMinefieldAX = ScenarioData.AvailableMinefieldAX;
                dataScenarioDataOccasional.AvailableMinefieldAL = ScenarioData.AvailableMinefieldAL;
                dataScenarioDataOccasional.InitialMinefieldRemovalsAX = ScenarioData.InitialMinefieldRemovalsAX;
                dataScenarioDataOccasional.InitialMinefieldRemovalsAL = ScenarioData.InitialMinefieldRemovalsAL;
                dataScenarioDataOccasional.AvailableBridgeAX = ScenarioData.AvailableBridgeAX;
                dataScenarioDataOccasional.AvailableBridgeAL = ScenarioData.AvailableBridgeAL;
                dataScenarioDataOccasional.AvailableBoxAX = ScenarioData.AvailableBoxAX;
                dataScenarioDataOccasional.AvailableBoxAL = ScenarioData.AvailableBoxAL;
                dataScenarioDataOccasional.AvailableSupplyDumpAX = ScenarioData.AvailableSupplyDumpAX;
                dataScenarioDataOccasional.AvailableSupplyDumpAL = ScenarioData.AvailableSupplyDumpAL;
                dataScenarioDataOccasional.CurrentSupplyBoostAX = ScenarioData.CurrentSupplyBoostAX;
                dataScenarioDataOccasional.CurrentSupplyBoostAL = ScenarioData.CurrentSupplyBoostAL;
                dataScenarioDataOccasional.CurrentMineRemovalsAX = ScenarioData.CurrentMineRemovalsAX;
                dataScenarioDataOccasional.CurrentMineRemovalsAL = ScenarioData.CurrentMineRemovalsAL;
                dataScenarioDataOccasional.CurrentBridgeActionsAX = ScenarioData.CurrentBridgeActionsAX;
                dataScenarioDataOccasional.CurrentBridgeActionsAL = ScenarioData.CurrentBridgeActionsAL;
                dataScenarioDataOccasional.AxisFuelNextResupply_Seconds = NetworkData.DateTimeToSeconds(ScenarioData.AxisFuelNextResupply);
                data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataScenarioDataOccasional));
            }
            
            else if (dataItem.TypeOfData == NetworkMessageType.Data_StackFrequent)
            {
                // Stacks are resolved through the ToStack extension on the id in all stack
                // branches, on both sides.
                Stack stack = dataItem.DataObjectId.ToStack();
                if (stack != null)
                {
                    // Movement, path, targeting and combat values change often and are grouped
                    // here. The static identity values of a stack go in Data_StackOccasional.
                    Data_StackFrequent dataStackFrequent = new Data_StackFrequent();
                    dataStackFrequent.StackId = stack.StackId;
                    dataStackFrequent.CounterDelta = stack.CounterDelta;
                    dataStackFrequent.ModelDelta = stack.ModelDelta;
                    dataStackFrequent.MovementFactorCurrent = stack.MovementFactorCurrent;
                    // Group and target references become ids, with -1 when unset. On the receiver
                    // these are assigned even when the lookup fails.
                    dataStackFrequent.GroupId = stack.Grp != null ? stack.Grp.GroupId : -1;
                    dataStackFrequent.MovePath = stack.MovePath;
                    dataStackFrequent.MovePathHex = stack.MovePathHex;
                    dataStackFrequent.PlannedPath = stack.PlannedPath;
                    dataStackFrequent.PlannedPathHex = stack.PlannedPathHex;
                    dataStackFrequent.MoveProgress = stack.MoveProgress;
                    dataStackFrequent.TargetId = stack.Target != null ? stack.Target.StackId : -1;
                    dataStackFrequent.DesignatedTargetId = stack.DesignatedTarget != null ? stack.DesignatedTarget.StackId : -1;
                    // TargetLosses is converted with Data_CombatData.ListToData, and the receiver
                    // rebuilds the list with DataToList.
                    dataStackFrequent.TargetLosses = Data_CombatData.ListToData(stack.TargetLosses);
                    dataStackFrequent.InCombat = stack.InCombat;
                    dataStackFrequent.VisibleToEnemy = stack.VisibleToEnemy;
                    dataStackFrequent.IsNearHQ = stack.IsNearHQ;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataStackFrequent));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_StackOccasional)
            {
                Stack stack = dataItem.DataObjectId.ToStack();
                if (stack != null)
                {
                    // Carries the stack's identity and display values plus its hex. The receiver
                    // sets HexCoord directly, without the movement step used for position updates.
                    Data_StackOccasional dataStackOccasional = new Data_StackOccasional();
                    dataStackOccasional.StackId = stack.StackId;
                    dataStackOccasional.IsAxis = stack.IsAxis;
                    dataStackOccasional.Country = stack.Country;
                    dataStackOccasional.MovementFactor = stack.MovementFactor;
                    dataStackOccasional.Symbol = stack.Symbol;
                    dataStackOccasional.UnitName = stack.UnitName;
                    dataStackOccasional.IsDetached = stack.IsDetached;
                    dataStackOccasional.FireMode = stack.FireMode;
                    dataStackOccasional.HexCoord = stack.HexCoord;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataStackOccasional));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_StackMoveUpdatePosition)
            {
                Stack stack = dataItem.DataObjectId.ToStack();
                if (stack != null)
                {
                    Data_StackMoveUpdatePosition dataStackMoveUpdatePosition = new Data_StackMoveUpdatePosition();
                    dataStackMoveUpdatePosition.StackId = stack.StackId;
                    dataStackMoveUpdatePosition.NewHex = stack.HexCoord;
                    // Sends the stack's current hex and world position. The receiver passes both
                    // to MoveStep_UpdatePosition rather than assigning them.
                    dataStackMoveUpdatePosition.NewPosition = stack.transform.position;
                    data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataStackMoveUpdatePosition));
                }
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_StackTranslatePosition)
            {
                // Pass-through like flak explosions: Parameter must already hold
                // Message_TranslateStackPosition JSON, which the receiver decodes.
                data = System.Text.Encoding.UTF8.GetBytes(dataItem.Parameter);
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_StackUnitsAdd)
            {
                // In this record Id is the stack and OtherId is the unit. Parameter is sent as
                // well but is not read by the receiving branch.
                Data_IdParameterOther dataStackUnitsAdd = new Data_IdParameterOther();
                dataStackUnitsAdd.Id = dataItem.DataObjectId;
                dataStackUnitsAdd.Parameter = dataItem.Parameter;
                dataStackUnitsAdd.OtherId = dataItem.OtherObjectId;
                data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataStackUnitsAdd));
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_StackUnitsRemove)
            {
                // Same shape as add. On the receiver, the unit is removed without first checking
                // that the stack holds it.
                Data_IdParameterOther dataStackUnitsRemove = new Data_IdParameterOther();
                dataStackUnitsRemove.Id = dataItem.DataObjectId;
                dataStackUnitsRemove.Parameter = dataItem.Parameter;
                dataStackUnitsRemove.OtherId = dataItem.OtherObjectId;
                data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataStackUnitsRemove));
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_StackDelete)
            {
                // Parameter is the name of a UnitState value, or empty for none. The receiver runs
                // it through Enum.Parse, so it must match an enum name exactly.
                Data_IdParameter dataStackDelete = new Data_IdParameter();
                dataStackDelete.Id = dataItem.DataObjectId;
                dataStackDelete.Parameter = dataItem.Parameter;
                data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataStackDelete));
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_StackSplit)
            {
                // Id is the stack being split and OtherId a unit. Parameter must be integer text,
                // because the receiver passes int.Parse of it to SplitStack_Detail.
                Data_IdParameterOther dataStackSplit = new Data_IdParameterOther();
                dataStackSplit.Id = dataItem.DataObjectId;
                dataStackSplit.Parameter = dataItem.Parameter;
                dataStackSplit.OtherId = dataItem.OtherObjectId;
                data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataStackSplit));
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_StackJoin)
            {
                // For a join, OtherId is the second stack's id, not a unit id.
                Data_IdParameterOther dataStackJoin = new Data_IdParameterOther();
                dataStackJoin.Id = dataItem.DataObjectId;
                dataStackJoin.Parameter = dataItem.Parameter;
                dataStackJoin.OtherId = dataItem.OtherObjectId;
                data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(dataStackJoin));
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_EndBattle)
            {
                // Parameter must hold Data_EndBattle JSON, which the receiver decodes and passes
                // to GameManager.EndBattle.
                data = System.Text.Encoding.UTF8.GetBytes(dataItem.Parameter);
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_EndDay)
            {
                // EndDay has no payload, but a zero-length payload is never written. A single zero
                // byte lets the record pass the length check below, and the receiver ignores its
                // content.
                data = new byte[1];
            }

            else if (dataItem.TypeOfData == NetworkMessageType.Data_AddNotification)
            {
                // Parameter must hold Data_AddNotification JSON; the receiver decodes it and
                // raises the notification locally.
                data = System.Text.Encoding.UTF8.GetBytes(dataItem.Parameter);
            }

            // Only non-empty payloads become records, so null data from a missing object and empty
            // pass-through strings are both dropped here.
            if (data != null && data.Length > 0)
            {
                binWriter.Write((byte)dataItem.TypeOfData);
                // BinaryWriter.Write(int) writes the length as four little-endian bytes, which
                // GetMessageLength reads back. Example: a 57-byte JSON payload is written as the
                // type byte, then 39 00 00 00, then the 57 bytes.
                binWriter.Write(data.Length);
                binWriter.Write(data);
            }
        }

        // Cleared after the loop, so every item queued before this call is consumed whether or not
        // it produced a record.
        GameGlobal.MultiplayerDataList.Clear();

        byte[] messageData = memStream.ToArray();

        // A length of 1 means only the header byte was written, so there is nothing to send.
        // Otherwise the message goes to GameGlobal.Multiplayer_OpponentID only.
        if (messageData.Length > 1) {
            NetworkMessage.SendBytes(GameGlobal.Multiplayer_OpponentID, messageData);
        }
    }

    /// <summary>
    /// Applies every record in a LongDataStream message to the local game, starting at index, which
    /// should point just past the message-type byte. Each record is one type byte, a 4-byte length
    /// and that many bytes of UTF-8 JSON, the same layout SendDataCycle writes. A record of a type
    /// with no branch below is still skipped by its length, so the records after it are still read.
    /// </summary>
    public static void ReadDataCycle(int index, byte[] message)
    {
        // Each pass consumes one record. The loop ends when index reaches the end, or earlier when
        // a length prefix or payload doesn't fit.
        while (index < message.Length)
        {
            // The type byte is cast straight to the enum. A value with no branch below still has
            // its length read and its payload skipped.
            NetworkMessageType type = (NetworkMessageType)message[index];
            index++;

            // Stops when fewer than 4 bytes remain for the length prefix. Example: in a 10-byte
            // message, index 7 after the type byte leaves 3 bytes, and 7 > 6, so reading ends.
            if (index > message.Length - 4)
            {
                break;
            }
            // GetMessageLength moves index past the 4-byte prefix through its ref parameter, so
            // index now points at the payload.
            int dataLength = NetworkData.GetMessageLength(ref index, message);
            // Rejects a negative length or one that runs past the end, either of which would make
            // GetString throw. Example: with message length 50 and index 20, a length of 40
            // exceeds the 30 bytes left, so reading ends and any later records are lost.
            if (dataLength < 0 || dataLength > message.Length - index)
            {
                break;
            }
            string dataJson = System.Text.Encoding.UTF8.GetString(message, index, dataLength);
            // index moves past the payload before any branch runs, so the next record's offset
            // doesn't depend on the branch. An exception in a branch still ends the whole loop.
            index = index + dataLength;
            
            if (type == NetworkMessageType.Data_Objective)
            {
                // Each branch decodes into the same type the sender used for this message type.
                // Update branches change local state only when the id resolves to an object.
                Data_Objective dataObjective = JsonUtility.FromJson<Data_Objective>(dataJson);
                Objective objective = ScenarioData.Objectives.FindById(dataObjective.ObjectiveId);
                if (objective != null)
                {
                    objective.IsAxis = dataObjective.IsAxis;
                }
            }

            else if (type == NetworkMessageType.Data_SupplySource)
            {
                Data_SupplySource dataSupplySource = JsonUtility.FromJson<Data_SupplySource>(dataJson);
                SupplySource supplySource = ScenarioData.SupplySources.FindById(dataSupplySource.SupplySourceId);
                if (supplySource != null)
                {
                    supplySource.IsAxis = dataSupplySource.IsAxis;
                    supplySource.VisibleToEnemy = dataSupplySource.VisibleToEnemy;
                }
            }
            
            else if (type == NetworkMessageType.Data_Airfield)
            {
                Data_Airfield dataAirfield = JsonUtility.FromJson<Data_Airfield>(dataJson);
                Airfield airfield = ScenarioData.Airfields.FindById(dataAirfield.AirfieldId);
                if (airfield != null)
                {
                    airfield.IsAxis = dataAirfield.IsAxis;
                }
            }

            else if (type == NetworkMessageType.Data_Box)
            {
                Data_Box dataBox = JsonUtility.FromJson<Data_Box>(dataJson);
                Box box = ScenarioData.Boxes.FindById(dataBox.BoxId);
                if (box != null)
                {
                    box.VisibleToEnemy = dataBox.VisibleToEnemy;
                }
            }

            else if (type == NetworkMessageType.Data_BoxCreate)
            {
                Data_BoxCreate dataBoxCreate = JsonUtility.FromJson<Data_BoxCreate>(dataJson);
                // Box.Create is given the sender's BoxId, so the new box has the same id on both
                // sides and later Box and BoxDelete records find it.
                Box.Create(dataBoxCreate.BoxId, dataBoxCreate.Map, dataBoxCreate.Col, dataBoxCreate.Row, dataBoxCreate.CreatedByAxis, dataBoxCreate.VisibleToEnemy, true);
            }

            else if (type == NetworkMessageType.Data_BoxDelete)
            {
                Data_Id dataId = JsonUtility.FromJson<Data_Id>(dataJson);
                Box box = ScenarioData.Boxes.FindById(dataId.Id);
                if (box != null)
                {
                    // Removal goes through Box.DestroyBox, not a direct list change.
                    Box.DestroyBox(box);
                }
            }

            else if (type == NetworkMessageType.Data_Bridge)
            {
                Data_Bridge dataBridge = JsonUtility.FromJson<Data_Bridge>(dataJson);
                Bridge bridge = ScenarioData.Bridges.FindById(dataBridge.BridgeId);
                if (bridge != null)
                {
                    bridge.StatePercent = dataBridge.StatePercent;
                    bridge.IsBuilding = dataBridge.IsBuilding;
                    bridge.IsRemoving = dataBridge.IsRemoving;
                }
            }

            else if (type == NetworkMessageType.Data_BridgeCreate)
            {
                Data_BridgeCreate dataBridgeCreate = JsonUtility.FromJson<Data_BridgeCreate>(dataJson);
                // Create is given every field the sender wrote, so the bridge starts at the
                // sender's progress and flags.
                Bridge.Create(dataBridgeCreate.BridgeId, dataBridgeCreate.Map, dataBridgeCreate.Col, dataBridgeCreate.Row, dataBridgeCreate.IsAxis, 
                                dataBridgeCreate.StatePercent, dataBridgeCreate.IsBuilding, dataBridgeCreate.IsRemoving, true);
            }

            else if (type == NetworkMessageType.Data_BridgeDelete)
            {
                Data_Id dataId = JsonUtility.FromJson<Data_Id>(dataJson);
                Bridge bridge = ScenarioData.Bridges.FindById(dataId.Id);
                if (bridge != null)
                {
                    // As with boxes, removal goes through the type's own destroy routine.
                    Bridge.DestroyBridge(bridge);
                }
            }

            else if (type == NetworkMessageType.Data_FormationCreateUpdate)
            {
                Data_FormationCreate dataFormationCreate = JsonUtility.FromJson<Data_FormationCreate>(dataJson);
                AIFormation aiFormation = ScenarioData.Formations.FindById(dataFormationCreate.FormationId);
                // An unknown id means the formation is new. A known id means an update, which
                // changes only its positions.
                if (aiFormation == null)
                {
                    // The new formation is not stored in a variable here; it is built from all
                    // sent fields, with positions rebuilt by DataToList.
                    new AIFormation(dataFormationCreate.FormationId, dataFormationCreate.IsAxis, dataFormationCreate.TypeOfFormation, 
                                    Data_FormationPosition.DataToList(dataFormationCreate.FormationPositions), dataFormationCreate.FormationHexDistance, 
                                    dataFormationCreate.OriginalDestinationHex);
                }
                else
                {
                    aiFormation.FormationPositions = Data_FormationPosition.DataToList(dataFormationCreate.FormationPositions);
                }
            }

            else if (type == NetworkMessageType.Data_FormationDelete)
            {
                Data_Id dataId = JsonUtility.FromJson<Data_Id>(dataJson);
                AIFormation aiFormation = ScenarioData.Formations.FindById(dataId.Id);
                if (aiFormation != null)
                {
                    // Removal only takes the formation out of ScenarioData.Formations; no other
                    // routine is called.
                    ScenarioData.Formations.Remove(aiFormation);
                }
            }

            else if (type == NetworkMessageType.Data_Minefield)
            {
                Data_Minefield dataMinefield = JsonUtility.FromJson<Data_Minefield>(dataJson);
                Minefield minefield = ScenarioData.Minefields.FindById(dataMinefield.MinefieldId);
                if (minefield != null)
                {
                    minefield.StatePercent = dataMinefield.StatePercent;
                    minefield.IsRemoving = dataMinefield.IsRemoving;
                }
            }

            else if (type == NetworkMessageType.Data_MinefieldCreate)
            {
                Data_MinefieldCreate dataMinefieldCreate = JsonUtility.FromJson<Data_MinefieldCreate>(dataJson);
                // Minefields are created with the sender's id, owner, progress and removing flag.
                Minefield.Create(dataMinefieldCreate.MinefieldId, dataMinefieldCreate.Map, dataMinefieldCreate.Col, dataMinefieldCreate.Row, dataMinefieldCreate.IsAxis,
                                    dataMinefieldCreate.StatePercent, dataMinefieldCreate.IsRemoving, true);
            }

            else if (type == NetworkMessageType.Data_MinefieldDelete)
            {
                Data_IdParameter dataMinefieldDelete = JsonUtility.FromJson<Data_IdParameter>(dataJson);
                Minefield minefield = ScenarioData.Minefields.FindById(dataMinefieldDelete.Id);
                if (minefield != null)
                {
                    // bool.Parse accepts "True" or "False" in any letter case; any other Parameter
                    // throws FormatException.
                    Minefield.DestroyMinefield(minefield, bool.Parse(dataMinefieldDelete.Parameter));
                }
            }

            else if (type == NetworkMessageType.Data_Group)
            {
                Data_Group dataGroup = JsonUtility.FromJson<Data_Group>(dataJson);                
                Group group = ScenarioData.Groups.FindById(dataGroup.GroupId);
                // The HQ lookup runs before the group check, and its result is assigned even when
                // it is null. An id that matches no unit therefore clears the group's HQ.
                Unit hqUnit = ScenarioData.Units.FindById(dataGroup.HQUnitId);
                if (group != null)
                {
                    group.HQUnit = hqUnit;
                    group.Locked = dataGroup.Locked;
                }
            }

            else if (type == NetworkMessageType.Data_GroupListMove)
            {
                Data_IdParameter dataGroupListMove = JsonUtility.FromJson<Data_IdParameter>(dataJson);
                Group group = dataGroupListMove.Id.ToGroup();
                if (group != null && dataGroupListMove.Parameter == "Groups")
                {
                    // Adding if missing and then removing from the other list leaves the group in
                    // exactly one of the two lists, and a repeated record changes nothing.
                    if (!ScenarioData.Groups.Contains(group)) { ScenarioData.Groups.Add(group); }
                    ScenarioData.GroupsInactive.Remove(group);
                }
                else if (group != null && dataGroupListMove.Parameter == "GroupsInactive")
                {
                    if (!ScenarioData.GroupsInactive.Contains(group)) { ScenarioData.GroupsInactive.Add(group); }
                    ScenarioData.Groups.Remove(group);
                }
            }

            else if (type == NetworkMessageType.Data_ExplosionCreate)
            {
                Data_ExplosionCreate dataExplosionCreate = JsonUtility.FromJson<Data_ExplosionCreate>(dataJson);                
                // Only id, hex, delay and type come from the sender; the ExplosionData list always
                // starts empty here.
                Explosion.CreateExplosion(dataExplosionCreate.ExplosionId, new List<ExplosionData>(), dataExplosionCreate.Hex, dataExplosionCreate.Delay, dataExplosionCreate.TypeOfExplosion);
            }

            else if (type == NetworkMessageType.Data_ExplosionFlakCreate)
            {
                Data_ExplosionFlak dataExplosionFlakCreate = JsonUtility.FromJson<Data_ExplosionFlak>(dataJson);
                // The decoded Data_ExplosionFlak builds the flak explosion through its own Create
                // method, so no lookup happens here.
                dataExplosionFlakCreate.Create();                
            }

            else if (type == NetworkMessageType.Data_ExplosionAirplaneCreate)
            {
                Data_ExplosionAirplane dataExplosionAirplaneCreate = JsonUtility.FromJson<Data_ExplosionAirplane>(dataJson);
                dataExplosionAirplaneCreate.Create();
            }

            else if (type == NetworkMessageType.Data_AirUnit)
            {
                Data_AirUnit dataAirUnit = JsonUtility.FromJson<Data_AirUnit>(dataJson);
                AirUnit airUnit = ScenarioData.AirUnits.FindById(dataAirUnit.AirUnitId);
                if (airUnit != null)
                {
                    // The air unit's fields are overwritten one by one with the sender's values;
                    // AirUnitId is used only for the lookup.
                    airUnit.AirfieldId = dataAirUnit.AirfieldId;
                    airUnit.State = dataAirUnit.State;
                    airUnit.AirMissionId = dataAirUnit.AirMissionId;
                    airUnit.AvailableMissions = dataAirUnit.AvailableMissions;
                    airUnit.ReadyInSeconds = dataAirUnit.ReadyInSeconds;
                }
            }

            else if (type == NetworkMessageType.Data_AirMission)
            {
                Data_AirMission dataAirMission = JsonUtility.FromJson<Data_AirMission>(dataJson);
                AirMission airMission = ScenarioData.AirMissions.FindById(dataAirMission.AirMissionId);
                if (airMission != null)
                {
                    // All five mission fields are copied, so the receiver's values for these
                    // always match the sender's last update.
                    airMission.MissionDirection = dataAirMission.MissionDirection;
                    airMission.State = dataAirMission.State;
                    airMission.VisibleToEnemy = dataAirMission.VisibleToEnemy;
                    airMission.UnderAAFire = dataAirMission.UnderAAFire;
                    airMission.PositionTarget = dataAirMission.PositionTarget;
                }
            }

            else if (type == NetworkMessageType.Data_AirMissionCreate)
            {
                Data_AirMissionCreate dataAirMissionCreate = JsonUtility.FromJson<Data_AirMissionCreate>(dataJson);
                // The strike unit id is turned back into a unit so that its name can be passed. An
                // unknown id gives a null name.
                Unit strikeUnit = ScenarioData.Units.FindById(dataAirMissionCreate.StrikeUnitId);
                // The sender's empty LaunchTime string is passed as null, restoring the null it
                // had before serialization.
                AirMission.CreateAirMission(dataAirMissionCreate.AirMissionId, dataAirMissionCreate.IsAxis, dataAirMissionCreate.AirUnitCount, dataAirMissionCreate.AirfieldId, 
                                                dataAirMissionCreate.TypeOfMission, strikeUnit != null ? strikeUnit.UnitName : null, dataAirMissionCreate.ReconHex, 
                                                dataAirMissionCreate.FerryAirfieldId, dataAirMissionCreate.LaunchTime != "" ? dataAirMissionCreate.LaunchTime : null, 
                                                dataAirMissionCreate.X, dataAirMissionCreate.Y);
            }

            else if (type == NetworkMessageType.Data_AirMissionDelete)
            {
                Data_Id dataId = JsonUtility.FromJson<Data_Id>(dataJson);
                AirMission airMission = ScenarioData.AirMissions.FindById(dataId.Id);
                if (airMission != null)
                {
                    // Missions are removed through AirMission.DeleteAirMission, not by editing the
                    // list directly.
                    AirMission.DeleteAirMission(airMission);
                }
            }

            else if (type == NetworkMessageType.Data_AirMissionRemoveFirstWaypoint)
            {
                Data_Id dataId = JsonUtility.FromJson<Data_Id>(dataJson);
                AirMission airMission = ScenarioData.AirMissions.FindById(dataId.Id);
                if (airMission != null)
                {
                    airMission.RemoveFirstWaypoint();
                }
            }

            else if (type == NetworkMessageType.Data_Unit)
            {
                Data_Unit dataUnit = JsonUtility.FromJson<Data_Unit>(dataJson);
                Unit unit = ScenarioData.Units.FindById(dataUnit.UnitId);
                if (unit != null)
                {
                    // Unit fields are copied in the same order they were written. Keep this branch
                    // and the Data_Unit branch of SendDataCycle in step.
                    unit.StrengthFloat = dataUnit.StrengthFloat;
                    unit.ArtilleryStrikeAvailable = dataUnit.ArtilleryStrikeAvailable;
                    unit.ArtilleryStrikeAvailableInSeconds = dataUnit.ArtilleryStrikeAvailableInSeconds;
                    unit.ArtilleryFireRemaining = dataUnit.ArtilleryFireRemaining;
                    unit.ArtilleryFireInSeconds = dataUnit.ArtilleryFireInSeconds;
                    // An empty name is turned back into null, reversing JsonUtility's handling of
                    // null strings.
                    unit.ArtilleryTargetName = dataUnit.ArtilleryTargetName != "" ? dataUnit.ArtilleryTargetName : null;
                    unit.Morale = dataUnit.Morale;
                    unit.SupplyFuel = dataUnit.SupplyFuel;
                    unit.SupplyAmmo = dataUnit.SupplyAmmo;
                    unit.State = dataUnit.State;
                    unit.InRout = dataUnit.InRout;
                    unit.IsDetached = dataUnit.IsDetached;
                    unit.Disorganized = dataUnit.Disorganized;
                    unit.EnemiesKilled = dataUnit.EnemiesKilled;
                    unit.SupplyBoost = dataUnit.SupplyBoost;
                    unit.SupplyRTT = dataUnit.SupplyRTT;
                    unit.ResupplyETA = dataUnit.ResupplyETA;
                    unit.SupplyPath = dataUnit.SupplyPath;
                    // Only a resolved source replaces SupplySourceLast; an unknown id or -1 leaves
                    // the previous source in place.
                    SupplySource supplySourceLast = ScenarioData.SupplySources.FindById(dataUnit.SupplySourceLastId);
                    if (supplySourceLast != null)
                    {
                        unit.SupplySourceLast = supplySourceLast;
                    }
                    unit.RemovingMinefield = dataUnit.RemovingMinefield;
                    unit.RemovingBridge = dataUnit.RemovingBridge;
                    unit.BuildingBridge = dataUnit.BuildingBridge;
                    unit.FireMode = dataUnit.FireMode;
                    // Same rule for the parent stack: a failed lookup keeps the old ParentStack.
                    Stack stack = dataUnit.ParentStackId.ToStack();
                    if (stack != null)
                    {
                        unit.ParentStack = stack;
                    }
                }
            }

            else if (type == NetworkMessageType.Data_UnitListMove)
            {
                Data_IdParameter dataUnitListMove = JsonUtility.FromJson<Data_IdParameter>(dataJson);
                Unit unit = ScenarioData.Units.FindById(dataUnitListMove.Id);
                // Each branch adds the unit to the named list if missing and removes it from the
                // other three, so the unit ends up in exactly one of the four. A repeated record
                // changes nothing, and an unknown Parameter is ignored.
                if (unit != null && dataUnitListMove.Parameter == "UnitsActive")
                {
                    if (!ScenarioData.UnitsActive.Contains(unit)) { ScenarioData.UnitsActive.Add(unit); }
                    ScenarioData.UnitsInactive.Remove(unit);
                    ScenarioData.UnitsDestroyed.Remove(unit);
                    ScenarioData.UnitsSurrendered.Remove(unit);
                }
                else if (unit != null && dataUnitListMove.Parameter == "UnitsInactive")
                {
                    if (!ScenarioData.UnitsInactive.Contains(unit)) { ScenarioData.UnitsInactive.Add(unit); }
                    ScenarioData.UnitsActive.Remove(unit);
                    ScenarioData.UnitsDestroyed.Remove(unit);
                    ScenarioData.UnitsSurrendered.Remove(unit);
                }
                else if (unit != null && dataUnitListMove.Parameter == "UnitsDestroyed")
                {
                    if (!ScenarioData.UnitsDestroyed.Contains(unit)) { ScenarioData.UnitsDestroyed.Add(unit); }
                    ScenarioData.UnitsActive.Remove(unit);
                    ScenarioData.UnitsInactive.Remove(unit);
                    ScenarioData.UnitsSurrendered.Remove(unit);
                }
                else if (unit != null && dataUnitListMove.Parameter == "UnitsSurrendered")
                {
                    if (!ScenarioData.UnitsSurrendered.Contains(unit)) { ScenarioData.UnitsSurrendered.Add(unit); }
                    ScenarioData.UnitsActive.Remove(unit);
                    ScenarioData.UnitsInactive.Remove(unit);
                    ScenarioData.UnitsDestroyed.Remove(unit);
                }
            }

            else if (type == NetworkMessageType.Data_UnitActivate)
            {
                Data_Id dataId = JsonUtility.FromJson<Data_Id>(dataJson);
                Unit unit = ScenarioData.Units.FindById(dataId.Id);
                if (unit != null)
                {
                    // Activation runs the local GameManager routine instead of copying its
                    // effects, so the receiver performs the same steps itself.
                    GameManager.ActivateUnit(unit);
                }
            }

            else if (type == NetworkMessageType.Data_UnitDeactivate)
            {
                Data_Id dataId = JsonUtility.FromJson<Data_Id>(dataJson);
                Unit unit = ScenarioData.Units.FindById(dataId.Id);
                if (unit != null)
                {
                    GameManager.DeactivateUnit(unit);
                }
            }

            else if (type == NetworkMessageType.Data_UnitModelFire)
            {
                Data_UnitModelFire dataUnitModelFire = JsonUtility.FromJson<Data_UnitModelFire>(dataJson);
                Unit unit = ScenarioData.Units.FindById(dataUnitModelFire.UnitId);
                // The index is checked against ModelList before use, so an unknown unit or a bad
                // index leaves every model unchanged. Example: with three models, index 3 fails
                // the < Count test and the record is skipped.
                UnitModel unitModel = unit != null && dataUnitModelFire.UnitModelIndex >= 0 && dataUnitModelFire.UnitModelIndex < unit.ModelList.Count ? unit.ModelList[dataUnitModelFire.UnitModelIndex] : null;
                if (unitModel != null)
                {
                    unitModel.NextFireTime = dataUnitModelFire.NextFireTime;
                    // Besides the fire time, this flag is raised on the receiving side only.
                    unitModel.ArtilleryMultiplayerTrigger = true;
                }
            }

            else if (type == NetworkMessageType.Data_ScenarioDataFrequent)
            {
                Data_ScenarioDataFrequent dataScenarioDataFrequent = JsonUtility.FromJson<Data_ScenarioDataFrequent>(dataJson);
                // The frequent snapshot overwrites the clock, fuel, both scores and every
                // strength-loss counter unconditionally.
                GameGlobal.GameTimeElapsed = dataScenarioDataFrequent.GameTimeElapsed;
                // The clock is rebuilt from whole seconds. Example: a sender time 10.4 seconds
                // after the epoch arrives as 11, which becomes epoch plus 11 seconds.
                ScenarioData.GameTime = NetworkData.SecondsToDateTime(dataScenarioDataFrequent.GameTime_Seconds);
                ScenarioData.AxisFuel = dataScenarioDataFrequent.AxisFuel;
                ScenarioData.ScoreAX = dataScenarioDataFrequent.ScoreAX;
                ScenarioData.ScoreAL = dataScenarioDataFrequent.ScoreAL;
                ScenarioData.StrengthLossGer_Infantry = dataScenarioDataFrequent.StrengthLossGer_Infantry;
                ScenarioData.StrengthLossGer_Tank = dataScenarioDataFrequent.StrengthLossGer_Tank;
                ScenarioData.StrengthLossGer_AntiTank = dataScenarioDataFrequent.StrengthLossGer_AntiTank;
                ScenarioData.StrengthLossGer_Artillery = dataScenarioDataFrequent.StrengthLossGer_Artillery;
                ScenarioData.StrengthLossIta_Infantry = dataScenarioDataFrequent.StrengthLossIta_Infantry;
                ScenarioData.StrengthLossIta_Tank = dataScenarioDataFrequent.StrengthLossIta_Tank;
                ScenarioData.StrengthLossIta_AntiTank = dataScenarioDataFrequent.StrengthLossIta_AntiTank;
                ScenarioData.StrengthLossIta_Artillery = dataScenarioDataFrequent.StrengthLossIta_Artillery;
                ScenarioData.StrengthLossBrit_Infantry = dataScenarioDataFrequent.StrengthLossBrit_Infantry;
                ScenarioData.StrengthLossBrit_Tank = dataScenarioDataFrequent.StrengthLossBrit_Tank;
                ScenarioData.StrengthLossBrit_AntiTank = dataScenarioDataFrequent.StrengthLossBrit_AntiTank;
                ScenarioData.StrengthLossBrit_Artillery = dataScenarioDataFrequent.StrengthLossBrit_Artillery;
            }

            else if (type == NetworkMessageType.Data_ScenarioDataOccasional)
            {
                // Both values are saved before the overwrite below, because the final check needs
                // to compare old and new.
                int initialMinefieldRemovalsAX = ScenarioData.InitialMinefieldRemovalsAX;
                int initialMinefieldRemovalsAL = ScenarioData.InitialMinefieldRemovalsAL;
                Data_ScenarioDataOccasional dataScenarioDataOccasional = JsonUtility.FromJson<Data_ScenarioDataOccasional>(dataJson);
                TimeModeType timeModeOld = GameGlobal.TimeMode;
                GameGlobal.TimeMode = dataScenarioDataOccasional.TimeMode;
                // The tooltip and hotkey refresh runs only on an actual change of time mode, not
                // on every record.
                if (timeModeOld != GameGlobal.TimeMode) 
                {
                    GameGlobal.GameManager._panelView.UpdateTooltipsHotkeys();
                }
                int gameSpeed = ScenarioData.GameSpeed;
                ScenarioData.GameSpeed = dataScenarioDataOccasional.GameSpeed;
                // Keeps the speed from before a pause. Example: speed 3 changed to 0 stores 3 in
                // GameSpeedBeforePause, while a change from 0 to 2, or 3 received while already 3,
                // leaves it alone.
                if (gameSpeed != ScenarioData.GameSpeed && ScenarioData.GameSpeed == 0)
                {
                    GameGlobal.GameSpeedBeforePause = gameSpeed;
                }
                ScenarioData.WeGoDuration = dataScenarioDataOccasional.WeGoDuration;
                ScenarioData.WeGoTurnActive = dataScenarioDataOccasional.WeGoTurnActive;
                ScenarioData.WeGoStartTime = NetworkData.SecondsToDateTime(dataScenarioDataOccasional.WeGoStartTime_Seconds);
                ScenarioData.NextAirMissionId = dataScenarioDataOccasional.NextAirMissionId;
                ScenarioData.NextAirUnitId = dataScenarioDataOccasional.NextAirUnitId;
                ScenarioData.NextBoxId = dataScenarioDataOccasional.NextBoxId;
                ScenarioData.NextBridgeId = dataScenarioDataOccasional.NextBridgeId;
                ScenarioData.NextFormationId = dataScenarioDataOccasional.NextFormationId;
                ScenarioData.NextExplosionId = dataScenarioDataOccasional.NextExplosionId;
                ScenarioData.NextExplosionFlakId = dataScenarioDataOccasional.NextExplosionFlakId;
                ScenarioData.NextExplosionAirplaneId = dataScenarioDataOccasional.NextExplosionAirplaneId;
                ScenarioData.NextGroupId = dataScenarioDataOccasional.NextGroupId;
                ScenarioData.NextMinefieldId = dataScenarioDataOccasional.NextMinefieldId;
                ScenarioData.NextObjectiveId = dataScenarioDataOccasional.NextObjectiveId;
                ScenarioData.NextStackId = dataScenarioDataOccasional.NextStackId;
                ScenarioData.NextSupplySourceId = dataScenarioDataOccasional.NextSupplySourceId;
                ScenarioData.NextAirfieldId = dataScenarioDataOccasional.NextAirfieldId;
                ScenarioData.NextUnitId = dataScenarioDataOccasional.NextUnitId;
                // Old defaults are saved so the check below can see whether the sender changed
                // them.
                FireModeType defaultFireModeOldAX = ScenarioData.DefaultFireModeAX;
                FireModeType defaultFireModeOldAL = ScenarioData.DefaultFireModeAL;
                ScenarioData.DefaultFireModeAX = dataScenarioDataOccasional.DefaultFireModeAX;
                ScenarioData.DefaultFireModeAL = dataScenarioDataOccasional.DefaultFireModeAL;
                // Only the local player's own side counts. With IsPlayerAxis true, a change to
                // DefaultFireModeAL alone raises no notification and no tooltip refresh.
                if ((defaultFireModeOldAX != ScenarioData.DefaultFireModeAX && ScenarioData.IsPlayerAxis) || 
                    (defaultFireModeOldAL != ScenarioData.DefaultFireModeAL && !ScenarioData.IsPlayerAxis))
                {
                // The notification text comes from PanelMinimap.GetDefaultFireModeString for the
                // local side and carries GameGlobal.NullHex as its hex.
                PanelNotification.AddNotification(NotificationType.GameInfo, null, false, "Default Fire Mode: " 
                                        + PanelMinimap.GetDefaultFireModeString(ScenarioData.IsPlayerAxis), GameGlobal.NullHex);
                    GameGlobal.GameManager._panelMinimap.UpdateToggleTooltips();
                }
                ScenarioData.ScenarioWeatherToday = dataScenarioDataOccasional.ScenarioWeatherToday;
                ScenarioData.ScenarioWeatherYesterday = dataScenarioDataOccasional.ScenarioWeatherYesterday;
                ScenarioData.ScenarioWeatherTwoDaysAgo = dataScenarioDataOccasional.ScenarioWeatherTwoDaysAgo;
                ScenarioData.AvailableMinefieldAX = dataScenarioDataOccasional.AvailableMinefieldAX;
                ScenarioData.AvailableMinefieldAL = dataScenarioDataOccasional.AvailableMinefieldAL;
                ScenarioData.InitialMinefieldRemovalsAX = dataScenarioDataOccasional.InitialMinefieldRemovalsAX;
                ScenarioData.InitialMinefieldRemovalsAL = dataScenarioDataOccasional.InitialMinefieldRemovalsAL;
                ScenarioData.AvailableBridgeAX = dataScenarioDataOccasional.AvailableBridgeAX;
                ScenarioData.AvailableBridgeAL = dataScenarioDataOccasional.AvailableBridgeAL;
                ScenarioData.AvailableBoxAX = dataScenarioDataOccasional.AvailableBoxAX;
                ScenarioData.AvailableBoxAL = dataScenarioDataOccasional.AvailableBoxAL;
                ScenarioData.AvailableSupplyDumpAX = dataScenarioDataOccasional.AvailableSupplyDumpAX;
                ScenarioData.AvailableSupplyDumpAL = dataScenarioDataOccasional.AvailableSupplyDumpAL;
                ScenarioData.CurrentSupplyBoostAX = dataScenarioDataOccasional.CurrentSupplyBoostAX;
                ScenarioData.CurrentSupplyBoostAL = dataScenarioDataOccasional.CurrentSupplyBoostAL;
                ScenarioData.CurrentMineRemovalsAX = dataScenarioDataOccasional.CurrentMineRemovalsAX;
                ScenarioData.CurrentMineRemovalsAL = dataScenarioDataOccasional.CurrentMineRemovalsAL;
                ScenarioData.CurrentBridgeActionsAX = dataScenarioDataOccasional.CurrentBridgeActionsAX;
                ScenarioData.CurrentBridgeActionsAL = dataScenarioDataOccasional.CurrentBridgeActionsAL;
                ScenarioData.AxisFuelNextResupply = NetworkData.SecondsToDateTime(dataScenarioDataOccasional.AxisFuelNextResupply_Seconds);
                // Acts when either side's initial minefield removals drop from positive to zero.
                // Example: InitialMinefieldRemovalsAX going from 2 to 0 refreshes the start-day
                // button, while 0 to 0 or 2 to 1 does not.
                if ((initialMinefieldRemovalsAX > 0 && ScenarioData.InitialMinefieldRemovalsAX == 0) || (initialMinefieldRemovalsAL > 0 && ScenarioData.InitialMinefieldRemovalsAL == 0))
                {
                    GameGlobal.GameManager._panelStartDay.UpdateButtonStart();
                }
            }

            else if (type == NetworkMessageType.Data_StackFrequent)
            {
                Data_StackFrequent dataStackFrequent = JsonUtility.FromJson<Data_StackFrequent>(dataJson);
                // All four lookups run before the stack check. Group and targets are assigned even
                // when they resolve to nothing, so any unresolved id sets the field to null. This
                // differs from the Data_Unit branch, which keeps old references.
                Stack stack = dataStackFrequent.StackId.ToStack();
                Group group = dataStackFrequent.GroupId.ToGroup();
                Stack target = dataStackFrequent.TargetId.ToStack();
                Stack designatedTarget = dataStackFrequent.DesignatedTargetId.ToStack();
                if (stack != null)
                {
                    stack.CounterDelta = dataStackFrequent.CounterDelta;
                    stack.ModelDelta = dataStackFrequent.ModelDelta;
                    stack.MovementFactorCurrent = dataStackFrequent.MovementFactorCurrent;
                    stack.Grp = group;
                    stack.MovePath = dataStackFrequent.MovePath;
                    stack.MovePathHex = dataStackFrequent.MovePathHex;
                    stack.PlannedPath = dataStackFrequent.PlannedPath;
                    stack.PlannedPathHex = dataStackFrequent.PlannedPathHex;
                    stack.MoveProgress = dataStackFrequent.MoveProgress;
                    stack.Target = target;
                    stack.DesignatedTarget = designatedTarget;
                    // The losses list is rebuilt from the data form with
                    // Data_CombatData.DataToList, replacing the old list.
                    stack.TargetLosses = Data_CombatData.DataToList(dataStackFrequent.TargetLosses);
                    stack.InCombat = dataStackFrequent.InCombat;
                    stack.VisibleToEnemy = dataStackFrequent.VisibleToEnemy;
                    stack.IsNearHQ = dataStackFrequent.IsNearHQ;
                }
            }

            else if (type == NetworkMessageType.Data_StackOccasional)
            {
                Data_StackOccasional dataStackOccasional = JsonUtility.FromJson<Data_StackOccasional>(dataJson);                
                Stack stack = dataStackOccasional.StackId.ToStack();
                if (stack != null)
                {
                    // Identity and display values are copied, and HexCoord is set directly,
                    // without moving the stack.
                    stack.IsAxis = dataStackOccasional.IsAxis;
                    stack.Country = dataStackOccasional.Country;
                    stack.MovementFactor = dataStackOccasional.MovementFactor;
                    stack.Symbol = dataStackOccasional.Symbol;
                    stack.UnitName = dataStackOccasional.UnitName;
                    stack.IsDetached = dataStackOccasional.IsDetached;
                    stack.FireMode = dataStackOccasional.FireMode;
                    stack.HexCoord = dataStackOccasional.HexCoord;
                }
            }

            else if (type == NetworkMessageType.Data_StackMoveUpdatePosition)
            {
                Data_StackMoveUpdatePosition dataStackMoveUpdatePosition = JsonUtility.FromJson<Data_StackMoveUpdatePosition>(dataJson);
                Stack stack = dataStackMoveUpdatePosition.StackId.ToStack();
                if (stack != null)
                {
                    // The move step receives both the new hex and the new world position sent by
                    // the other side.
                    stack.MoveStep_UpdatePosition(dataStackMoveUpdatePosition.NewHex, dataStackMoveUpdatePosition.NewPosition);
                }
            }

            else if (type == NetworkMessageType.Data_StackTranslatePosition)
            {
                Message_TranslateStackPosition messageTranslateStackPosition = JsonUtility.FromJson<Message_TranslateStackPosition>(dataJson);
                Stack stack = messageTranslateStackPosition.StackId.ToStack();
                if (stack != null)
                {
                    // The translation runs locally through GameManager.TranslateStackPosition with
                    // the sent target hex.
                    GameManager.TranslateStackPosition(stack, messageTranslateStackPosition.TargetHex, true, null, true);
                }
            }

            else if (type == NetworkMessageType.Data_StackUnitsAdd)
            {
                Data_IdParameterOther dataStackUnitsAdd = JsonUtility.FromJson<Data_IdParameterOther>(dataJson);
                Stack stack = dataStackUnitsAdd.Id.ToStack();
                Unit unit = ScenarioData.Units.FindById(dataStackUnitsAdd.OtherId);
                // The Contains check makes a repeated add record harmless: a unit already in the
                // stack is not added twice.
                if (stack != null && unit != null && !stack.Units.Contains(unit))
                {
                    stack.AddUnit(unit);
                }
            }

            else if (type == NetworkMessageType.Data_StackUnitsRemove)
            {
                Data_IdParameterOther dataStackUnitsRemove = JsonUtility.FromJson<Data_IdParameterOther>(dataJson);
                Stack stack = dataStackUnitsRemove.Id.ToStack();
                Unit unit = ScenarioData.Units.FindById(dataStackUnitsRemove.OtherId);
                if (stack != null && unit != null)
                {
                    // Unlike add, removal is not guarded by a Contains check before RemoveUnit is
                    // called.
                    stack.RemoveUnit(unit, true);
                }
            }

            else if (type == NetworkMessageType.Data_StackDelete)
            {
                Data_IdParameter dataStackDelete = JsonUtility.FromJson<Data_IdParameter>(dataJson);
                Stack stack = dataStackDelete.Id.ToStack();
                if (stack != null)
                {
                    UnitState? unitState = null;
                    // A null or empty Parameter means no unit state is passed to DeleteStack.
                    if (dataStackDelete.Parameter != null && dataStackDelete.Parameter != "") 
                    {
                        // Enum.Parse with this overload is case-sensitive and throws
                        // ArgumentException when the text names no UnitState value.
                        unitState = (UnitState)Enum.Parse(typeof(UnitState), dataStackDelete.Parameter);
                    }
                    Stack.DeleteStack(stack, unitState);
                }
            }

            else if (type == NetworkMessageType.Data_StackSplit)
            {
                Data_IdParameterOther dataStackSplit = JsonUtility.FromJson<Data_IdParameterOther>(dataJson);
                Stack stack = dataStackSplit.Id.ToStack();
                Unit unit = ScenarioData.Units.FindById(dataStackSplit.OtherId);
                if (stack != null && unit != null)
                {
                    // Parameter must be integer text, or int.Parse throws before the split
                    // happens.
                    Stack.SplitStack_Detail(stack, int.Parse(dataStackSplit.Parameter), unit);
                }
            }

            else if (type == NetworkMessageType.Data_StackJoin)
            {
                Data_IdParameterOther dataStackJoin = JsonUtility.FromJson<Data_IdParameterOther>(dataJson);
                Stack stack = dataStackJoin.Id.ToStack();
                Stack joinStack = dataStackJoin.OtherId.ToStack();
                if (stack != null && joinStack != null)
                {
                    // Both stacks must resolve; if either is unknown, the join is skipped.
                    Stack.JoinStacks_Detail(stack, joinStack);
                }
            }

            else if (type == NetworkMessageType.Data_EndBattle)
            {
                Data_EndBattle dataEndBattle = JsonUtility.FromJson<Data_EndBattle>(dataJson);
                // Victory side, surrender flag and display parameter come from the sender, with
                // the final argument fixed to false here.
                GameManager.EndBattle(dataEndBattle.AxisVictory, dataEndBattle.IsSurrender, dataEndBattle.VictoryDisplayParam, false);
            }

            else if (type == NetworkMessageType.Data_EndDay)
            {
                // The payload byte is ignored; receiving the record is what ends the day.
                GameGlobal.GameManager.EndDay();
            }

            else if (type == NetworkMessageType.Data_AddNotification)
            {
                Data_AddNotification dataAddNotification = JsonUtility.FromJson<Data_AddNotification>(dataJson);
                bool? isGood = null;
                // "null" in any letter case leaves isGood null, and anything else goes to
                // bool.Parse. Example: "NULL" gives null, "true" gives true, and "yes" throws
                // FormatException.
                if (dataAddNotification.IsGoodString.ToLower() != "null") 
                {
                    isGood = bool.Parse(dataAddNotification.IsGoodString);
                }
                PanelNotification.AddNotification(dataAddNotification.TypeOfNotification, isGood, dataAddNotification.IsLong, dataAddNotification.Text, dataAddNotification.Hex);
            }
        }
    }

    /// <summary>
    /// Requires at least 4 bytes at index, which ReadDataCycle checks before calling. index is
    /// advanced through ref past the prefix, so the caller continues at the payload.
    /// </summary>
    public static int GetMessageLength(ref int index, byte[] message)
    {
        int length = 4;
        // SubArray takes the 4 prefix bytes starting at index.
        byte[] dataLength = message.SubArray<byte>(index, length);
        index = index + length;
        // BitConverter.ToInt32 combines the four bytes into the length; the sender wrote them with
        // BinaryWriter, which uses little-endian order.
        return BitConverter.ToInt32(dataLength, 0);
    }

    // ---------------------------------------------------------------------------------------------------

    public static int DateTimeToSeconds(DateTime dateTime)
    {
        // Whole seconds from a fixed epoch, rounded up. Example: 90.2 seconds after the epoch
        // gives 91. A time 1.5 seconds before the epoch gives -1, since the ceiling rounds toward
        // zero for negatives. An int holds only about 68 years of seconds either way.
        return (int)Math.Ceiling(dateTime.Subtract(DateTime.Parse("1939-01-01 00:00:00")).TotalSeconds);
    }

    public static int DateTimeToMinutes(DateTime dateTime)
    {
        // Same epoch, counted in minutes and rounded up through a float. Example: 90 seconds after
        // the epoch is 1.5 minutes, which becomes 2.
        return Mathf.CeilToInt((float)(dateTime.Subtract(DateTime.Parse("1939-01-01 00:00:00")).TotalMinutes));
    }

    public static int DateTimeToHours(DateTime dateTime)
    {
        // Same epoch in hours, rounded up. Example: 61 minutes after the epoch is about 1.02
        // hours, which becomes 2.
        return Mathf.CeilToInt((float)(dateTime.Subtract(DateTime.Parse("1939-01-01 00:00:00")).TotalHours));
    }

    public static DateTime SecondsToDateTime(int seconds)
    {
        // Inverse of DateTimeToSeconds, adding the seconds to the same epoch. A round trip drops
        // sub-second parts: 10.4 seconds becomes 11 seconds, which comes back as epoch plus 11
        // seconds.
        DateTime dateTime = DateTime.Parse("1939-01-01 00:00:00");
        dateTime = dateTime.AddSeconds(seconds);
        return dateTime;
    }
}
