/*
 * Drives the on-map model of one unit and, through static helpers, the set of models shown in each
 * hex. Each unit keeps at most one active model in ModelList, and a hex holds at most three across
 * all its stacks. Hidden models go to the unit's InactiveModelPool and are reused before a new
 * prefab is instantiated. Each LateUpdate in model view, UpdateModelRotationEffects picks body and
 * turret target angles from the move path, attack target or artillery target, and UpdateModel then
 * moves the transforms toward their targets, either snapping or damping. Firing is paced by
 * CheckCombat, which takes the stack and uses a countdown that stops while any part is rotating.
 */
using HexMap;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Public fields are filled per prefab in the inspector; the Header groups show which prefab kinds
/// use which fields.
/// </summary>
public class UnitModel : MonoBehaviour
{
    public Transform _bodyTransform;
    /// <summary>
    /// Left null on models without a turret; HasTurret and every turret step test for null.
    /// </summary>
    public Transform _turretTransform;
    /// <summary>
    /// InitializeUI looks up a child named "Select" under this transform, so that child must exist.
    /// </summary>
    public Transform _selectTransform;

    [Header("Infantry")]
    public Transform _bodyTransform2;
    public Transform _bodyTransform3;
    public Transform _bodyTransform4;
    public Transform _shadowSpriteTransform;
    public Transform _shadowSpriteTransform2;
    public Transform _shadowSpriteTransform3;
    public Transform _shadowSpriteTransform4;

    [Header("Guns & Vehicles")]
    public Sprite _bodySprite1;
    public Sprite _bodySprite2;
    public Sprite _bodySprite3;
    public Sprite _bodySprite4;
    public Sprite _bodySprite5;
    public Sprite _bodySprite6;

    [Header("Guns")]
    public Sprite _gunShadowSprite1;
    public Sprite _gunShadowSprite2;
    public Sprite _gunShadowSprite3;
    public Sprite _gunShadowSprite4;
    public Sprite _gunShadowSprite5;
    public Sprite _gunShadowSprite6;

    public bool HasTurret
    {
        get
        {
            if (_turretTransform != null) return true;
            return false;
        }
    }


    /// <summary>
    /// Direction (1 to 6) of the sprite currently shown. It is seeded from the last character of
    /// the sprite's name, so the sprite is replaced only when the direction really changes.
    /// </summary>
    int _currentDirection;
    /// <summary>
    /// Combined with GameGlobal.UnitScale in UpdateUnitScale; with UnitScale 1 the model is scaled
    /// 1.5 on every axis.
    /// </summary>
    float _sizeMultiplier = 1.5f;

    /// <summary>
    /// Starts true, so the first UpdateModel snaps position, rotations and shadows. UpdateModel
    /// clears it afterwards and zeroes every velocity.
    /// </summary>
    public bool JumpPosition = true;
    /// <summary>
    /// SmoothDamp velocity for position. It also serves as the "still moving" test: body and turret
    /// rotate only while its magnitude is below 0.01.
    /// </summary>
    public Vector3 PositionVelocity = Vector3.zero;
    Vector3 _positionTarget;
    /// <summary>
    /// Target body angle around z, in degrees.
    /// </summary>
    float _rotationTarget;
    public float RotationVelocity;
    float _rotationTargetTurret;
    public float RotationVelocityTurret;
    /// <summary>
    /// Position after the last UpdateModel move or immediate reposition; RevertToOldPosition
    /// restores it.
    /// </summary>
    Vector3 _oldPosition;
    Vector3 _shadowPositionVelocity = Vector3.zero;
    /// <summary>
    /// Local shadow offsets for infantry. Prone keeps the shadow closer to the figure (0.0033,
    /// -0.0025) than standing does (0.0165, -0.0125).
    /// </summary>
    Vector3 _shadowPositionStand = new Vector3(0.0165f, -0.0125f, 0);
    Vector3 _shadowPositionProne = new Vector3(0.0033f, -0.0025f, 0);
    /// <summary>
    /// Seconds until the next shot. CheckCombat decreases it only on frames when no part is
    /// rotating.
    /// </summary>
    public float NextFireTime;
    /// <summary>
    /// Reset at the start of UpdateModel's rotation stage and set by every RotateTransform call;
    /// CheckCombat reads it to pause firing during turns.
    /// </summary>
    bool _isRotating;
    /// <summary>
    /// Set to 2 seconds by ExecuteFire. While it is above zero UpdateModel skips all rotation, so
    /// the model stays still while it fires.
    /// </summary>
    float _firingTimer;
    [HideInInspector]
    public bool IsProne;

    /// <summary>
    /// Filled once in InitializeUI. Models reused from the pool keep the lists they were built
    /// with.
    /// </summary>
    List<AnimatorUnit> _unitAnimators = new List<AnimatorUnit>();
    List<AnimatorTrail> _trailAnimators = new List<AnimatorTrail>();
    List<AnimatorFire> _fireAnimators = new List<AnimatorFire>();
    List<AnimatorGun> _gunAnimators = new List<AnimatorGun>();

    /// <summary>
    /// Pending artillery impacts. CheckCombat fires once, spawns the explosion at the first entry's
    /// defender hex and then sets this to null.
    /// </summary>
    public List<ExplosionData> ArtilleryExplosionList;
    public bool ArtilleryStrikeFirst;
    /// <summary>
    /// Also starts the artillery firing sequence; CheckCombat clears it after the shot.
    /// </summary>
    public bool ArtilleryMultiplayerTrigger;

    public Unit ParentUnit;
    /// <summary>
    /// Slot (0 to 2) this model takes in its hex; GetModelPosition treats a slot as taken if
    /// another model holds it.
    /// </summary>
    public int PositionIndex;
    /// <summary>
    /// True when slots were laid out for three models rather than two.
    /// </summary>
    public bool PositionThreeModels;

    /// <summary>
    /// Seconds until a new random aiming angle is picked while attacking. Setting it to 0 forces a
    /// new pick on the next eligible frame.
    /// </summary>
    public float _nextTargetAngleChange;

