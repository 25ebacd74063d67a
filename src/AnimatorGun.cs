/*
 * Shows gun recoil by sliding this object along its local x axis and back, with no sprite
 * involved. Setting FireTrigger moves Idle to Fire through UpdateState, and Play resets the frame
 * counter. Update then steps CurrentFrame from 0 to FrameCount at FramesPerSec, with
 * UpdateTransform placing the gun for each step. Past FrameCount the state returns to Idle,
 * playback stops, and the gun is put back at its start position.
 */
using UnityEngine;

public class AnimatorGun : MonoBehaviour
{
    public int FramesPerSec;
    public int FrameCount;
    public float GunRecoil;

    [HideInInspector] public bool FireTrigger;

    [HideInInspector] public int CurrentFrame;
    [HideInInspector] public bool IsPlaying { get; private set; }

    private float _secsPerFrame;
    private float _nextFrameTime;
    private Vector3 _startPosition;
    private AnimatorGunState _state;

    void Start()
    {
        // Every recoil offset is measured from this position, captured once at startup.
        _startPosition = transform.localPosition;
    }

    void Update()
    {
        if (ScenarioData.GameSpeed == 0 || !CameraController.IsModelView)
        {
            return;
        }


        if (!IsPlaying)
        {
            UpdateState();
        }

        if (!IsPlaying || Time.time < _nextFrameTime)
        {
            return;
        }


        CurrentFrame++;

        // Frames run from 0 to FrameCount inclusive, so a FrameCount of 8 gives nine steps.
        if (CurrentFrame > FrameCount)
        {
            if (!UpdateState())
            {
                return;
            }
            // Here the step after the last one has just stopped playback. Frame 0 makes
            // UpdateTransform return the gun exactly to its start x.
            CurrentFrame = 0;
        }

        UpdateTransform();
        _nextFrameTime = Time.time + _secsPerFrame;

    }


    private void UpdateTransform()
    {
        // The first quarter of the frames, rounded up, pushes out and the rest bring the gun back.
        // For FrameCount 8, accel is 2 and decelTime is 6. Frames 0 to 2 move out to GunRecoil,
        // frame 3 sits at 5/6 of it, and frame 8 is back at the start.
        var accel = Mathf.CeilToInt(FrameCount / 4f);
        var accelTime = accel;
        var decelTime = FrameCount - accelTime;

        var newXPos = 0f;
        if (CurrentFrame <= accel)
        {
            newXPos = _startPosition.x + GunRecoil * CurrentFrame / accelTime;
        }
        else if (CurrentFrame > accel)
        {
            newXPos = _startPosition.x + GunRecoil * (FrameCount - CurrentFrame) / decelTime;
        }

        transform.localPosition = new Vector3(newXPos, _startPosition.y, _startPosition.z);

    }



    /// <summary>
    /// Returns true if state has changed.
    /// </summary>
    bool UpdateState()
    {
        var stateWas = _state;


        if (_state == AnimatorGunState.Idle && FireTrigger)
        {
            _state = AnimatorGunState.Fire;
            // The trigger is consumed on use. A trigger set during Fire is only seen after the run
            // ends and the gun is idle.
            FireTrigger = false;
        }

        else if (_state == AnimatorGunState.Fire)
        {
            _state = AnimatorGunState.Idle;
        }


        if (_state != stateWas)
        {
            if (_state == AnimatorGunState.Fire)
            {
                Play();
            }

            else if (_state == AnimatorGunState.Idle)
            {
                Stop();
            }

            return true;
        }


        return false;
    }

    bool Play()
    {

        if (IsPlaying)
        {
            return true;
        }

        // FramesPerSec is an int, and the 1f makes this a float division: 20 gives 0.05 seconds
        // per step.
        _secsPerFrame = 1f / FramesPerSec;

        // Starting at -1, with _nextFrameTime at Time.time, makes the first Update step straight
        // to frame 0.
        CurrentFrame = -1;
        IsPlaying = true;

        _nextFrameTime = Time.time;

        return true;
    }

    void Stop()
    {
        IsPlaying = false;
    }
}

// Idle is 0, the state _state starts in.
public enum AnimatorGunState
{
    Idle,
    Fire
}
