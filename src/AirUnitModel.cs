using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws one plane of an AirMission: smooth turning, banking animation, and fire while the mission
/// is damaged.
/// </summary>
public class AirUnitModel : MonoBehaviour {

    // Properties ------------------------------------------------------------------------------

    public Transform _planeTransform;
    public Transform _shadowSpriteTransform;

    // Rotation
    public float _rotationTarget;
    public float _rotationVelocity;
    private float _rotationMaxSpeed = 10;

    // Banking
    private bool _animationLeft;
    private bool _animationRight;

    // UI
    private List<AnimatorAirUnit> _airUnitAnimators = new List<AnimatorAirUnit>();
    private List<AnimatorFire> _fireAnimators = new List<AnimatorFire>();

    public AirMission ParentMission;
    public SpriteRenderer[] _spriteRenderers;

    // Shows when the AirUnit should fire next
    public float NextFireTime;

    // Create a new airMissionModel, store it in lists and assign some values ------------------------------------

    public static GameObject CreateModel(AirMission airMission, Vector3 position, Transform parent) {

        // The side chooses between the two plane prefabs.
        GameObject unit = Instantiate(airMission.IsAxis ? GameGlobal.PrefabAirUnitG : GameGlobal.PrefabAirUnitB, position, Quaternion.identity, parent);      // AirUnit model is destroyed before GameLevel
        unit.name = GameGlobal.GetModelName(unit);
        AirUnitModel airUnitModel = unit.GetComponent<AirUnitModel>();

        // Must run before SetAnimatorFlag, which only reaches the animators cached here.
        airUnitModel.InitializeUI();
        airUnitModel.SetAnimatorFlag("Fire", true);

        airUnitModel.ParentMission = airMission;
        airMission.ModelList.Add(airUnitModel);

        airUnitModel.UpdateUnitScale();

        return unit;
    }

    public void UpdateUnitScale() {
        transform.localScale = new Vector3(GameGlobal.UnitScale, GameGlobal.UnitScale, GameGlobal.UnitScale);
    }

    // Initialize the UI by caching animator components and other components such as Sprite Renderers
    private void InitializeUI() {
        _airUnitAnimators.AddRange(GetComponentsInChildren<AnimatorAirUnit>());
        _fireAnimators.AddRange(GetComponentsInChildren<AnimatorFire>());
        _spriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
    }

    // Destroys a specific airMissionModel in the list
    public static void DestroyModel(AirMission airMission, int modelIndex) {
        GameObject unit = airMission.ModelList[modelIndex].gameObject;

        // Deactivated first so the model disappears this frame; Destroy only takes effect at the
        // end of the frame.
        unit.SetActive(false);
        Destroy(unit);

        // Removing by index shifts the models after it, so callers that remove several should go
        // from the back.
        airMission.ModelList.RemoveAt(modelIndex);
    }

    // Animate the model -----------------------------------------------------------------------

    // Checks if the game is active, plays the firing animation when damaged and updates the model
    private void LateUpdate() {
        if (ScenarioData.GameSpeed == 0) return;        // GAME PAUSED

        // Do not play abilities of the new AirMission is created, but not launched
        if (ParentMission.LaunchTime != null && ScenarioData.GameTime < System.DateTime.Parse(ParentMission.LaunchTime)) return;

        if (ParentMission.State == AirMissionState.Damaged) {
            // Fires Up - Every model in the list is Fired with unique delay
            if (NextFireTime > 0) {
                NextFireTime -= Time.deltaTime;
            } else if (NextFireTime <= 0) {
                ExecuteFire();
                NextFireTime = UnityEngine.Random.Range(0.05f, 0.35f);
            }
        }

        UpdateModel();
    }

    // Triggers the fire animation of a damaged air unit
    private void ExecuteFire() {
        SetAnimatorFlag("Fire", true);
    }