    GameObject _UI_Select;
    Transform _UI_BodySprite;
    SpriteRenderer _UI_BodySpriteRenderer;
    Transform _UI_GunShadowSprite;
    SpriteRenderer _UI_GunShadowSpriteRenderer;
    /// <summary>
    /// Includes renderers on inactive children because of the true argument.
    /// </summary>
    public SpriteRenderer[] _spriteRenderers;


    /// <summary>
    /// The first shot delay comes from GetFireTime(true, ...). Targets are read from the current
    /// transforms, which already carry the direction SetDirection applied during creation, so
    /// nothing moves on the first frame.
    /// </summary>
    void Start()
    {
        NextFireTime = GameGlobal.Sound.GetFireTime(true, ParentUnit.Strength);
        _positionTarget = transform.position;
        _rotationTarget = _bodyTransform.eulerAngles.z;
        if (_turretTransform != null) _rotationTargetTurret = _turretTransform.eulerAngles.z;
        _oldPosition = transform.position;
    }


    /// <summary>
    /// Places a model for the unit in the first free slot of the stack's hex and returns its
    /// GameObject, or null when the computed position is the zero vector. A pooled model is reused
    /// if there is one. Otherwise a prefab is instantiated under the stack, and only new models run
    /// InitializeUI. count is the caller's running model total for the hex and is increased by one.
    /// </summary>
    static GameObject CreateModel(Unit unit, Stack stack, ref int count)
    {
        int index = 0;
        bool prone = false;
        // The out variable named prone receives the three-slot layout flag, not an infantry
        // posture.
        Vector3 position = GetModelPosition(null, stack.HexCoord, out index, out prone);
        if (position.Equals(Vector3.zero))
        {
            return null;
        }

        UnitModel model;
        GameObject go;
        if (unit.InactiveModelPool.Count > 0)
        {
            // Pooled reuse takes the first entry and resets the position target and old position,
            // so the next UpdateModel does not slide it from where it was hidden.
            model = unit.InactiveModelPool[0];
            unit.InactiveModelPool.RemoveAt(0);
            model.gameObject.SetActive(true);
            model.transform.position = position;
            model._positionTarget = position;
            model._oldPosition = position;
            go = model.gameObject;
        }
        else
        {
            go = Instantiate(GetModelPrefab(unit.TypeOfUnit, unit.Country, unit.Symbol, unit.Model, unit.IsHeavy), position, Quaternion.identity, stack.transform);
            go.name = GameGlobal.GetModelName(go);
            model = go.GetComponent<UnitModel>();
            model.ParentUnit = unit;
            model.InitializeUI();
        }
        unit.ModelList.Add(model);

        count++;

        List<UnitModel> stackModels = GetUnitModels(AllStacksInHex(stack.HexCoord, null));
        int dir = 1;
        // Direction is copied from the first model in the hex by name order. That can be this new
        // model itself, since it is already active under the stack. With an empty list the model
        // faces direction 1.
        if (stackModels.Count > 0) dir = GetModelDirection(stackModels[0]._bodyTransform);
        model.SetDirection(dir);
        model.PositionIndex = index;
        model.PositionThreeModels = prone;

        // Clears velocity left over from earlier use, so the first damp starts from rest.
        model.PositionVelocity = Vector3.zero;
        model.RotationVelocity = 0;
        model.RotationVelocityTurret = 0;

        model.UpdateUnitScale();

        return go;
    }

    public void UpdateUnitScale()
    {
        transform.localScale = new Vector3(
            _sizeMultiplier * GameGlobal.UnitScale,
            _sizeMultiplier * GameGlobal.UnitScale,
            _sizeMultiplier * GameGlobal.UnitScale);
    }

    /// <summary>
    /// Caches child objects and animators. It must run before UpdateModel or ShowSelect use them,
    /// which CreateModel ensures for instantiated models.
    /// </summary>
    void InitializeUI()
    {
        _UI_Select = _selectTransform.Find("Select").gameObject;

        _UI_BodySprite = _bodyTransform.Find("BodySprite");

        if (_UI_BodySprite != null)
        {
            _UI_BodySpriteRenderer = _UI_BodySprite.GetComponent<SpriteRenderer>();
            // The sprite name must end in a digit; for example, a name ending in "3" sets
            // _currentDirection to 3. Any other last character makes int.Parse throw.
            _currentDirection = int.Parse(_UI_BodySpriteRenderer.sprite.name.Substring(_UI_BodySpriteRenderer.sprite.name.Length - 1));
        }

        // Find is called twice. The gun shadow stays null when the body has no "Gun" child.
        _UI_GunShadowSprite = _bodyTransform.Find("Gun") != null ? _bodyTransform.Find("Gun").Find("GunShadowSprite") : null;

        if (_UI_GunShadowSprite != null)
            _UI_GunShadowSpriteRenderer = _UI_GunShadowSprite.GetComponent<SpriteRenderer>();

        _unitAnimators.AddRange(GetComponentsInChildren<AnimatorUnit>());
        _trailAnimators.AddRange(GetComponentsInChildren<AnimatorTrail>());
        _fireAnimators.AddRange(GetComponentsInChildren<AnimatorFire>());
        _gunAnimators.AddRange(GetComponentsInChildren<AnimatorGun>());

        _spriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
    }

    /// <summary>
    /// Runs only in model view. Rotation targets are set first, so UpdateModel applies them in the
    /// same frame.
    /// </summary>
    void LateUpdate()
    {
        if (!CameraController.IsModelView) return;
        UpdateModelRotationEffects();
        UpdateModel();
    }


