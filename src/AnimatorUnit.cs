/*
 * Plays infantry sprite animations on a child SpriteRenderer from MoveFlag, CombatFlag and
 * FireTrigger, and keeps the parent UnitModel's IsProne in step. UpdateState takes one transition
 * whenever playback stops or an animation ends, and plays the Anim named after the new state. For
 * a unit that is not infantry the state never leaves Idle, so nothing is played. The path runs
 * Idle to Move or ProneGoto, then ProneIdle, where Fire plays and returns, and ProneStandup leads
 * back to Idle. Update does nothing while the game speed is zero or the camera is not in model
 * view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimatorUnit : MonoBehaviour
{
    public List<Anim> Animations = new List<Anim>();

    [HideInInspector] public bool MoveFlag;
    [HideInInspector] public bool CombatFlag;
    [HideInInspector] public bool FireTrigger;

    [HideInInspector] public int CurrentFrame;
    /// <summary>
    /// Needs _currentAnim to be set by an earlier Play.
    /// </summary>
    [HideInInspector] public bool Done { get { return CurrentFrame >= _currentAnim.Frames.Length; } }
    [HideInInspector] public bool IsPlaying { get; private set; }

    private SpriteRenderer _spriteRenderer;

    private Anim _currentAnim;
    private float _secsPerFrame;
    private float _nextFrameTime;

    private AnimatorUnitState _state;

    private UnitModel _parentUnitModel;
    /// <summary>
    /// Goes through the UnitModel found in Start, so the object or one of its parents must have
    /// one.
    /// </summary>
    private bool IsInfantry { get { return _parentUnitModel.ParentUnit.TypeOfUnit == UnitType.Infantry; } }

    [ContextMenu("Sort All Frames by Name")]
    void DoSort()
    {
        foreach (var anim in Animations)
        {
            Array.Sort(anim.Frames, delegate (Sprite a, Sprite b) { return a.name.CompareTo(b.name); });
        }
    }

    void Start()
    {
        _spriteRenderer = GetComponentInChildren<SpriteRenderer>();

        // GetComponentInParent also searches this GameObject before its parents.
        _parentUnitModel = GetComponentInParent<UnitModel>();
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

        if (!IsPlaying || Time.time < _nextFrameTime || _currentAnim == null)
        {
            return;
        }


        CurrentFrame++;

        if (CurrentFrame >= _currentAnim.Frames.Length)
        {
            var wasUpdated = UpdateState();

            // Without a state change, a non-looping animation holds its last sprite while the
            // flags are checked on each Update.
            if (_currentAnim == null || (!wasUpdated && !_currentAnim.Loop))
            {
                return;
            }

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


        // Branch order decides ties. From Idle, MoveFlag beats CombatFlag. From ProneIdle, a
        // pending FireTrigger is handled before standing up. A moving unit entering combat goes to
        // Idle first, then ProneGoto on the next check.
        if (IsInfantry)
        {
            if (_state == AnimatorUnitState.Idle && MoveFlag)
            {
                _state = AnimatorUnitState.Move;
            }

            else if (_state == AnimatorUnitState.Idle && !MoveFlag && CombatFlag)
            {
                _state = AnimatorUnitState.ProneGoto;
                // IsProne turns true as lying down begins and false as standing up begins, so it
                // is already set while those animations play.
                _parentUnitModel.IsProne = true;
            }

            else if (_state == AnimatorUnitState.ProneGoto)
            {
                // ProneGoto and ProneStandup each play once and then move on, whatever the flags
                // are.
                _state = AnimatorUnitState.ProneIdle;
            }

            else if (_state == AnimatorUnitState.ProneStandup)
            {
                _state = AnimatorUnitState.Idle;
            }

            else if (_state == AnimatorUnitState.ProneIdle && FireTrigger)
            {
                _state = AnimatorUnitState.Fire;
                // The trigger is cleared when used, so each trigger gives one Fire playback, after
                // which the unit returns to ProneIdle.
                FireTrigger = false;
            }
            
            else if (_state == AnimatorUnitState.ProneIdle && (MoveFlag || !CombatFlag))
            {
                _state = AnimatorUnitState.ProneStandup;
                _parentUnitModel.IsProne = false;
            }

            else if (_state == AnimatorUnitState.Fire)
            {
                _state = AnimatorUnitState.ProneIdle;
            }

            else if (_state == AnimatorUnitState.Move && !MoveFlag)
            {
                // Move ends only at the end of a Move cycle, because this runs only when an
                // animation finishes or playback has stopped.
                _state = AnimatorUnitState.Idle;
            }
        }



        if (_state != stateWas)
        {
            // A missing Anim stops playback, and the next Update then tries the next transition.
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

        // Replaying the current animation keeps its frame instead of restarting.
        if (_currentAnim == anim && IsPlaying)
        {
            return true;
        }

        _currentAnim = anim;
        _secsPerFrame = 1f / anim.FramesPerSec;

        // Together with _nextFrameTime at Time.time, -1 makes the next Update show frame 0 at
        // once.
        CurrentFrame = -1;
        IsPlaying = true;

        _nextFrameTime = Time.time;

        return true;
    }

    void Stop()
    {
        _currentAnim = null;
        IsPlaying = false;
    }
}

// Idle is 0, the state _state starts in; the names are the animation names Play looks up.
public enum AnimatorUnitState
{
    Idle,
    Move,
    ProneGoto,
    ProneIdle,
    ProneStandup,
    Fire
}