    // Rotates the model towards its target rotation and banks it left or right
    public void UpdateModel() {
        // Lerps the target rotation of an airplane
        float maxRotationSpeed = 2 * _rotationMaxSpeed * ScenarioData.GameSpeed / 16; // increase speed by factor of complete cycle divided by "normal" speed (16)

        float currentRotation = _planeTransform.eulerAngles.z;
        // Skips the damp call once the plane is within 0.001 degrees of the target, which avoids
        // endless tiny updates.
        if (Mathf.Abs(Mathf.DeltaAngle(_rotationTarget, currentRotation)) > 0.001f) {
            float targetRotation = Util.SmoothDampAngleSnapped(currentRotation, _rotationTarget, ref _rotationVelocity, .1f, maxRotationSpeed);
            // The plane and its shadow turn by the same amount so they stay lined up.
            RotateTransform(_planeTransform, targetRotation - currentRotation);
            RotateTransform(_shadowSpriteTransform, targetRotation - currentRotation);
        }

        // A dead zone of ±5 degrees around the target; the flags are only set when the banking
        // state changes, so the animators are not reset every frame.
        if (Mathf.DeltaAngle(_rotationTarget, currentRotation) > 5) {
            if (!_animationRight) {
                SetAnimatorFlag("BankLeft", false);
                SetAnimatorFlag("BankRight", true);
                _animationLeft = false;
                _animationRight = true;
            }
        }
        else if (Mathf.DeltaAngle(_rotationTarget, currentRotation) < -5) {
            if (!_animationLeft) {
                SetAnimatorFlag("BankLeft", true);
                SetAnimatorFlag("BankRight", false);
                _animationLeft = true;
                _animationRight = false;
            }
        } else {
            if (_animationRight || _animationLeft) {
                SetAnimatorFlag("BankLeft", false);
                SetAnimatorFlag("BankRight", false);
                _animationLeft = false;
                _animationRight = false;
            }
        }
        
    }

    /// <summary>
    /// Formation offsets: index 0 at the centre, 1 behind-left and 2 behind-right, scaled by
    /// UnitScale. Other indices sit at the centre, and z is set to 0 for indices 1 and 2.
    /// </summary>
    public static Vector3 GetPositionForIndex(Vector3 originalPosition, int index) {
        Vector3 modelPosition = originalPosition;

        if (index == 1) {
            modelPosition = new Vector3(originalPosition.x - 0.3f * GameGlobal.UnitScale, originalPosition.y + 0.3f * GameGlobal.UnitScale, 0);
        } else if (index == 2) {
            modelPosition = new Vector3(originalPosition.x + 0.3f * GameGlobal.UnitScale, originalPosition.y + 0.3f * GameGlobal.UnitScale, 0);
        }

        return modelPosition;
    }

    private static float GetModelRotation(AirMission airMission) {
        if (airMission.ModelList.Count > 0) {
            return airMission.ModelList[0]._planeTransform.eulerAngles.z;
        }
        return 0;
    }

    // Sets banking and fire flags on the cached animators
    private void SetAnimatorFlag(string command, bool value) {
        
        // Banking animators
        for (int i = 0; i < _airUnitAnimators.Count; ++i) {
            AnimatorAirUnit aau = _airUnitAnimators[i];

            if (command == "BankLeft") {
                aau.BankLeftFlag = value;
            } else if (command == "BankRight") {
                aau.BankRightFlag = value;
            }
        }

        // Fire animators
        for (int i = 0; i < _fireAnimators.Count; ++i) {
            if (command == "Fire") {
                _fireAnimators[i].FireTrigger = value;
            }
        }
    }

    // Rotates the transform around the Z axis in world space
    private void RotateTransform(Transform transform, float angle) {
        transform.Rotate(new Vector3(0.0f, 0.0f, 1f), angle, Space.World);
    }

    public void SetPosition(Vector3 position) {
        transform.position = position;
    }

    public void SetRotation(float rotationTarget, bool rotationReset) {
        _rotationTarget = rotationTarget;

        // Snaps straight to the target with no smoothing; the banking state is left as it is.
        if (rotationReset) {
            // Apparently it is not much  different with playing animator "BankLeft" - "Center" - "BankRight"
            float currentRotation = _planeTransform.eulerAngles.z;
            RotateTransform(_planeTransform, rotationTarget - currentRotation);
            RotateTransform(_shadowSpriteTransform, rotationTarget - currentRotation);
        }
    }
}