    /// <summary>
    /// Chooses rotation targets by priority: moving (path with two or more points), then attacking
    /// (empty path with a target), then artillery targeting. A path of exactly one point skips the
    /// first two cases. Movement animation is switched every frame from the path length.
    /// </summary>
    void UpdateModelRotationEffects()
    {
        List<Vector3> movePath = ParentUnit.ParentStack.MovePath;
        HexCoordinates hex = ParentUnit.Hex;
        Stack target = ParentUnit.ParentStack.Target;

        Stack artilleryTargetStack = null;
        if (ParentUnit.ArtilleryTargetName != null)
        {
            artilleryTargetStack = ScenarioData.GetUnitStack(ParentUnit.ArtilleryTargetName);
        }

        if (movePath.Count > 1)
            MovementStart();
        else
            MovementStop();

        // The default is the body's current direction, so with no branch taken a turret is turned
        // back to match the body.
        int dir = GetModelDirection(_bodyTransform);
        if (movePath.Count > 1)
        {
            // Moving
            if (!HasTurret) _nextTargetAngleChange = 0;
            // The facing comes from the first two path points, not from the final destination.
            dir = Util.GetDirectionFromVector2(movePath[0], movePath[1]);
            Rotate(dir);
        }
        else if (movePath.Count == 0 && target != null)
        {
            // Attacking
            if (HasTurret)
            {
                dir = Util.GetHexDirectionAdjacent(hex, target.HexCoord);
                Rotate(dir);
            }
            else
            {
                // The countdown pauses while GameSpeed is 0. Non-turret models aim their whole
                // body at a randomly chosen enemy model, re-picked after a random interval between
                // TargetAngleChangeMin and TargetAngleChangeMax.
                if (_nextTargetAngleChange > 0 && ScenarioData.GameSpeed > 0) _nextTargetAngleChange -= Time.deltaTime;
                if (_nextTargetAngleChange <= 0)
                {
                    _rotationTarget = GetTargetAngle(transform.position, target);
                    _nextTargetAngleChange = UnityEngine.Random.Range(GameGlobal.TargetAngleChangeMin, GameGlobal.TargetAngleChangeMax);
                }
            }
        }
        else if (artilleryTargetStack != null)
        {
            // Artillery targeting
            if (!HasTurret) _nextTargetAngleChange = 0;
            // Artillery faces the hex direction from its own hex centre toward the target stack's
            // hex centre.
            dir = Util.GetDirectionFromVector2(Util.Position(hex), Util.Position(artilleryTargetStack.HexCoord));
            Rotate(dir);
        }

        if (HasTurret)
        {
            float angleBody = _bodyTransform.eulerAngles.z;
            // With no target, or while the body is still short of its target angle, the turret
            // follows the hex direction and the timer is reset. A fresh aim is then picked as soon
            // as the body settles.
            if (target == null || Mathf.Abs(Mathf.DeltaAngle(_rotationTarget, angleBody)) > 0.001f)
            {
                _nextTargetAngleChange = 0;
                RotateTurret(dir);
            }
            else
            {
                if (_nextTargetAngleChange > 0 && ScenarioData.GameSpeed > 0) _nextTargetAngleChange -= Time.deltaTime;
                if (_nextTargetAngleChange <= 0)
                {
                    _rotationTargetTurret = GetTargetAngle(transform.position, target);
                    _nextTargetAngleChange = UnityEngine.Random.Range(GameGlobal.TargetAngleChangeMin, GameGlobal.TargetAngleChangeMax);
                }
            }
        }
    }


    /// <summary>
    /// Picks a random unit of the target stack, then a random model of that unit, falling back to
    /// the stack position when the unit has no models. Returns the negated angle toward that point
    /// plus 30 degrees. Any exception, such as indexing an empty Units list, gives a random angle
    /// from 0 to 360 instead.
    /// </summary>
    float GetTargetAngle(Vector3 turretPosition, Stack target)
    {
        try
        {
            Vector3 p = target.transform.position;

            Unit targetUnit = target.Units[UnityEngine.Random.Range(0, target.Units.Count)];
            if (targetUnit.ModelList.Count > 0)
            {
                p = targetUnit.ModelList[UnityEngine.Random.Range(0, targetUnit.ModelList.Count)].transform.position;
            }
            return -Util.AngleTowardsTarget(turretPosition, p) + 30;
        }
        catch (Exception)
        {
            return UnityEngine.Random.Range(0, 360f);
        }
        
    }


