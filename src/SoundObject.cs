/*
 * Wraps an AudioSource with fading, type detection from the object's name, zoom-dependent volume
 * and entries in two shared lists. Play raises the target volume and registers a SoundListElement
 * in GameGlobal.Sound.ActiveSounds and AllSounds, matched by SoundId. UpdateSound eases the volume
 * toward the target scaled by camera zoom, using unscaled frame time, and drops the sound from
 * ActiveSounds once the target is zero. Stop zeroes the target and leaves ActiveSounds, while
 * UpdateSound_Stop halts playback and leaves both lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#region SoundObject

/// <summary>
/// Distance is computed once at construction by SoundManager.GetSoundDistance from the parent's
/// position at that moment.
/// </summary>
public class SoundListElement
{
    public SoundObject SObject;
    public float Distance;

    public SoundListElement(SoundObject soundObject)
    {
        SObject = soundObject;
        // all tracks except ambience shouldn't rely on distance as those are global
        if (SObject.ParentObject != null)
        {
            Distance = SoundManager.GetSoundDistance(soundObject.Type, SObject.ParentObject.transform.position);
        }
        else
        {
            Distance = 0;
        }
    }   
}

public class SoundObject : MonoBehaviour
{
    /// <summary>
    /// Taken from a shared counter in Start, and every list lookup in this class matches entries by
    /// this value rather than by reference.
    /// </summary>
    public int SoundId;
    public AudioSource Source;
    //
    // Whether this sound object represents a long-range sound
    //
    // Sound classification depends on the classification of SFXType
    //
    public bool Distant;
    //
    // Sound category
    //
    public SFXCategory Category;
    //
    // Sound type
    //
    public SFXType Type;
    //
    // What the sound is parented to. If null, the sound is tied to no particular game object.
    // Example of a non-parented sound is music
    //
    public GameObject ParentObject;
    //
    // If not null, the sound is parented to a particular stack on the scene
    //
    public Stack ParentStack;
    // If not null, the sound is parented to a particular air mission 
    public AirMission ParentAirMission;

    /// <summary>
    /// The volume the AudioSource had before Start silenced it, which Play and PlayOneShot restore.
    /// </summary>
    private float _originalVolume;
    /// <summary>
    /// The level fades head toward before zoom scaling, and within this class it is always 0 or
    /// _originalVolume.
    /// </summary>
    private float _targetVolume;

    /// <summary>
    /// Start must run before the other methods, since it fetches Source. If no name pattern
    /// matches, Category and Type keep their existing values.
    /// </summary>
    private void Start()
    {
        // global sound id
        SoundId = GameGlobal.Sound.NextSoundId++;
        Source = GetComponent<AudioSource>();
        if (name.Contains("Move_Tank"))
        {
            Category = SFXCategory.Move;
            Type = SFXType.Move_Tank;
        }
        else if (name.Contains("Move_Wheeled"))
        {
            Category = SFXCategory.Move;
            Type = SFXType.Move_Wheeled;
        }
        else if (name.Contains("Move_Infantry"))
        {
            Category = SFXCategory.Move;
            Type = SFXType.Move_Infantry;
        }
        else if (name.Contains("Move_Air"))
        {
            Category = SFXCategory.Move;
            Type = SFXType.Move_Air;
        }
        else if (name.Contains("Fire_Tank"))
        {
            Category = SFXCategory.FireExplosion;
            Type = SFXType.Fire_Tank;
        }
        else if (name.Contains("Fire_AntiTank") && !name.Contains("Fire_AntiTankHeavy"))
        {
            Category = SFXCategory.FireExplosion;
            Type = SFXType.Fire_AntiTank;
        }
        else if (name.Contains("Fire_AntiTankHeavy"))
        {
            Category = SFXCategory.FireExplosion;
            Type = SFXType.Fire_AntiTankHeavy;
        }
        else if (name.Contains("Fire_Artillery"))
        {
            Category = SFXCategory.FireExplosion;
            Type = SFXType.Fire_Artillery;
        }
        else if (name.Contains("Fire_ReconGun"))
        {
            Category = SFXCategory.FireExplosion;
            Type = SFXType.Fire_ReconGun;
        }
        else if (name.Contains("Fire_InfantryGer"))
        {
            Category = SFXCategory.FireExplosion;
            Type = SFXType.Fire_InfantryGer;
        }
        else if (name.Contains("Fire_InfantryBrit"))
        {
            Category = SFXCategory.FireExplosion;
            Type = SFXType.Fire_InfantryBrit;
        }
        else if (name.Contains("Explosion_Flak"))
        {
            Category = SFXCategory.FireExplosion;
            Type = SFXType.Explosion_Flak;
        }
        else if (name.Contains("Explosion_Artillery"))
        {
            Category = SFXCategory.FireExplosion;
            Type = SFXType.Explosion_Artillery;
        }
        else if (name.Contains("Explosion_IncomingArt"))
        {
            Category = SFXCategory.FireExplosion;
            Type = SFXType.Explosion_IncomingArt;
        }
        else if (name.Contains("Explosion_IncomingAir"))
        {
            Category = SFXCategory.FireExplosion;
            Type = SFXType.Explosion_IncomingAir;
        }

        // The source starts silent, so nothing is heard until Play or PlayOneShot raises the
        // target.
        _originalVolume = Source.volume;
        _targetVolume = 0;
        Source.volume = 0;
        // Names containing "distant" use the long-range zoom volumes and cutoff.
        if (name.Contains("distant"))
        {
            Distant = true;
        }
    }

    public void UpdateSound(Vector3 position, float distance)
    {
        if (!transform.position.Equals(position))
        {
            transform.position = position;
        }

        // adjust volume

        float targetVolume = _targetVolume * GetVolume(Distant);

        // volume fade timer

        if (Mathf.Abs(Source.volume - targetVolume) > 0.001f)
        {
            // Lerp with t = dt × 5 closes that fraction of the remaining gap each frame, so at 60
            // fps t ≈ 0.083, and a fade from 1.0 toward 0 gives about 0.917, then 0.840.
            float volumeChangeSpeed = 5f;
            Source.volume = Mathf.Lerp(Source.volume, targetVolume, Time.unscaledDeltaTime * (volumeChangeSpeed));
        }
        else if (Source.volume != targetVolume)
        {
            // Within 0.001 the volume snaps exactly to the target, so the equality tests against 0
            // below can succeed.
            Source.volume = targetVolume;
        }

        // remove sound from the active list after fade-out

        if (targetVolume == 0)
        {
            // Removal happens as soon as the target is zero, while the fade-out may still be
            // audible.
            SoundListElement soundElement = GameGlobal.Sound.ActiveSounds.Where(x => x.SObject.SoundId == SoundId).FirstOrDefault();
            if (soundElement != null)
            {
                GameGlobal.Sound.ActiveSounds.Remove(soundElement);
            }
        }

        // if the sound needs to be stopped due to distance, stop it

        if (Source.isPlaying && Category == SFXCategory.Move)
        {
            // Only movement sounds are stopped here, either once fully silent or, even at full
            // volume, when farther than the near or distant cutoff.
            if ((targetVolume == 0 && (Source.volume == 0)) || (distance > SoundManager.GetCutoff(Distant)))
            {
                UpdateSound_Stop();
            }
        }
    }

    /// <summary>
    /// Near sounds play at zoom 1 (0.7) and 2 (0.35), distant ones at zoom 3 (0.5) and 4 (0.25),
    /// and every other case gives 0, so at any zoom at most one kind is audible.
    /// </summary>
    public static float GetVolume(bool isDistant)
    {
        int zoom = GameGlobal.CameraController.CurrentZoomLevel;
        if (!isDistant)
        {
            if (zoom == 1)
            {
                return 0.7f;
            }
            else if (zoom == 2)
            {
                return 0.35f;
            }
            else if (zoom == 3 || zoom == 4)
            {
                return 0.0f;
            }
        }
        else
        {
            if (zoom == 3)
            {
                return 0.5f;
            }
            else if (zoom == 4)
            {
                return 0.25f;
            }
        }
        return 0.0f;
    }

    /// <summary>
    /// Stops immediately without fading and removes the entries from both shared lists, leaving
    /// _targetVolume unchanged.
    /// </summary>
    public void UpdateSound_Stop()
    {
        // stop sound

        Source.Stop();

        // remove from the list of global tracks

        SoundListElement soundElement = GameGlobal.Sound.ActiveSounds.Where(x => x.SObject.SoundId == SoundId).FirstOrDefault();
        if (soundElement != null)
        {
            GameGlobal.Sound.ActiveSounds.Remove(soundElement);
        }

        // remove from the list of all sounds

        soundElement = GameGlobal.Sound.AllSounds.Where(x => x.SObject.SoundId == SoundId).FirstOrDefault();
        if (soundElement != null)
        {
            GameGlobal.Sound.AllSounds.Remove(soundElement);
        }
    }

    /// <summary>
    /// With fade false the volume jumps to the original level, and otherwise UpdateSound ramps it
    /// up. A playing clip is not restarted. When both lists lack this SoundId they share one new
    /// element, whose Distance reflects the current position.
    /// </summary>
    public void Play(bool fade)
    {
        _targetVolume = _originalVolume;

        if (!fade)
        {
            Source.volume = _originalVolume;
        }

        if (!Source.isPlaying)
        {
            Source.Play();
        }
        
        SoundListElement so = new SoundListElement(this);

        // add sound to the list of global sounds on the scene

        if (GameGlobal.Sound.ActiveSounds.Where(x => x.SObject.SoundId == SoundId).Count() == 0)
        {
            GameGlobal.Sound.ActiveSounds.Add(so);
        }

        // add to the list of all global sounds including distance-sensitive ones

        if (GameGlobal.Sound.AllSounds.Where(x => x.SObject.SoundId == SoundId).Count() == 0)
        {
            GameGlobal.Sound.AllSounds.Add(so);
        }
    }

    /// <summary>
    /// The source keeps playing and stays in AllSounds, and with fade the volume reaches zero
    /// through UpdateSound, which then stops movement sounds.
    /// </summary>
    public void Stop(bool fade)
    {
        _targetVolume = 0;
        if (!fade)
        {
            Source.volume = 0;
        }

        SoundListElement soundElement = GameGlobal.Sound.ActiveSounds.Where(x => x.SObject.SoundId == SoundId).FirstOrDefault();
        if (soundElement != null)
        {
            GameGlobal.Sound.ActiveSounds.Remove(soundElement);
        }
    }

    /// <summary>
    /// Moves to the position and plays the clip once at the original volume without adding list
    /// entries.
    /// </summary>
    public void PlayOneShot(Vector3 position, string info)
    {
        if (!transform.position.Equals(position))
        {
            transform.position = position;
        }

        _targetVolume = _originalVolume;
        Source.volume = _originalVolume;
        Source.PlayOneShot(Source.clip);
    }

    /// <summary>
    /// Returns a Stack's unit name, else an AirMission's type and id separated by a space, else an
    /// empty string, which is also the result for null.
    /// </summary>
    public static string GetObjectInfo(GameObject gameObject)
    {
        if (gameObject == null)
        {
            return "";
        }

        Stack stack = gameObject.GetComponent<Stack>();
        if (stack != null)
        {
            return stack.UnitName;
        }

        AirMission am = gameObject.GetComponent<AirMission>();
        if (am != null)
        {
            return am.TypeOfMission + " " + am.AirMissionId;
        }

        return "";
    }
}

#endregion
