using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An artillery or air-strike explosion on a hex. After Delay it lands and applies each
/// ExplosionData to its defender. Instances are pooled in GameGlobal.ExplosionPool and reused.
/// </summary>
public class Explosion : MonoBehaviour
{
    public int ExplosionId;
    public HexMap.HexCoordinates Hex;
    public float Delay;
    public ExplosionType TypeOfExplosion;

    /// <summary>
    /// A multiplayer client passes an empty data list: it shows the explosion, the host applies
    /// the losses.
    /// </summary>
    public static void CreateExplosion(int explosionId, List<ExplosionData> data, HexMap.HexCoordinates hex, float delay, ExplosionType typeOfExplosion)
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    public static void DestroyExplosion(Explosion explosion)
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    public void UpdateUnitScale()
    {
        transform.localScale = new Vector3(GameGlobal.UnitScale, GameGlobal.UnitScale, GameGlobal.UnitScale);
    }
}