    /// <summary>
    /// Moves the model toward its targets each frame. Position goes first. Rotation follows only
    /// when the model is almost stopped and not firing. After that come the direction sprites for
    /// guns and vehicles, then the infantry shadows.
    /// </summary>
    public void UpdateModel()
    {
        // Position
        if (Mathf.Abs((transform.position - _positionTarget).magnitude) > 0.001f)
        {
            // A target more than 2 units away is snapped, not damped; for example, a 3-unit jump
            // lands at once, while 1 unit eases in with a 0.2 s smooth time.
            if (JumpPosition || (transform.position - _positionTarget).magnitude > 2)
            {
                transform.position = _positionTarget;
            }
            else
            {
                transform.position =
                    Util.SmoothDampSnapped(transform.position, _positionTarget, ref PositionVelocity, 0.2f, float.MaxValue, 0.001f);
            }

            _oldPosition = transform.position;
        }

        _isRotating = false;
        
        if(PositionVelocity.magnitude < 0.01f && _firingTimer <= 0)
        {
            // Body rotation
            float angleBodyStart = _bodyTransform.eulerAngles.z;
            // DeltaAngle handles wrap-around: from 350 to 10 is treated as a 20-degree turn, not
            // 340.
            if (Mathf.Abs(Mathf.DeltaAngle(_rotationTarget, angleBodyStart)) > 0.001f)
            {
                float angleBodyEnd = 0;
                if (JumpPosition)
                {
                    angleBodyEnd = _rotationTarget;
                }
                else
                {
                    angleBodyEnd =
                        Util.SmoothDampAngleSnapped(angleBodyStart, _rotationTarget, ref RotationVelocity, 0.3f, float.MaxValue);
                }

                // Rotation is applied as a delta, so each infantry figure and shadow keeps its own
                // offset from the body.
                RotateTransform(_bodyTransform, angleBodyEnd - angleBodyStart);

                if (IsInfantry())
                {
                    RotateTransform(_shadowSpriteTransform, angleBodyEnd - angleBodyStart);
                    RotateTransform(_bodyTransform2, angleBodyEnd - angleBodyStart);
                    RotateTransform(_shadowSpriteTransform2, angleBodyEnd - angleBodyStart);
                    RotateTransform(_bodyTransform3, angleBodyEnd - angleBodyStart);
                    RotateTransform(_shadowSpriteTransform3, angleBodyEnd - angleBodyStart);
                    RotateTransform(_bodyTransform4, angleBodyEnd - angleBodyStart);
                    RotateTransform(_shadowSpriteTransform4, angleBodyEnd - angleBodyStart);
                }
            }

            // Turret rotation
            if (_turretTransform != null)
            {
                float angleTurretStart = _turretTransform.eulerAngles.z;
                // The turret damps more slowly (0.4 s) than the body (0.3 s).
                if (Mathf.Abs(Mathf.DeltaAngle(_rotationTargetTurret, angleTurretStart)) > 0.001f)
                {
                    float angleTurretEnd = 0;
                    if (JumpPosition)
                    {
                        angleTurretEnd = _rotationTargetTurret;
                    }
                    else
                    {
                        angleTurretEnd =
                            Util.SmoothDampAngleSnapped(angleTurretStart, _rotationTargetTurret, ref RotationVelocityTurret, 0.4f, float.MaxValue);
                    }

                    RotateTransform(_turretTransform, angleTurretEnd - angleTurretStart);
                }
            }
        }

        // Update UI Direction (Guns & Vehicles)
        if (_UI_BodySprite != null && _shadowSpriteTransform == null)
        {
            int direction = GetModelDirection(_bodyTransform);
            if (_currentDirection != direction)
            {
                if (direction == 1) _UI_BodySpriteRenderer.sprite = _bodySprite1;
                else if (direction == 2) _UI_BodySpriteRenderer.sprite = _bodySprite2;
                else if (direction == 3) _UI_BodySpriteRenderer.sprite = _bodySprite3;
                else if (direction == 4) _UI_BodySpriteRenderer.sprite = _bodySprite4;
                else if (direction == 5) _UI_BodySpriteRenderer.sprite = _bodySprite5;
                else if (direction == 6) _UI_BodySpriteRenderer.sprite = _bodySprite6;
                
                _currentDirection = direction;

                // Counter-rotates the sprite. At the exact direction angle the net rotation is
                // zero; for example, direction 3 gives a body angle of 240 plus a local 120, which
                // makes 360.
                _UI_BodySprite.localEulerAngles = new Vector3(0, 0, (direction - 1) * 60);

                if (_UI_GunShadowSpriteRenderer != null && _UI_GunShadowSprite != null)
                {
                    if (direction == 1) _UI_GunShadowSpriteRenderer.sprite = _gunShadowSprite1;
                    else if (direction == 2) _UI_GunShadowSpriteRenderer.sprite = _gunShadowSprite2;
                    else if (direction == 3) _UI_GunShadowSpriteRenderer.sprite = _gunShadowSprite3;
                    else if (direction == 4) _UI_GunShadowSpriteRenderer.sprite = _gunShadowSprite4;
                    else if (direction == 5) _UI_GunShadowSpriteRenderer.sprite = _gunShadowSprite5;
                    else if (direction == 6) _UI_GunShadowSpriteRenderer.sprite = _gunShadowSprite6;
                    
                    // The gun shadow is offset one step less, so at the exact direction angle it
                    // ends up 60 degrees behind the body sprite.
                    _UI_GunShadowSprite.localEulerAngles = new Vector3(0, 0, (direction - 2) * 60);
                }
            }
        }

        // Infantry shadow
        if (IsInfantry())
        {
            // All four shadows copy the first shadow's position and share one velocity, so they
            // move as one.
            if (IsProne && !_shadowSpriteTransform.localPosition.Equals(_shadowPositionProne))
            {
                Vector3 shadowPosition;
                if (JumpPosition)
                {
                    shadowPosition = _shadowPositionProne;
                }
                else
                {
                    shadowPosition =
                        Util.SmoothDampSnapped(_shadowSpriteTransform.localPosition, _shadowPositionProne, ref _shadowPositionVelocity, 0.3f, float.MaxValue, 0.001f);
                }
                _shadowSpriteTransform.localPosition = shadowPosition;
                _shadowSpriteTransform2.localPosition = shadowPosition;
                _shadowSpriteTransform3.localPosition = shadowPosition;
                _shadowSpriteTransform4.localPosition = shadowPosition;
            }

            if (!IsProne && !_shadowSpriteTransform.localPosition.Equals(_shadowPositionStand))
            {
                Vector3 shadowPosition;
                if (JumpPosition)
                {
                    shadowPosition = _shadowPositionStand;
                }
                else
                {
                    shadowPosition =
                        Util.SmoothDampSnapped(_shadowSpriteTransform.localPosition, _shadowPositionStand, ref _shadowPositionVelocity, 0.3f, float.MaxValue, 0.001f);
                }
                _shadowSpriteTransform.localPosition = shadowPosition;
                _shadowSpriteTransform2.localPosition = shadowPosition;
                _shadowSpriteTransform3.localPosition = shadowPosition;
                _shadowSpriteTransform4.localPosition = shadowPosition;
            }
        }

        // The snap lasts a single frame. Velocities are zeroed so later damped moves start from
        // rest rather than carrying momentum.
        if (JumpPosition)
        {
            JumpPosition = false;
            PositionVelocity = Vector3.zero;
            RotationVelocity = 0;
            RotationVelocityTurret = 0;
            _shadowPositionVelocity = Vector3.zero;
        }
    }


    /// <summary>
    /// The parameter hides the component's own transform. Each call marks the model as rotating,
    /// which pauses the fire countdown in CheckCombat.
    /// </summary>
    void RotateTransform(Transform transform, float angle)
    {
        transform.Rotate(Vector3.forward, angle, Space.Self);
        _isRotating = true;
    }


    /// <summary>
    /// Restores the position last stored in _oldPosition.
    /// </summary>
    public void RevertToOldPosition()
    {
        transform.position = _oldPosition;
    }


    /// <summary>
    /// Sets only the body target; UpdateModel turns toward it over later frames.
    /// </summary>
    public void Rotate(int direction)
    {
        _rotationTarget = GetDirectionAngle(direction);
    }

    public void RotateTurret(int direction)
    {
        _rotationTargetTurret = GetDirectionAngle(direction);
    }


