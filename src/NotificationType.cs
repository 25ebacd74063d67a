/*
 * Kinds of notification: game info, objective and supply changes, and unit, bridge, minefield and
 * air unit events.
 */
using UnityEngine;

public enum NotificationType
{
    GameInfo,
    ObjectiveAX,
    ObjectiveAL,
    SupplySource,
    Airfield,
    Reinforcements,
    FuelArrived,
    Unlock,
    UnitSurrendered,
    UnitDestroyed,
    UnitRouted,
    UnitNoAmmo,
    UnitNoFuel,
    BridgeBuilt,
    BridgeRemoved,
    MinefieldCleared,
    AirUnitDestroyed,
    AirUnitDamaged
    
}
