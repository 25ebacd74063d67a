/*
 * Plays a one-shot firing animation on a child SpriteRenderer whenever FireTrigger is set, and
 * otherwise plays the Idle animation if there is one. Update does nothing while the game speed is
 * zero, in strategic view, or in counter view unless ShowCounterView is set. When playback stops
 * or reaches its last frame, UpdateState moves Idle to Fire on a pending trigger, then Fire back
 * to Idle. Each change plays the Anim named after the new state, or stops if none exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimatorFire : MonoBehaviour
{
    public List<Anim> Animations = new List<Anim>();
    public bool ShowCounterView;

    [HideInInspector] public bool FireTrigger;

    [HideInInspector] public int CurrentFrame;
    /// <summary>
    /// Needs an animation to have been played, since it reads _currentAnim.Frames.
    /// </summary>
    [HideInInspector] public bool Done { get { return CurrentFrame >= _currentAnim.Frames.Length; } }
    [HideInInspector] public bool IsPlaying { get; private set; }

    private SpriteRenderer _spriteRenderer;

    private Anim _currentAnim;
    private float _secsPerFrame;
    private float _nextFrameTime;

    private AnimatorFireState _state;


    [ContextMenu("Sort Frames ASC")]
    void SortFramesASC()
    {
        foreach (var anim in Animations)
        {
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
        if (ScenarioData.GameSpeed == 0 || _spriteRenderer == null)
        {
            return;
        }

        // In these views nothing advances, so FireTrigger stays set and fires once the view shows
        // this object again.
        if (CameraController.IsStratView || (CameraController.IsCounterView && !ShowCounterView))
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


        // PlayByIndex leaves CurrentFrame at -1, so this first increment shows frame 0.
        CurrentFrame++;

        if (CurrentFrame >= _currentAnim.Frames.Length)
        {
            var wasUpdated = UpdateState();

            // Without a state change, a non-looping animation keeps its last sprite, and the state
            // is checked again on every later Update.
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


        // FireTrigger is cleared when it is used, so one trigger gives one Fire playback. A
        // trigger set during Fire waits until the Idle animation reaches its end, or until the
        // next Update if there is no Idle animation.
        if (_state == AnimatorFireState.Idle && FireTrigger)
        {
            _state = AnimatorFireState.Fire;
            FireTrigger = false;
        }

        else if (_state == AnimatorFireState.Fire)
        {
            _state = AnimatorFireState.Idle;
        }


        if (_state != stateWas)
        {
            // A state with no Anim of that name stops playback, which makes the next Update poll
            // UpdateState again.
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

        // Replaying the current animation keeps its frame position.
        if (_currentAnim == anim && IsPlaying)
        {
            return true;
        }

        _currentAnim = anim;
        // A FramesPerSec of 24 gives about 0.042 seconds per frame.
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
public enum AnimatorFireState
{
    Idle,
    Fire
}
