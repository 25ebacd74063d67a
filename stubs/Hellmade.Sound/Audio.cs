// Stand-in for the Eazy Sound Manager's Audio (Hellmade.Sound): one piece of music or sound that
// EazySoundManager made, with its clip, mixer group, volume and whether it plays. It outputs no
// sound; fades are recorded, not run, so a volume change takes effect at once.
using UnityEngine;
using UnityEngine.Audio;

namespace Hellmade.Sound
{
    // Top-level, so SoundManager's bare AudioType.Sound binds here (the UnityEngine stand-in must
    // not have an AudioType of its own).
    public enum AudioType
    {
        Music,
        Sound,
        UISound
    }

    public class Audio
    {
        internal Audio(int audioID, AudioType type, AudioClip clip, float volume, AudioMixerGroup mixerGroup, bool loop, bool persist, float fadeInSeconds, float fadeOutSeconds, Transform sourceTransform)
        {
            AudioID = audioID;
            Type = type;
            Clip = clip;
            Volume = volume;
            MixerGroup = mixerGroup;
            Loop = loop;
            Persist = persist;
            FadeInSeconds = fadeInSeconds;
            FadeOutSeconds = fadeOutSeconds;
            SourceTransform = sourceTransform;
        }

        internal int AudioID { get; }
        internal AudioType Type { get; }
        internal AudioClip Clip { get; }
        internal AudioMixerGroup MixerGroup { get; }
        internal bool Loop { get; }
        internal bool Persist { get; }
        internal float FadeInSeconds { get; }
        internal float FadeOutSeconds { get; }
        internal Transform SourceTransform { get; }

        public bool IsPlaying { get; private set; }

        public float Volume { get; private set; }

        public void Play()
        {
            IsPlaying = true;
        }

        public void StopNow()
        {
            IsPlaying = false;
        }

        public void SetVolume(float volume)
        {
            Volume = volume;
        }
    }
}