    /// <summary>
    /// Sets both targets and turns body, infantry parts and turret at once, with no damping. The
    /// result is read back by Start and by GetModelDirection for models created later.
    /// </summary>
    public void SetDirection(int direction)
    {
        // Body
        _rotationTarget = GetDirectionAngle(direction);
        _rotationTargetTurret = GetDirectionAngle(direction);
        float angleBodyStart = _bodyTransform.eulerAngles.z;
        RotateTransform(_bodyTransform, _rotationTarget - angleBodyStart);

        if (IsInfantry())
        {
            RotateTransform(_shadowSpriteTransform, _rotationTarget - angleBodyStart);
            RotateTransform(_bodyTransform2, _rotationTarget - angleBodyStart);
            RotateTransform(_shadowSpriteTransform2, _rotationTarget - angleBodyStart);
            RotateTransform(_bodyTransform3, _rotationTarget - angleBodyStart);
            RotateTransform(_shadowSpriteTransform3, _rotationTarget - angleBodyStart);
            RotateTransform(_bodyTransform4, _rotationTarget - angleBodyStart);
            RotateTransform(_shadowSpriteTransform4, _rotationTarget - angleBodyStart);
        }

        // Turret
        float angleTurretStart = 0;
        if (_turretTransform != null)
        {
            angleTurretStart = _turretTransform.eulerAngles.z;
            RotateTransform(_turretTransform, _rotationTargetTurret - angleTurretStart);
        }
    }


    /// <summary>
    /// Maps direction 1 to 6 onto 60-degree steps: 1→360, 2→300, 3→240, 4→180, 5→120, 6→60.
    /// </summary>
    float GetDirectionAngle(int direction)
    {
        return 360 - ((direction - 1) * 60);
    }


    /// <summary>
    /// Inverse of GetDirectionAngle, using 60-degree buckets centred on those angles. For example,
    /// 250 falls in (210, 270] and gives 3. Any angle outside (30, 330] gives 1.
    /// </summary>
    static int GetModelDirection(Transform transform)
    {
        float angle = transform.eulerAngles.z;

        angle = Util.ClampAngle360(angle);

        if (30 < angle && angle <= 90) return 6;
        if (90 < angle && angle <= 150) return 5;
        if (150 < angle && angle <= 210) return 4;
        if (210 < angle && angle <= 270) return 3;
        if (270 < angle && angle <= 330) return 2;
        return 1;
    }


    public void ShowSelect(bool show, bool ignoreFlag = false)
    {
        // Skips the call when the marker is already in the requested state; ignoreFlag forces
        // SetActive anyway.
        if (!ignoreFlag && _UI_Select.activeInHierarchy == show) return;

        _UI_Select.SetActive(show);
    }


    /// <summary>
    /// Classifies a model by substrings of its GameObject name; GetUnitModels uses it to recognise
    /// model children. AntiTank is tested before Tank because "AntiTankG" also contains "TankG".
    /// The InfantrySupport names are listed separately because they do not contain "InfantryG" and
    /// its siblings.
    /// </summary>
    public static UnitType GetModelType(string modelName)
    {
        if (modelName.Contains("InfantryG") ||
            modelName.Contains("InfantryI") ||
            modelName.Contains("InfantryB") ||
            modelName.Contains("InfantrySupportG") ||
            modelName.Contains("InfantrySupportI") ||
            modelName.Contains("InfantrySupportB") ||
            modelName.Contains("ReconG") ||
            modelName.Contains("ReconI") ||
            modelName.Contains("ReconB")) return UnitType.Infantry;
        if (modelName.Contains("AntiTankG") ||
            modelName.Contains("AntiTankHvyG") ||
            modelName.Contains("AntiTankI") ||
            modelName.Contains("AntiTankB")) return UnitType.AntiTank;
        if (modelName.Contains("TankG") ||
            modelName.Contains("TankI") ||
            modelName.Contains("TankB")) return UnitType.Tank;
        if (modelName.Contains("ArtilleryG") ||
            modelName.Contains("ArtilleryI") ||
            modelName.Contains("ArtilleryB")) return UnitType.Artillery;
        return UnitType.None;
    }

    /// <summary>
    /// The last letter of each name stem gives the country. "AntiTankHvyG" is listed because it
    /// does not contain "AntiTankG".
    /// </summary>
    public static UnitCountry GetModelCountry(string modelName)
    {
        if (modelName.Contains("TankG") ||
            modelName.Contains("AntiTankG") ||
            modelName.Contains("InfantryG") ||
            modelName.Contains("InfantrySupportG") ||
            modelName.Contains("ReconG") ||
            modelName.Contains("ArtilleryG") ||
            modelName.Contains("AntiTankHvyG")) return UnitCountry.Germany;
        if (modelName.Contains("TankI") ||
            modelName.Contains("AntiTankI") ||
            modelName.Contains("InfantryI") ||
            modelName.Contains("InfantrySupportI") ||
            modelName.Contains("ReconI") ||
            modelName.Contains("ArtilleryI")) return UnitCountry.Italy;
        if (modelName.Contains("TankB") ||
            modelName.Contains("AntiTankB") ||
            modelName.Contains("InfantryB") ||
            modelName.Contains("InfantrySupportB") ||
            modelName.Contains("ReconB") ||
            modelName.Contains("ArtilleryB")) return UnitCountry.Britain;
        return UnitCountry.None;
    }

    /// <summary>
    /// Infantry and infantry support both map to InfantryMot. Recon stays separate, and AntiTank is
    /// again tested before Tank.
    /// </summary>
    public static UnitSymbol GetModelSymbol(string modelName)
    {
        if (modelName.Contains("InfantryG") ||
            modelName.Contains("InfantryI") ||
            modelName.Contains("InfantryB") ||
            modelName.Contains("InfantrySupportG") ||
            modelName.Contains("InfantrySupportI") ||
            modelName.Contains("InfantrySupportB")) return UnitSymbol.InfantryMot;
        if (modelName.Contains("ReconG") ||
            modelName.Contains("ReconI") ||
            modelName.Contains("ReconB")) return UnitSymbol.Recon;
        if (modelName.Contains("AntiTankG") ||
            modelName.Contains("AntiTankHvyG") ||
            modelName.Contains("AntiTankI") ||
            modelName.Contains("AntiTankB")) return UnitSymbol.AntiTankMot;
        if (modelName.Contains("TankG") ||
            modelName.Contains("TankI") ||
            modelName.Contains("TankB")) return UnitSymbol.Tank;
        if (modelName.Contains("ArtilleryG") ||
            modelName.Contains("ArtilleryI") ||
            modelName.Contains("ArtilleryB")) return UnitSymbol.Artillery;
        return UnitSymbol.None;
    }

