using UnityEngine;
using System;

[System.Serializable]
public class Anim {
    public string Name;             // Only needed to make Unity Serialization happy. Has no further meaning.
    public Sprite[] Frames;
    public float FramesPerSec = 5;
    public bool Loop = true;

    /// <summary>
    /// The getter returns Frames.Length / FramesPerSec, and the setter is its inverse.
    /// </summary>
    public float Duration {
        get {
            return Frames.Length / FramesPerSec;
        }
        set {
            FramesPerSec = Frames.Length / value;
        }
    }
}
