/*
 * Plays a movement trail on a child SpriteRenderer in four stages driven by MoveFlag. Start plays
 * once when movement begins, Loop repeats while MoveFlag stays set, End plays once after it
 * clears, and then the state returns to Idle. UpdateState takes one step whenever playback stops
 * or an animation reaches its end. Update also checks early so a running Loop can give way to End
 * at once, and each state plays the Anim with its name. All work is skipped while the game speed
 * is zero or the camera is not in model view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimatorTrail : MonoBehaviour
{
    public List<Anim> Animations = new List<Anim>();

    [HideInInspector] public bool MoveFlag;

    [HideInInspector] public int CurrentFrame;
    /// <summary>
    /// Requires an animation to have been played, since it reads _currentAnim.Frames.
    /// </summary>
    [HideInInspector] public bool Done { get { return CurrentFrame >= _currentAnim.Frames.Length; } }
    [HideInInspector] public bool IsPlaying { get; private set; }

    private SpriteRenderer _spriteRenderer;

    private Anim _currentAnim;
    private float _secsPerFrame;
    private float _nextFrameTime;

    private AnimatorTrailState _state;

    [ContextMenu("Sort All Frames by Name")]
    void DoSort()
    {
        foreach (var anim in Animations)
        {
            // Names compare as strings, so zero-padded frame numbers are needed to keep "10" after
            // "9".
            Array.Sort(anim.Frames, delegate (Sprite a, Sprite b) { return a.name.CompareTo(b.name); });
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


        // Other transitions wait for the current animation to end. This check cuts Loop off
        // mid-cycle as soon as MoveFlag clears, and End's first frame shows on this same Update.
        if (IsPlaying && !MoveFlag && _state == AnimatorTrailState.Loop)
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

            // A non-looping animation with no state change holds its last sprite while the state
            // is checked on each Update.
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


        // Start always moves to Loop and End always moves to Idle after one playback. If movement
        // resumes during End, the trail goes to Idle first and then to Start on the next check.
        if (_state == AnimatorTrailState.Idle && MoveFlag)
        {
            _state = AnimatorTrailState.Start;
        }
        
        else if (_state == AnimatorTrailState.Start)
        {
            _state = AnimatorTrailState.Loop;
        }

        else if (_state == AnimatorTrailState.Loop && !MoveFlag)
        {
            _state = AnimatorTrailState.End;
        }

        else if (_state == AnimatorTrailState.End)
        {
            _state = AnimatorTrailState.Idle;
        }


        if (_state != stateWas)
        {
            // With no Anim named after the state, Stop makes the next Update step the state
            // machine again.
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

        // Asking for the animation already playing keeps its frame.
        if (_currentAnim == anim && IsPlaying)
        {
            return true;
        }

        _currentAnim = anim;
        // 10 frames per second gives 0.1 seconds per frame.
        _secsPerFrame = 1f / anim.FramesPerSec;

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
public enum AnimatorTrailState
{
    Idle,
    Start,
    Loop,
    End
}