    public static bool GetModelHeavy(string modelName)
    {
        if (modelName.Contains("AntiTankHvyG")) return true;
        return false;
    }


    bool _animationMove;
    /// <summary>
    /// The flag makes repeated calls cheap, since UpdateModelRotationEffects calls Start or Stop
    /// every frame. Animators are touched only on a change.
    /// </summary>
    public void MovementStart()
    {
        if (_animationMove) return;

        SetAnimatorFlag("Move", true);
        _animationMove = true;
    }


    public void MovementStop()
    {
        if (!_animationMove) return;

        SetAnimatorFlag("Move", false);
        _animationMove = false;
    }


    bool _animationCombat;
    /// <summary>
    /// Same change-only guard as for movement.
    /// </summary>
    public void CombatStart()
    {
        if (_animationCombat) return;

        SetAnimatorFlag("Combat", true);
        _animationCombat = true;
    }


    public void CombatStop()
    {
        if (!_animationCombat) return;

        SetAnimatorFlag("Combat", false);
        _animationCombat = false;
    }

    // Fire
    void ExecuteFire()
    {
        _firingTimer = 2f;

        SetAnimatorFlag("Fire", true);
        GameGlobal.Sound.PlayFireExplosion(transform.gameObject);
    }

    /// <summary>
    /// Unit animators take all three commands, trail animators only Move, and fire and gun
    /// animators only Fire. Any other command string changes nothing.
    /// </summary>
    void SetAnimatorFlag(string command, bool value)
    {
        for (int i = 0; i < _unitAnimators.Count; i++)
        {
            AnimatorUnit unitAnimator = _unitAnimators[i];
            if (command == "Move") unitAnimator.MoveFlag = value;
            else if (command == "Combat") unitAnimator.CombatFlag = value;
            else if (command == "Fire") unitAnimator.FireTrigger = value;
        }

        for (int i = 0; i < _trailAnimators.Count; i++)
        {
            if (command == "Move") _trailAnimators[i].MoveFlag = value;
        }

        for (int i = 0; i < _fireAnimators.Count; i++)
        {
            if (command == "Fire") _fireAnimators[i].FireTrigger = value;
        }

        for (int i = 0; i < _gunAnimators.Count; i++)
        {
            if (command == "Fire") _gunAnimators[i].FireTrigger = value;
        }
    }


    /// <summary>
    /// Counts down the firing timer and clamps it at 0. A stack with a target fires repeatedly,
    /// with each new interval taken from GetFireTime(false, ...). Pending artillery fires once.
    /// Otherwise the combat animation stops.
    /// </summary>
    public void CheckCombat(Stack stack)
    {
        if (_firingTimer > 0)
        {
            _firingTimer -= Time.deltaTime;
            if (_firingTimer < 0) _firingTimer = 0;
        }

        if (stack.Target != null)
        {
            CombatStart();

            if (NextFireTime > 0 && !_isRotating) NextFireTime -= Time.deltaTime;
            if (NextFireTime <= 0 && !_isRotating)
            {
                ExecuteFire();
                NextFireTime = GameGlobal.Sound.GetFireTime(false, ParentUnit.Strength);
            }
        }
        else if (ArtilleryExplosionList != null && ArtilleryExplosionList.Count > 0 || ArtilleryMultiplayerTrigger)
        {
            CombatStart();

            if (NextFireTime > 0 && !_isRotating) NextFireTime -= Time.deltaTime;
            if (NextFireTime <= 0 && !_isRotating)
            {
                ExecuteFire();

                // In multiplayer only the host creates the explosion, and each creation takes the
                // next id from the shared counter.
                if (!ScenarioData.IsMultiplayer() || GameGlobal.Multiplayer_IsHost)
                    Explosion.CreateExplosion(ScenarioData.NextExplosionId++, ArtilleryExplosionList, 
                        ArtilleryExplosionList[0].Data.DefenderStack.HexCoord, 2f, 
                        ArtilleryStrikeFirst ? ExplosionType.StrikeFirst : ExplosionType.StrikeSecond);

                // Zero means the next artillery order fires as soon as the model is not rotating.
                NextFireTime = 0;
                ArtilleryExplosionList = null;
                ArtilleryMultiplayerTrigger = false;
            }
        }
        else
        {
            CombatStop();
        }
    }


    /// <summary>
    /// Chooses the prefab from country, type, symbol, heaviness and model. Only Germany tells heavy
    /// and normal anti-tank apart. Any country other than Germany or Italy, None included, uses the
    /// British branch, where tanks pick Matilda, Sherman or the default by modelType. Unmatched
    /// types return null.
    /// </summary>
    public static GameObject GetModelPrefab(UnitType unitType, UnitCountry unitCountry, UnitSymbol unitSymbol, ModelType modelType, bool isHeavy)
    {
        if (unitCountry == UnitCountry.Germany)
        {
            if (unitType == UnitType.Tank) return GameGlobal.PrefabTankG;
            else if (unitType == UnitType.AntiTank && !isHeavy) return GameGlobal.PrefabAntiTankG;
            else if (unitType == UnitType.AntiTank && isHeavy) return GameGlobal.PrefabAntiTankHvyG;
            else if (unitType == UnitType.Infantry && unitSymbol != UnitSymbol.Recon) return GameGlobal.PrefabInfantryG;
            else if (unitType == UnitType.Infantry && unitSymbol == UnitSymbol.Recon) return GameGlobal.PrefabReconG;
            else if (unitType == UnitType.Artillery) return GameGlobal.PrefabArtilleryG;
        }
        else if (unitCountry == UnitCountry.Italy)
        {
            if (unitType == UnitType.Tank) return GameGlobal.PrefabTankI;
            else if (unitType == UnitType.AntiTank) return GameGlobal.PrefabAntiTankI;
            else if (unitType == UnitType.Infantry && unitSymbol != UnitSymbol.Recon) return GameGlobal.PrefabInfantryI;
            else if (unitType == UnitType.Infantry && unitSymbol == UnitSymbol.Recon) return GameGlobal.PrefabReconI;
            else if (unitType == UnitType.Artillery) return GameGlobal.PrefabArtilleryI;
        }
        else
        {
            if (unitType == UnitType.Tank)
            {
                if (modelType == ModelType.Matilda) return GameGlobal.PrefabTankB_Matilda;
                else if (modelType == ModelType.Sherman) return GameGlobal.PrefabTankB_Sherman;
                else return GameGlobal.PrefabTankB;
            }
            else if (unitType == UnitType.AntiTank) return GameGlobal.PrefabAntiTankB;
            else if (unitType == UnitType.Infantry && unitSymbol != UnitSymbol.Recon) return GameGlobal.PrefabInfantryB;
            else if (unitType == UnitType.Infantry && unitSymbol == UnitSymbol.Recon) return GameGlobal.PrefabReconB;
            else if (unitType == UnitType.Artillery) return GameGlobal.PrefabArtilleryB;
        }
        return null;
    }



