/*
 * Plays sprite-frame animations on a child SpriteRenderer, picking each one with a small state
 * machine driven by the public BankLeftFlag and BankRightFlag. Update only works while the game
 * speed is non-zero and the camera is in model view. An animator that is not playing asks
 * UpdateState for a new state, and any change plays the Anim whose Name equals the state's name,
 * or stops if none matches. Frames advance at the Anim's FramesPerSec. After the last frame,
 * UpdateState runs again, so a bank-out state returns to Idle after one playback and a bank state
 * whose flag is still set either loops or holds its last frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimatorAirUnit : MonoBehaviour
{
    public List<Anim> Animations = new List<Anim>();

    [HideInInspector] public bool BankLeftFlag;
    [HideInInspector] public bool BankRightFlag;

    [HideInInspector] public int CurrentFrame;
    /// <summary>
    /// Reads _currentAnim, so it needs an animation to have been played first.
    /// </summary>
    [HideInInspector] public bool Done { get { return CurrentFrame >= _currentAnim.Frames.Length; } }
    [HideInInspector] public bool IsPlaying { get; private set; }

    private SpriteRenderer _spriteRenderer;

    private Anim _currentAnim;
    private float _secsPerFrame;
    private float _nextFrameTime;

    private AnimatorAirUnitState _state;

    [ContextMenu("Sort Frames ASC")]
    void SortFramesASC()
    {
        foreach (var anim in Animations)
        {
            // String order, not numeric order: a frame named "bank_10" sorts before "bank_2", so
            // names need zero-padded numbers to play in sequence.
            Array.Sort(anim.Frames, delegate (Sprite a, Sprite b) { return a.name.CompareTo(b.name); });
        }
    }

    [ContextMenu("Sort Frames DESC")]
    void SortFramesDESC()
    {
        foreach (var anim in Animations)
        {
            Array.Sort(anim.Frames, delegate (Sprite a, Sprite b) { return b.name.CompareTo(a.name); });
        }
    }

    void Start()
    {
        // Get the sprite renderer
        _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    void Update()
    {
        if (ScenarioData.GameSpeed == 0 || _spriteRenderer == null || !CameraController.IsModelView)
        {
            return;
        }


        if (!IsPlaying)
        {
            UpdateState();
        }

        // After PlayByIndex, _nextFrameTime equals Time.time, so the first frame of a new
        // animation shows on the same Update.
        if (!IsPlaying || Time.time < _nextFrameTime || _currentAnim == null)
        {
            return;
        }


        CurrentFrame++;

        if (CurrentFrame >= _currentAnim.Frames.Length)
        {
            var wasUpdated = UpdateState();

            // When the state holds and the animation does not loop, the last sprite stays on
            // screen and _nextFrameTime is not moved. Each later Update then bumps CurrentFrame
            // again and re-checks the flags, so the hold ends as soon as a flag changes.
            if (_currentAnim == null || (!wasUpdated && !_currentAnim.Loop))
            {
                return;
            }

            // Frame 0 serves both a restarted loop and a newly chosen animation, whose -1 from
            // PlayByIndex has already been passed.
            CurrentFrame = 0;
        }

        _spriteRenderer.sprite = _currentAnim.Frames[CurrentFrame];
        _nextFrameTime = Time.time + _secsPerFrame;
    }

    /// <summary>
    /// Returns true if state has changed.
    /// </summary>
    bool UpdateState()
    {
        
        var stateWas = _state;


        // Only one step is taken per call. From Idle, BankLeftFlag wins when both flags are set,
        // and a bank state is left only after its own flag clears.
        if (_state == AnimatorAirUnitState.Idle && BankLeftFlag)
        {
            _state = AnimatorAirUnitState.BankLeft;
        }

        else if (_state == AnimatorAirUnitState.Idle && BankRightFlag)
        {
            _state = AnimatorAirUnitState.BankRight;
        }

        else if (_state == AnimatorAirUnitState.BankLeft && !BankLeftFlag)
        {
            _state = AnimatorAirUnitState.BankLeftOut;
        }

        else if (_state == AnimatorAirUnitState.BankLeftOut)
        {
            _state = AnimatorAirUnitState.Idle;
        }

        else if (_state == AnimatorAirUnitState.BankRight && !BankRightFlag)
        {
            _state = AnimatorAirUnitState.BankRightOut;
        }

        else if (_state == AnimatorAirUnitState.BankRightOut)
        {
            _state = AnimatorAirUnitState.Idle;
        }


        if (_state != stateWas)
        {
            // The state name is used as the animation name, so an Anim named "BankLeft" backs
            // AnimatorAirUnitState.BankLeft.
            if (!Play(_state.ToString()))
            {
                Stop();
            }

            return true;
        }

        
        return false;
    }

    bool Play(string name)
    {
        var j = Animations.FindIndex(a => a.Name == name);
        if (j < 0)
        {
            return false;
        }

        return PlayByIndex(j);
    }

    bool PlayByIndex(int index)
    {
        if (index < 0)
        {
            return false;
        }
    
        var anim = Animations[index];

        // Asking for the animation already playing keeps its current frame instead of restarting
        // it.
        if (_currentAnim == anim && IsPlaying)
        {
            return true;
        }

        _currentAnim = anim;
        // For example, 12 frames per second gives about 0.083 seconds per frame.
        _secsPerFrame = 1f / anim.FramesPerSec;

        CurrentFrame = -1;
        IsPlaying = true;

        _nextFrameTime = Time.time;

        return true;
    }

    void Stop()
    {
        // With IsPlaying false, the next Update calls UpdateState again, so a state with no
        // matching animation is still left once the flags allow it.
        _currentAnim = null;
        IsPlaying = false;
    }
}

// Idle is 0, the state _state starts in; the names are the animation names Play looks up.
public enum AnimatorAirUnitState
{
    Idle,
    BankLeft,
    BankLeftOut,
    BankRight,
    BankRightOut
}
