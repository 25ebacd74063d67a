// Stand-in for the Eazy Sound Manager (Hellmade.Sound, the project's copy with mixer groups): it
// keeps which music and sounds there are, at what volume, through which mixer group and whether
// they play, and outputs no sound. One music plays at a time; fades are recorded, not run.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Hellmade.Sound
{
    public static class EazySoundManager
    {
        // The current music and the prepared sounds, for tests to read.
        internal static readonly List<Audio> Audios = new List<Audio>();
        // A UI sound has no length here, so it is over as soon as it starts; the last is kept.
        internal static Audio LastUISound;
        internal static int UISoundCount;

        private static int _nextId;

        // Stops the music playing before (at once: currentMusicfadeOutSeconds is not run).
        public static int PlayMusic(AudioClip clip, float volume, AudioMixerGroup mixerGroup, bool loop, bool persist, float fadeInSeconds, float fadeOutSeconds, float currentMusicfadeOutSeconds, Transform sourceTransform)
        {
            StopAllMusic();
            Audio music = Make(AudioType.Music, clip, volume, mixerGroup, loop, persist, fadeInSeconds, fadeOutSeconds, sourceTransform);
            music.Play();
            return music.AudioID;
        }

        public static int PlayMusic(AudioClip clip, float volume, AudioMixerGroup mixerGroup, bool loop)
        {
            return PlayMusic(clip, volume, mixerGroup, loop, false, 0f, 0f, -1f, null);
        }

        public static int PlayUISound(AudioClip clip, float volume, AudioMixerGroup mixerGroup)
        {
            _nextId++;
            LastUISound = new Audio(_nextId, AudioType.UISound, clip, volume, mixerGroup, false, false, 0f, 0f, null);
            UISoundCount++;
            return _nextId;
        }

        // Made stopped; the caller plays it.
        public static Audio PrepareAudio(AudioType audioType, AudioClip clip, float volume, AudioMixerGroup mixerGroup, bool loop, bool persist, float fadeInSeconds, float fadeOutSeconds)
        {
            return Make(audioType, clip, volume, mixerGroup, loop, persist, fadeInSeconds, fadeOutSeconds, null);
        }

        public static void StopAllMusic()
        {
            foreach (Audio audio in Audios.FindAll(a => a.Type == AudioType.Music))
            {
                audio.StopNow();
                Audios.Remove(audio);
            }
        }

        public static void StopAllMusic(float fadeOutSeconds)
        {
            StopAllMusic();
        }

        private static Audio Make(AudioType type, AudioClip clip, float volume, AudioMixerGroup mixerGroup, bool loop, bool persist, float fadeInSeconds, float fadeOutSeconds, Transform sourceTransform)
        {
            _nextId++;
            Audio audio = new Audio(_nextId, type, clip, volume, mixerGroup, loop, persist, fadeInSeconds, fadeOutSeconds, sourceTransform);
            Audios.Add(audio);
            return audio;
        }
    }
}