    /// <summary>
    /// Returns the free slot position nearest to currentModel, ignoring currentModel's own slot.
    /// The three-slot layout is used once the hex already has three or more active models. For a
    /// new model (null) every distance is 0, so the lowest free slot wins. If every slot is taken,
    /// slot 0 is used; for example, a third model joining two gets slot 0 of the two-slot layout.
    /// </summary>
    static Vector3 GetModelPosition(UnitModel currentModel, HexCoordinates hexCoordinates, out int positionIndex, out bool positionThreeModels)
    {
        positionIndex = 0;
        
        List<UnitModel> stackModels = GetUnitModels(AllStacksInHex(hexCoordinates, null));
        positionThreeModels = stackModels.Count >= 3;
        Vector3 result = Vector3.zero;
        float minDistance = float.MaxValue;
        for (int i = 0; i < (positionThreeModels ? 3 : 2); i++)
        {
            bool positionUsed = false;
            foreach (UnitModel stackModel in stackModels)
            {
                if (stackModel != currentModel && stackModel.PositionIndex == i)
                {
                    positionUsed = true;
                    break;
                }
            }
            if (!positionUsed)
            {
                Vector3 position = GetPositionForIndex(hexCoordinates, i, positionThreeModels);
                var distance = currentModel != null ? (position - currentModel.transform.position).magnitude : 0;
                // Strict < keeps the lower index on ties.
                if (distance < minDistance)
                {
                    minDistance = distance;
                    result = position;
                    positionIndex = i;
                }
            }
        }

        if (result.Equals(Vector3.zero))
        {
            result = GetPositionForIndex(hexCoordinates, 0, positionThreeModels);
            positionIndex = 0;
        }

        return result;
    }


    /// <summary>
    /// Random offset of up to ±0.025 on x and y, with z at 0.
    /// </summary>
    static Vector3 RandomVector()
    {
        const float r = 0.025f;
        return new Vector3(UnityEngine.Random.Range(-r, r), UnityEngine.Random.Range(-r, r));
    }


    /// <summary>
    /// Slot offsets from the hex centre, scaled by UnitScale. Slot 0 sits 0.3 above the centre. In
    /// the two-slot layout slot 1 sits 0.3 below it. In the three-slot layout slots 1 and 2 sit 0.3
    /// below and 0.18 to the left and right; with centre (2, 1) and scale 1, slot 2 is (2.18, 0.7).
    /// Any other index gives the zero vector.
    /// </summary>
    static Vector3 GetPositionForIndex(HexCoordinates hexCoordinates, int index, bool positionThreeModels)
    {
        var pos = Util.Position(hexCoordinates);
        Vector3 result = Vector3.zero;
        if (index == 0)
            result = new Vector3(pos.x, pos.y + 0.3f * GameGlobal.UnitScale, 0);
        else if (index == 1 && !positionThreeModels)
            result = new Vector3(pos.x, pos.y - 0.3f * GameGlobal.UnitScale, 0);
        else if (index == 1 && positionThreeModels)
            result = new Vector3(pos.x - 0.18f * GameGlobal.UnitScale, pos.y - 0.3f * GameGlobal.UnitScale, 0);
        else if (index == 2)
            result = new Vector3(pos.x + 0.18f * GameGlobal.UnitScale, pos.y - 0.3f * GameGlobal.UnitScale, 0);
        return result;
    }


    /// <summary>
    /// Sets only targets and slots, so the models glide there in UpdateModel. Each model sees the
    /// slot the previous model just took.
    /// </summary>
    public static void SetModelPositions(Unit unit, HexCoordinates hexCoordinates)
    {
        for (int i = 0; i < unit.ModelList.Count; i++)
        {
            UnitModel model = unit.ModelList[i];
            int index = 0;
            bool positionThreeModels = false;
            model._positionTarget = GetModelPosition(model, hexCoordinates, out index, out positionThreeModels);
            model.PositionIndex = index;
            model.PositionThreeModels = positionThreeModels;
        }
    }

    /// <summary>
    /// Runs in order: optionally re-balances model counts per unit, optionally re-slots every
    /// model, then spreads the stack counters. Returns early for an empty hex.
    /// </summary>
    public static void ResetModelsCountersInHex(HexCoordinates hexCoordinates, bool updateModels, bool repositionModels, bool immediateReposition = true)
    {
        StackList stackList = AllStacksInHex(hexCoordinates, null);
        
        if (stackList.Count == 0)
        {
            return;
        }

        if (updateModels)
        {
            for (int i = 0; i < stackList.Count; i++)
            {
                Stack stack = stackList[i];
                for (int j = 0; j < stack.Units.Count; j++)
                {
                    UpdateUnitModels(stack.Units[j], stack);
                }
            }
        }

        if (repositionModels)
        {
            List<UnitModel> stackModels = GetUnitModels(stackList);
            for (int i = 0; i < stackModels.Count; i++)
            {
                UnitModel model = stackModels[i];
                int index = 0;
                bool positionThreeModels = false;
                model._positionTarget = GetModelPosition(model, hexCoordinates, out index, out positionThreeModels);
                model.PositionIndex = index;
                model.PositionThreeModels = positionThreeModels;
                // Snaps the model and its _oldPosition at once; otherwise only the target changes.
                if (immediateReposition)
                {
                    model.transform.position = model._positionTarget;
                    model._oldPosition = model._positionTarget;
                }
            }
        }

        int delta = 32;
        // Offsets are centred around 0 in steps of 32. For three stacks they are -32, 0 and 32,
        // assigned from the last stack in the list to the first, with sorting order 1 to 3.
        int counterDelta = -delta / 2 * (stackList.Count - 1);

        for (int i = 0; i < stackList.Count; i++)
        {
            stackList[stackList.Count - i - 1].CounterDelta = counterDelta;
            stackList[stackList.Count - i - 1].ModelDelta = counterDelta;
            stackList[stackList.Count - i - 1].UpdateSortingOrder(i + 1);
            counterDelta += delta;

            // While the game is paused the counter UI is moved straight to its new offset.
            if (ScenarioData.GameSpeed == 0)
            {
                stackList[stackList.Count - i - 1].ResetCounterUIPosition();
            }
        }
    }

