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
    /// Seconds after landing before the explosion goes back to the pool, as for ExplosionFlak.
    /// </summary>
    private const float _lifeAfterLanding = 2.0f;

    private List<ExplosionData> _data;
    private bool _isStarted;
    private float _timeToLand;
    private float _timeToDelete;
    private bool _isExploding;

    private List<AnimatorFire> _fireAnimators = new List<AnimatorFire>();

    void Start()
    {
        _fireAnimators.AddRange(GetComponentsInChildren<AnimatorFire>());
    }

    void Update()
    {
        // Only an explosion started by CreateExplosion counts down; the component on the
        // template, or one added any other way, stays idle. The countdown also stops while the
        // game is paused, so no losses land during a pause.
        if (!_isStarted || ScenarioData.GameSpeed == 0)
        {
            return;
        }

        if (!_isExploding)
        {
            _timeToLand -= Time.deltaTime;
            if (_timeToLand <= 0f)
            {
                Land();
            }
            return;
        }

        _timeToDelete -= Time.deltaTime;
        if (_timeToDelete <= 0f)
        {
            DeleteExplosion(this);
        }
    }

    /// <summary>
    /// A multiplayer client passes an empty data list: it shows the explosion, the host applies
    /// the losses.
    /// </summary>
    public static void CreateExplosion(int explosionId, List<ExplosionData> data, HexMap.HexCoordinates hex, float delay, ExplosionType typeOfExplosion)
    {
        Explosion explosion;

        if (GameGlobal.ExplosionPool.Count > 0)
        {
            //recycle explosion
            explosion = GameGlobal.ExplosionPool[0];
            GameGlobal.ExplosionPool.RemoveAt(0);
            explosion.gameObject.SetActive(true);
        }
        else
        {
            GameObject goExplosion = Instantiate(GameGlobal.PrefabExplosion, GameGlobal.DynamicFolder);
            explosion = goExplosion.GetComponent<Explosion>();
        }

        explosion.ExplosionId = explosionId;
        explosion.Hex = hex;
        explosion.Delay = delay;
        explosion.TypeOfExplosion = typeOfExplosion;

        // A pooled object keeps its old values, so every per-explosion field is reset here. The
        // list is shared by all explosions of one strike, and each applies every entry.
        explosion._data = data;
        explosion._isStarted = true;
        explosion._timeToLand = delay;
        explosion._timeToDelete = _lifeAfterLanding;
        explosion._isExploding = false;

        explosion.transform.position = Util.Position(hex);
        // Random spin about Z so explosions in the same hex do not look identical.
        explosion.transform.Rotate(Vector3.forward, UnityEngine.Random.Range(0f, 360f), Space.Self);
        explosion.UpdateUnitScale();

        ScenarioData.Explosions.Add(explosion);

        // Peers build their copy from the explosion in ScenarioData.Explosions, so it must be
        // listed before the message is sent at the end of the cycle.
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ExplosionCreate, explosionId);

        // The incoming sound plays once per artillery volley (on its first shell) and for each
        // air explosion; the sound manager skips a repeat while the same sound still plays.
        if (typeOfExplosion == ExplosionType.Artillery || typeOfExplosion == ExplosionType.StrikeFirst)
        {
            GameGlobal.Sound.PlayFireExplosion(explosion.gameObject, ExplosionType.Artillery);
        }
        else if (typeOfExplosion == ExplosionType.Air)
        {
            GameGlobal.Sound.PlayFireExplosion(explosion.gameObject, ExplosionType.Air);
        }
    }

    /// <summary>
    /// Removes the explosion for good (scenario teardown); a finished explosion goes back to the
    /// pool through DeleteExplosion instead.
    /// </summary>
    public static void DestroyExplosion(Explosion explosion)
    {
        Destroy(explosion.gameObject);
        ScenarioData.Explosions.Remove(explosion);
        // A destroyed object left in the pool would be handed out again by CreateExplosion.
        GameGlobal.ExplosionPool.Remove(explosion);
    }

    /// <summary>
    /// Hides the explosion and returns it to the pool instead of destroying it.
    /// </summary>
    private static void DeleteExplosion(Explosion explosion)
    {
        explosion.gameObject.SetActive(false);
        explosion._data = null;
        explosion._isStarted = false;
        ScenarioData.Explosions.Remove(explosion);
        GameGlobal.ExplosionPool.Add(explosion);
    }

    /// <summary>
    /// The shell lands: impact sound, fire animation, then the losses of every data entry.
    /// </summary>
    private void Land()
    {
        _isExploding = true;

        GameGlobal.Sound.PlayFireExplosion(gameObject);
        foreach (var fireAnimator in _fireAnimators)
        {
            fireAnimator.FireTrigger = true;
        }

        if (_data == null)
        {
            return;
        }

        foreach (ExplosionData explosionData in _data)
        {
            ApplyData(explosionData);
        }
    }

    /// <summary>
    /// Loss and MoraleLoss are amounts (already divided by the number of explosions), not rates
    /// as in CombatManager.DoCombat, so they are applied as they are.
    /// </summary>
    private static void ApplyData(ExplosionData explosionData)
    {
        CombatData combatData = explosionData.Data;
        if (combatData == null)
        {
            return;
        }

        // During the delay the defender may have been destroyed, have surrendered or have changed
        // stacks; the stack in the data may since have gone back to the pool, so the unit's
        // current stack takes the loss.
        Unit defender = combatData.Defender;
        if (defender == null || defender.State != UnitState.Active || defender.ParentStack == null)
        {
            return;
        }
        Stack defenderStack = defender.ParentStack;

        if (explosionData.Disorganized)
        {
            defender.Disorganized = true;
            defender.DisorganizedFinish = explosionData.DisorganizedFinish;
        }

        // Morale first: the strength loss may destroy the unit and take it out of its stack.
        CombatManager.LoseMorale(defender, defenderStack, combatData.MoraleLoss, false, false);
        CombatManager.LoseStrength(defender, defenderStack, combatData.Loss, true);

        // Air attacks have no ground attacker to credit.
        if (combatData.Attacker != null)
        {
            combatData.Attacker.EnemiesKilled += combatData.Loss;
        }
    }

    public void UpdateUnitScale()
    {
        transform.localScale = new Vector3(GameGlobal.UnitScale, GameGlobal.UnitScale, GameGlobal.UnitScale);
    }
}