    /// <summary>
    /// Collects active children of each stack whose names classify as a model type. Sorting by name
    /// gives every caller the same order regardless of child order.
    /// </summary>
    static List<UnitModel> GetUnitModels(StackList stackList)
    {
        List<UnitModel> result = new List<UnitModel>();
        for (int i = 0; i < stackList.Count; i++)
        {
            Stack stack = stackList[i];
            for (int j = stack.transform.childCount - 1; j >= 0; j--)
            {
                GameObject go = stack.transform.GetChild(j).gameObject;
                if (go.activeInHierarchy && GetModelType(go.name) != UnitType.None)
                {
                    result.Add(go.GetComponent<UnitModel>());
                }
            }
        }
        result = result.OrderBy(x => x.gameObject.name).ToList();
        
        return result;
    }

    /// <summary>
    /// Keeps one model per active unit within the three-per-hex cap. Inactive units lose all
    /// models, except in the scenario editor. A missing model is created if the hex has room.
    /// Models are removed while the unit has more than one, or while the hex holds more than three;
    /// in that case even the last model goes. Example: four models in the hex and one of them this
    /// unit's gives removal, leaving three.
    /// </summary>
    public static void UpdateUnitModels(Unit unit, Stack stack)
    {
        if (unit.State != UnitState.Active && GameGlobal.State != GameState.ScenarioEditor)
        {
            DeleteAllModels(unit);
            return;
        }

        StackList stackList = AllStacksInHex(stack.HexCoord, null);
        int stackSize = 0;
        if (stackList != null)
        {
            for (int i = 0; i < stackList.Count; i++)
            {
                Stack s = stackList[i];
                for (int j = 0; j < s.Units.Count; j++)
                {
                    stackSize += s.Units[j].ModelList.Count;
                }
            }
        }

        int max = 3;

        bool modelCreated = false;
        // Stops when CreateModel returns null, so the loop cannot spin forever.
        while (unit.ModelList.Count < 1 && stackSize < max)
        {
            if (CreateModel(unit, stack, ref stackSize) != null)
            {
                modelCreated = true;
            }
            else
            {
                break;
            }
        }

        while (unit.ModelList.Count > 0 && (unit.ModelList.Count > 1 || stackSize > max))
        {
            DeleteUnitModel(unit.ModelList[0]);
            stackSize--;
        }

        // Visibility is refreshed only when a model was added.
        if (modelCreated)
            stack.UpdateVisibility(true);
    }


    /// <summary>
    /// Linear scan over every scenario stack. excludeStack is skipped, and null excludes nothing.
    /// </summary>
    static StackList AllStacksInHex(HexCoordinates hexCoordinates, Stack excludeStack)
    {
        StackList result = new StackList();
        for (int j = 0; j < ScenarioData.Stacks.Count; j++)
        {
            Stack stack = ScenarioData.Stacks[j];
            if (stack == excludeStack) continue;
            if (stack.InHex(hexCoordinates))
            {
                result.Add(stack);
            }
        }
        return result;
    }


    /// <summary>
    /// Reparents the models so GetUnitModels finds them under the new stack.
    /// </summary>
    public static void UpdateUnitStack(Unit unit, Stack stack)
    {
        for (int i = 0; i < unit.ModelList.Count; i++)
        {
            unit.ModelList[i].transform.parent = stack.transform;
        }
    }


    /// <summary>
    /// Hides the model and pools it for reuse by CreateModel. The Contains check keeps the pool
    /// free of duplicates.
    /// </summary>
    public static void DeleteUnitModel(UnitModel unitModel)
    {
        unitModel.gameObject.SetActive(false);
        unitModel.ParentUnit.ModelList.Remove(unitModel);
        if (!unitModel.ParentUnit.InactiveModelPool.Contains(unitModel))
            unitModel.ParentUnit.InactiveModelPool.Add(unitModel);
    }


    /// <summary>
    /// Always takes index 0, because each delete removes that entry from ModelList.
    /// </summary>
    public static void DeleteAllModels(Unit unit)
    {
        while (unit.ModelList.Count > 0)
        {
            DeleteUnitModel(unit.ModelList[0]);
        }
    }

    /// <summary>
    /// Removes the model from both lists. It is deactivated before Destroy so it stops counting as
    /// active in hex queries made later in the same frame.
    /// </summary>
    static void DestroyUnitModel(UnitModel unitModel)
    {
        unitModel.ParentUnit.ModelList.Remove(unitModel);
        unitModel.ParentUnit.InactiveModelPool.Remove(unitModel);
        unitModel.gameObject.SetActive(false);
        Destroy(unitModel.gameObject);
    }


    /// <summary>
    /// Only models in ModelList are destroyed; models already in InactiveModelPool are not touched
    /// here.
    /// </summary>
    public static void DestroyAllModels(Unit unit)
    {
        while (unit.ModelList.Count > 0)
        {
            DestroyUnitModel(unit.ModelList[0]);
        }
    }


    /// <summary>
    /// The two-field test identifies the infantry layout; guns and vehicles leave these fields
    /// null.
    /// </summary>
    bool IsInfantry()
    {
        if (_shadowSpriteTransform != null && _bodyTransform2 != null) return true;
        return false;
    }
}
