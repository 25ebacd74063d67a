/*
 * Plays the game's audio. This covers looping ambience chosen by weather and terrain, UI hover and
 * click sounds, and positional move, fire and explosion effects for units. Start builds eight
 * ambience loops at zero volume. Each Update pauses the listener while game speed is zero, moves
 * every tracked sound to its parent's position or stops it, and turns exactly one ambience family
 * up. PlayMove and PlayFireExplosion classify a game object into an SFXType, drop it if its
 * weighted distance is past the cutoff, and then take a free slot from fixed pools of near and
 * distant SoundObjects. This class only reads ActiveSounds and AllSounds and never adds to or
 * removes from them.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Hellmade.Sound;

public class SoundManager : MonoBehaviour
{
	public int NextSoundId = 0;
	/// <summary>
	/// Searched to find a parent's existing sound and to tell whether a pool slot is taken.
	/// PlayMove also uses it for the per-type cap of three and the total cap of six.
	/// </summary>
	public List<SoundListElement> ActiveSounds = new List<SoundListElement>();
	/// <summary>
	/// Walked backward every Update to refresh each sound's distance. Its count also lowers the
	/// ambience volume in UpdateAmbienceSound.
	/// </summary>
	public List<SoundListElement> AllSounds = new List<SoundListElement>();

	/// <summary>
	/// Looping ambience handles built in Start from the matching Ambience clips below. Near and
	/// distant versions of one family always receive the same on or off flag.
	/// </summary>
	public Audio Audio_Desert;
	public Audio Audio_Desert_Distant;
	public Audio Audio_Ocean;
	public Audio Audio_Ocean_Distant;
	public Audio Audio_Rain;
	public Audio Audio_Rain_Distant;
	public Audio Audio_Wind;
	public Audio Audio_Wind_Distant;

	[Header("Music")]
	public AudioClip Music_Menu;
	public AudioClip Music_Victory;
	public AudioClip Music_Defeat;

	/// <summary>
	/// Played through the UI mixer group at fixed volumes, with no position.
	/// </summary>
	[Header("UI")]
	public AudioClip UI_ButtonHover;
	public AudioClip UI_ButtonClick;
	public AudioClip UI_CommandClick;
	public AudioClip UI_NotificationGood;
	public AudioClip UI_NotificationBad;

	/// <summary>
	/// Source clips that Start wraps into the Audio_ fields above.
	/// </summary>
	[Header("Ambience")]
	public AudioClip Ambience_Desert;
	public AudioClip Ambience_Desert_Distant;
	public AudioClip Ambience_Ocean;
	public AudioClip Ambience_Ocean_Distant;
	public AudioClip Ambience_Rain;
	public AudioClip Ambience_Rain_Distant;
	public AudioClip Ambience_Wind;
	public AudioClip Ambience_Wind_Distant;

	/// <summary>
	/// Move pools hold three near and three distant slots per unit class. GetMoveSound hands out
	/// the first slot that is not in ActiveSounds.
	/// </summary>
	[Header("Move_Tank")]
	public SoundObject Move_Tank_1;
	public SoundObject Move_Tank_2;
	public SoundObject Move_Tank_3;
	public SoundObject Move_Tank_distant_1;
	public SoundObject Move_Tank_distant_2;
	public SoundObject Move_Tank_distant_3;

	[Header("Move_Wheeled")]
	public SoundObject Move_Wheeled_1;
	public SoundObject Move_Wheeled_2;
	public SoundObject Move_Wheeled_3;
	public SoundObject Move_Wheeled_distant_1;
	public SoundObject Move_Wheeled_distant_2;
	public SoundObject Move_Wheeled_distant_3;

	[Header("Move_Infantry")]
	public SoundObject Move_Infantry_1;
	public SoundObject Move_Infantry_2;
	public SoundObject Move_Infantry_3;
	public SoundObject Move_Infantry_distant_1;
	public SoundObject Move_Infantry_distant_2;
	public SoundObject Move_Infantry_distant_3;

	[Header("Move_Air")]
	public SoundObject Move_Air_1;
	public SoundObject Move_Air_2;
	public SoundObject Move_Air_3;
	public SoundObject Move_Air_distant_1;
	public SoundObject Move_Air_distant_2;
	public SoundObject Move_Air_distant_3;

	/// <summary>
	/// Fire and explosion pools are indexed 1 to 3 by GetFireExplosionSound2. A slot counts as free
	/// when its AudioSource is not playing.
	/// </summary>
	[Header("Fire_Tank")]
	public SoundObject Fire_Tank_1;
	public SoundObject Fire_Tank_2;
	public SoundObject Fire_Tank_3;
	public SoundObject Fire_Tank_distant_1;
	public SoundObject Fire_Tank_distant_2;
	public SoundObject Fire_Tank_distant_3;

	[Header("Fire_AntiTank")]
	public SoundObject Fire_AntiTank_1;
	public SoundObject Fire_AntiTank_2;
	public SoundObject Fire_AntiTank_3;
	public SoundObject Fire_AntiTank_distant_1;
	public SoundObject Fire_AntiTank_distant_2;
	public SoundObject Fire_AntiTank_distant_3;

	[Header("Fire_AntiTankHeavy")]
	public SoundObject Fire_AntiTankHeavy_1;
	public SoundObject Fire_AntiTankHeavy_2;
	public SoundObject Fire_AntiTankHeavy_3;
	public SoundObject Fire_AntiTankHeavy_distant_1;
	public SoundObject Fire_AntiTankHeavy_distant_2;
	public SoundObject Fire_AntiTankHeavy_distant_3;

	[Header("Fire_Artillery")]
	public SoundObject Fire_Artillery_1;
	public SoundObject Fire_Artillery_2;
	public SoundObject Fire_Artillery_3;
	public SoundObject Fire_Artillery_distant_1;
	public SoundObject Fire_Artillery_distant_2;
	public SoundObject Fire_Artillery_distant_3;

	[Header("Fire_ReconGun")]
	public SoundObject Fire_ReconGun_1;
	public SoundObject Fire_ReconGun_2;
	public SoundObject Fire_ReconGun_3;
	public SoundObject Fire_ReconGun_distant_1;
	public SoundObject Fire_ReconGun_distant_2;
	public SoundObject Fire_ReconGun_distant_3;

	[Header("Fire_InfantryGer")]
	public SoundObject Fire_InfantryGer_1;
	public SoundObject Fire_InfantryGer_2;
	public SoundObject Fire_InfantryGer_3;
	public SoundObject Fire_InfantryGer_distant_1;
	public SoundObject Fire_InfantryGer_distant_2;
	public SoundObject Fire_InfantryGer_distant_3;

	[Header("Fire_InfantryBrit")]
	public SoundObject Fire_InfantryBrit_1;
	public SoundObject Fire_InfantryBrit_2;
	public SoundObject Fire_InfantryBrit_3;
	public SoundObject Fire_InfantryBrit_distant_1;
	public SoundObject Fire_InfantryBrit_distant_2;
	public SoundObject Fire_InfantryBrit_distant_3;

	[Header("Explosion_Artillery")]
	public SoundObject Explosion_Artillery_1;
	public SoundObject Explosion_Artillery_2;
	public SoundObject Explosion_Artillery_3;
	public SoundObject Explosion_Artillery_distant_1;
	public SoundObject Explosion_Artillery_distant_2;
	public SoundObject Explosion_Artillery_distant_3;

	[Header("Explosion_Flak")]
	public SoundObject Explosion_Flak_1;
	public SoundObject Explosion_Flak_2;
	public SoundObject Explosion_Flak_3;
	public SoundObject Explosion_Flak_distant_1;
	public SoundObject Explosion_Flak_distant_2;
	public SoundObject Explosion_Flak_distant_3;

	/// <summary>
	/// Incoming effects have a single near object and a single distant object, so the pool index is
	/// ignored for them.
	/// </summary>
	[Header("Explosion_Incoming")]
	public SoundObject Explosion_IncomingArt;
	public SoundObject Explosion_IncomingArt_distant;
	public SoundObject Explosion_IncomingAir;
	public SoundObject Explosion_IncomingAir_distant;

	/// <summary>
	/// Every loop starts at volume 0, so nothing is heard until UpdateAmbienceSound gives it a
	/// volume and starts it.
	/// </summary>
	void Start()
	{
		Audio_Desert = EazySoundManager.PrepareAudio(AudioType.Sound, Ambience_Desert, 0.0f, GameGlobal.AudioMixerGroup_SFX, true, false, 1, 1);
		Audio_Desert_Distant = EazySoundManager.PrepareAudio(AudioType.Sound, Ambience_Desert_Distant, 0.0f, GameGlobal.AudioMixerGroup_SFX, true, false, 1, 1);
		Audio_Ocean = EazySoundManager.PrepareAudio(AudioType.Sound, Ambience_Ocean, 0.0f, GameGlobal.AudioMixerGroup_SFX, true, false, 1, 1);
		Audio_Ocean_Distant = EazySoundManager.PrepareAudio(AudioType.Sound, Ambience_Ocean_Distant, 0.0f, GameGlobal.AudioMixerGroup_SFX, true, false, 1, 1);
		Audio_Rain = EazySoundManager.PrepareAudio(AudioType.Sound, Ambience_Rain, 0.0f, GameGlobal.AudioMixerGroup_SFX, true, false, 1, 1);
		Audio_Rain_Distant = EazySoundManager.PrepareAudio(AudioType.Sound, Ambience_Rain_Distant, 0.0f, GameGlobal.AudioMixerGroup_SFX, true, false, 1, 1);
		Audio_Wind = EazySoundManager.PrepareAudio(AudioType.Sound, Ambience_Wind, 0.0f, GameGlobal.AudioMixerGroup_SFX, true, false, 1, 1);
		Audio_Wind_Distant = EazySoundManager.PrepareAudio(AudioType.Sound, Ambience_Wind_Distant, 0.0f, GameGlobal.AudioMixerGroup_SFX, true, false, 1, 1);
	}

	void Update()
	{
		// Pausing the AudioListener silences all audio while the game is stopped. The Play and
		// Stop methods also return early while it is paused.
		if (ScenarioData.GameSpeed == 0)
		{
			AudioListener.pause = true;
		}
		else
		{
			AudioListener.pause = false;
		}

		// Iterating from the end keeps the index valid even if stopping a sound takes it out of
		// AllSounds.
		for (int i = AllSounds.Count - 1; i >= 0; i--)
		{
			SoundListElement element = AllSounds[i];

			// A sound follows its parent only while the parent object exists and its stack or air
			// mission still has units. Otherwise it is told to stop.
			if (element.SObject.ParentObject != null &&
				((element.SObject.ParentStack != null && element.SObject.ParentStack.UnitCount > 0) ||
				(element.SObject.ParentAirMission != null && element.SObject.ParentAirMission.AirUnitCount > 0)))
			{
				// The distance is recomputed every frame, because the camera and the parent both
				// move. PlayMove compares these stored distances when a cap is reached.
				element.Distance = GetSoundDistance(element.SObject.Type, element.SObject.ParentObject.transform.position);

				element.SObject.UpdateSound(element.SObject.ParentObject.transform.position, element.Distance);
			}
			else
			{
				element.SObject.UpdateSound_Stop();
			}
		}

		// Ambience runs only while the in-game view is active and a camera exists. In any other
		// state all eight loops are cut at once.
		if (GameGlobal.InGame.activeSelf && GameGlobal.Camera != null)
		{
			HexMap.HexCoordinates hex = Util.Hex(GameGlobal.Camera.transform.position);
			HexMap.ScriptableHexTile tile = GameGlobal.LandMap.GetTileAt(hex);

			// Weather overrides terrain, and exactly one family is active. Rain selects rain,
			// sandstorm selects wind, otherwise a tile whose name contains "Sea" selects ocean,
			// and anything else selects desert. A null tile counts as desert.
			bool isRainy = ScenarioData.ScenarioWeatherToday == WeatherType.Rainstorm;
			bool isSandy = ScenarioData.ScenarioWeatherToday == WeatherType.Sandstorm;

			bool activeOcean = !isRainy && !isSandy && tile != null && tile.name.Contains("Sea");
			bool activeDesert = !isRainy && !isSandy && !activeOcean;

			// The second argument picks the near or distant volume from SoundObject.GetVolume. The
			// third argument zeroes every family except the active one.
			UpdateAmbienceSound(Audio_Ocean, false, activeOcean);
			UpdateAmbienceSound(Audio_Ocean_Distant, true, activeOcean);
			UpdateAmbienceSound(Audio_Desert, false, activeDesert);
			UpdateAmbienceSound(Audio_Desert_Distant, true, activeDesert);
			UpdateAmbienceSound(Audio_Rain, false, isRainy);
			UpdateAmbienceSound(Audio_Rain_Distant, true, isRainy);
			UpdateAmbienceSound(Audio_Wind, false, isSandy);
			UpdateAmbienceSound(Audio_Wind_Distant, true, isSandy);
		}
		else
		{
			Audio_Ocean.StopNow();
			Audio_Ocean_Distant.StopNow();
			Audio_Desert.StopNow();
			Audio_Desert_Distant.StopNow();
			Audio_Rain.StopNow();
			Audio_Rain_Distant.StopNow();
			Audio_Wind.StopNow();
			Audio_Wind_Distant.StopNow();
		}
	}

	/// <summary>
	/// Sets an ambience loop's volume and starts or stops the loop. Its volume is a dampening
	/// factor times SoundObject.GetVolume(isDistant), and the factor falls as more sounds are
	/// tracked. For example, with two entries in AllSounds and GetVolume returning 0.8, the volume
	/// is 0.1 × 0.8 = 0.08.
	/// </summary>
	private void UpdateAmbienceSound(Audio audio, bool isDistant, bool active)
	{
		float soundDampen = 0.5f;

		if (AllSounds.Count == 1)
		{
			soundDampen = 0.25f;
		}
		else if (AllSounds.Count == 2)
		{
			soundDampen = 0.1f;
		}
		else if (AllSounds.Count >= 3)
		{
			// With three or more tracked sounds the ambience volume is 0, so the playing loop
			// stops and is not restarted until the count drops.
			soundDampen = 0.0f;
		}

		float volume = soundDampen * SoundObject.GetVolume(isDistant);

		// Inactive families get volume 0 instead of being stopped here, so the stop check below
		// decides when they actually end.
		if (!active)
		{
			volume = 0.0f;
		}

		audio.SetVolume(volume);

		if (audio.IsPlaying)
		{
			// A loop stops if play leaves battle, the game is paused, or both the requested volume
			// and the current Volume are zero. Checking the current Volume as well keeps a loop
			// that has not yet dropped to zero playing.
			if (!GameGlobal.InGame.activeSelf ||
				GameGlobal.State != GameState.Battle ||
				ScenarioData.GameSpeed == 0 ||
				(volume == 0.0f && audio.Volume == 0.0f))
			{
				audio.StopNow();
			}
		}
		else
		{
			// A loop starts only in a running battle with the in-game view active and a volume
			// above zero, which mirrors the stop conditions.
			if (GameGlobal.InGame.activeSelf &&
				GameGlobal.State == GameState.Battle &&
				ScenarioData.GameSpeed > 0 &&
				volume > 0.0f)
			{
				audio.Play();
			}
		}
	}

	/// <summary>
	/// Hooks UI sounds onto every Button and Toggle under the given transform. Each call appends
	/// new trigger entries, so running it twice on the same hierarchy plays every sound twice.
	/// </summary>
	public void InitializeUISounds(Transform transform)
	{
		// Passing true includes buttons on inactive objects, so panels that are hidden at setup
		// still get sounds.
		Button[] buttons = transform.GetComponentsInChildren<Button>(true);

		for (int i = 0; i < buttons.Length; i++)
		{
			Button button = buttons[i];

			EventTrigger trigger_Hover = button.gameObject.GetComponent<EventTrigger>();

			// An EventTrigger already on the button is reused, so its existing entries are kept
			// alongside the new ones.
			if (trigger_Hover == null)
			{
				trigger_Hover = button.gameObject.AddComponent<EventTrigger>();
			}

			EventTrigger.Entry eventHover_PointerEnter = new EventTrigger.Entry();
			eventHover_PointerEnter.eventID = EventTriggerType.PointerEnter;
			// Button is declared inside the loop, so each lambda captures its own button and not
			// the last one in the array.
			eventHover_PointerEnter.callback.AddListener((eventData) => { PlayButtonHover(button); });
			trigger_Hover.triggers.Add(eventHover_PointerEnter);

			EventTrigger.Entry eventClick_PointerClick = new EventTrigger.Entry();
			eventClick_PointerClick.eventID = EventTriggerType.PointerClick;
			eventClick_PointerClick.callback.AddListener((eventData) => { PlayButtonClick(button); });
			trigger_Hover.triggers.Add(eventClick_PointerClick);
		}

		// Toggles are gathered without includeInactive, so only toggles on active objects are
		// hooked. Each toggle always gets a newly added EventTrigger and a click entry only, with
		// no hover sound.
		Toggle[] toggles = transform.GetComponentsInChildren<Toggle>();

		for (int i = 0; i < toggles.Length; i++)
		{
			Toggle toggle = toggles[i];

			EventTrigger trigger_Click = toggle.gameObject.AddComponent<EventTrigger>();

			EventTrigger.Entry eventClick_PointerClick = new EventTrigger.Entry();
			eventClick_PointerClick.eventID = EventTriggerType.PointerClick;
			eventClick_PointerClick.callback.AddListener((eventData) => { PlayButtonClick(toggle); });
			trigger_Click.triggers.Add(eventClick_PointerClick);
		}
	}

	/// <summary>
	/// Hover sound, skipped for a Button or Toggle that is not interactable. A null or any other
	/// kind of object always plays.
	/// </summary>
	public void PlayButtonHover(Object obj = null)
	{
		if ((obj is Button && !(obj as Button).interactable) ||
			(obj is Toggle && !(obj as Toggle).interactable))
		{
			return;
		}

		EazySoundManager.PlayUISound(UI_ButtonHover, 0.3f, GameGlobal.AudioMixerGroup_UI);
	}

	/// <summary>
	/// Click sound at volume 0.85, using the same interactable check as hover.
	/// </summary>
	public void PlayButtonClick(Object obj)
	{
		if ((obj is Button && !(obj as Button).interactable) ||
			(obj is Toggle && !(obj as Toggle).interactable))
		{
			return;
		}

		EazySoundManager.PlayUISound(UI_ButtonClick, 0.85f, GameGlobal.AudioMixerGroup_UI);
	}

	/// <summary>
	/// Command click at volume 0.4, using the same interactable check.
	/// </summary>
	public void PlayCommandClick(Object obj)
	{
		if ((obj is Button && !(obj as Button).interactable) ||
			(obj is Toggle && !(obj as Toggle).interactable))
		{
			return;
		}

		EazySoundManager.PlayUISound(UI_CommandClick, 0.4f, GameGlobal.AudioMixerGroup_UI);
	}

	/// <summary>
	/// The flag picks the good or bad notification clip. No object check is made.
	/// </summary>
	public void PlayNotification(bool isGood)
	{
		EazySoundManager.PlayUISound(isGood ? UI_NotificationGood : UI_NotificationBad, 0.2f, GameGlobal.AudioMixerGroup_UI);
	}

	/// <summary>
	/// Starts or retargets a looping move sound for a unit. The checks run in this order: the
	/// parent has no sound yet in the current near or distant mode, the object maps to a move type,
	/// and its weighted distance is within the cutoff (6 near, 12 distant). Then the per-type cap
	/// of three and the total cap of six are applied, and finally a free pool slot is taken.
	/// </summary>
	public void PlayMove(GameObject parentObject, Stack parentStack, AirMission parentAirMission = null)
	{
		if (AudioListener.pause)
		{
			return;
		}

		// If this parent already has a sound in the current distance mode, nothing is done, which
		// prevents stacking.
		SoundListElement activeSound = GetActiveSound(parentObject, CameraController.IsSoundDistant);

		if (activeSound != null)
		{
			return;
		}

		SFXType? sfxType = GetSFXType(SFXCategory.Move, parentObject, null);

		if (sfxType == null)
		{
			return;
		}

		float distance = GetSoundDistance((SFXType)sfxType, parentObject.transform.position);

		if (distance > GetCutoff(CameraController.IsSoundDistant))
		{
			return;
		}

		// At three sounds of this type, the farthest one that is farther than the new sound is
		// moved onto the new parent, and nothing else is started. For example, a new tank at 4
		// with active tanks at 3, 5 and 7 takes over the one at 7. If all three are nearer, the
		// request is dropped.
		if (ActiveSounds.Where(x => x.SObject.Type == sfxType).Count() >= 3)
		{
			List<SoundListElement> elements = ActiveSounds.Where(x => x.SObject.Type == sfxType && x.Distance > distance).OrderByDescending(x => x.Distance).ToList();

			if (elements.Count > 0)
			{
				UpdateElementSound(elements[0], elements[0].SObject, parentObject, parentStack, parentAirMission);
			}
			return;
		}

		// At six active sounds in total, a farther sound of the same type is taken over first.
		// Otherwise the farthest farther sound of another type is stopped to make room and
		// execution continues. If every active sound is nearer, the request is dropped.
		if (ActiveSounds.Count >= 6)
		{
			List<SoundListElement> elements = ActiveSounds.Where(x => x.SObject.Type == sfxType && x.Distance > distance).OrderByDescending(x => x.Distance).ToList();

			if (elements.Count > 0)
			{
				UpdateElementSound(elements[0], elements[0].SObject, parentObject, parentStack, parentAirMission);
				return;
			}
			else
			{
				elements = ActiveSounds.Where(x => x.SObject.Type != sfxType && x.Distance > distance).OrderByDescending(x => x.Distance).ToList();

				if (elements.Count > 0)
				{
					elements[0].SObject.Stop(true);
				}
				else
				{
					return;
				}
			}
		}

		// GetMoveSound can still return null when the pool for this near or distant mode is full,
		// and then nothing plays.
		SoundObject soundObject = GetMoveSound((SFXType)sfxType, CameraController.IsSoundDistant);

		if (soundObject != null)
		{
			UpdateElementSound(null, soundObject, parentObject, parentStack, parentAirMission);

			soundObject.Play(true);
		}
	}

	/// <summary>
	/// Rebinds a pooled SoundObject to a new parent and zeroes its AudioSource volume so it starts
	/// silent at the new location. An existing element's stored distance is refreshed so later cap
	/// comparisons use the new parent.
	/// </summary>
	private void UpdateElementSound(SoundListElement element, SoundObject soundObject, GameObject parentObject, Stack parentStack, AirMission parentAirMission)
	{
		soundObject.ParentObject = parentObject;
		soundObject.ParentStack = parentStack;
		soundObject.ParentAirMission = parentAirMission;

		soundObject.Source.volume = 0.0f;

		if (element != null)
		{
			// This reads the ParentObject just assigned above, so parentObject must not be null
			// when an element is passed.
			element.Distance = GetSoundDistance(soundObject.Type, soundObject.ParentObject.transform.position);
		}
	}

	/// <summary>
	/// Returns the first of the three slots for the move type and distance mode that is not in
	/// ActiveSounds. It returns null when all three are taken.
	/// </summary>
	private SoundObject GetMoveSound(SFXType sfxType, bool distant)
	{
		if (sfxType == SFXType.Move_Tank)
		{
			if (!distant)
			{
				if (!IsSoundActive(Move_Tank_1))
				{
					return Move_Tank_1;
				}
				if (!IsSoundActive(Move_Tank_2))
				{
					return Move_Tank_2;
				}
				if (!IsSoundActive(Move_Tank_3))
				{
					return Move_Tank_3;
				}
				return null;
			}
			else
			{
				if (!IsSoundActive(Move_Tank_distant_1))
				{
					return Move_Tank_distant_1;
				}
				if (!IsSoundActive(Move_Tank_distant_2))
				{
					return Move_Tank_distant_2;
				}
				if (!IsSoundActive(Move_Tank_distant_3))
				{
					return Move_Tank_distant_3;
				}
				return null;
			}
		}
		else if (sfxType == SFXType.Move_Wheeled)
		{
			if (!distant)
			{
				if (!IsSoundActive(Move_Wheeled_1))
				{
					return Move_Wheeled_1;
				}
				if (!IsSoundActive(Move_Wheeled_2))
				{
					return Move_Wheeled_2;
				}
				if (!IsSoundActive(Move_Wheeled_3))
				{
					return Move_Wheeled_3;
				}
				return null;
			}
			else
			{
				if (!IsSoundActive(Move_Wheeled_distant_1))
				{
					return Move_Wheeled_distant_1;
				}
				if (!IsSoundActive(Move_Wheeled_distant_2))
				{
					return Move_Wheeled_distant_2;
				}
				if (!IsSoundActive(Move_Wheeled_distant_3))
				{
					return Move_Wheeled_distant_3;
				}
				return null;
			}
		}
		else if (sfxType == SFXType.Move_Infantry)
		{
			if (!distant)
			{
				if (!IsSoundActive(Move_Infantry_1))
				{
					return Move_Infantry_1;
				}
				if (!IsSoundActive(Move_Infantry_2))
				{
					return Move_Infantry_2;
				}
				if (!IsSoundActive(Move_Infantry_3))
				{
					return Move_Infantry_3;
				}
				return null;
			}
			else
			{
				if (!IsSoundActive(Move_Infantry_distant_1))
				{
					return Move_Infantry_distant_1;
				}
				if (!IsSoundActive(Move_Infantry_distant_2))
				{
					return Move_Infantry_distant_2;
				}
				if (!IsSoundActive(Move_Infantry_distant_3))
				{
					return Move_Infantry_distant_3;
				}
				return null;
			}
		}
		else if (sfxType == SFXType.Move_Air)
		{
			if (!distant)
			{
				if (!IsSoundActive(Move_Air_1))
				{
					return Move_Air_1;
				}
				if (!IsSoundActive(Move_Air_2))
				{
					return Move_Air_2;
				}
				if (!IsSoundActive(Move_Air_3))
				{
					return Move_Air_3;
				}
				return null;
			}
			else
			{
				if (!IsSoundActive(Move_Air_distant_1))
				{
					return Move_Air_distant_1;
				}
				if (!IsSoundActive(Move_Air_distant_2))
				{
					return Move_Air_distant_2;
				}
				if (!IsSoundActive(Move_Air_distant_3))
				{
					return Move_Air_distant_3;
				}
				return null;
			}
		}
		// Fire and explosion types have no move pool and end here.
		return null;
	}

	/// <summary>
	/// Stops the looping move sound for a parent. A null distance argument matches the near and the
	/// distant mode alike, but only the first match in ActiveSounds is stopped.
	/// </summary>
	public void StopMove(GameObject parentObject)
	{
		if (AudioListener.pause)
		{
			return;
		}

		SoundListElement element = GetActiveSound(parentObject, null);

		if (element != null)
		{
			element.SObject.Stop(true);
			return;
		}
	}

	/// <summary>
	/// Plays a one-shot fire or explosion sound at the object's position. Unlike PlayMove there is
	/// no per-type or total cap, and the only limit is a free slot in the three-slot pool.
	/// </summary>
	public void PlayFireExplosion(GameObject parentObject, ExplosionType? typeOfIncoming = null)
	{
		if (AudioListener.pause)
		{
			return;
		}

		SFXType? sfxType = GetSFXType(SFXCategory.FireExplosion, parentObject, typeOfIncoming);

		if (sfxType == null)
		{
			return;
		}

		float distance = GetSoundDistance((SFXType)sfxType, parentObject.transform.position);

		if (distance > GetCutoff(CameraController.IsSoundDistant))
		{
			return;
		}

		// This returns null when every slot for the type is still playing, and then the effect is
		// silently skipped.
		SoundObject soundObject = GetFireExplosionSound((SFXType)sfxType, CameraController.IsSoundDistant);

		if (soundObject != null)
		{
			soundObject.PlayOneShot(parentObject.transform.position, soundObject.name);
		}
	}

	/// <summary>
	/// Picks a pool slot whose AudioSource is not playing. It starts from a random index and wraps
	/// around the three indices. The integer Random.Range excludes its upper bound, so the start is
	/// 1, 2 or 3. A start of 2 tries 2, 3 and then 1.
	/// </summary>
	private SoundObject GetFireExplosionSound(SFXType sfxType, bool distant)
	{
		SoundObject soundObject = null;

		int sfx = Random.Range(1, 4);

		for (int i = 0; i < 3; i++)
		{
			if (i > 0)
			{
				sfx++;
			}
			if (sfx > 3)
			{
				sfx = 1;
			}

			soundObject = GetFireExplosionSound2(sfxType, distant, sfx);

			// This relies on sfxType being a fire or explosion type, which GetSFXType with the
			// FireExplosion category always gives. For incoming types all three tries check the
			// same object.
			if (!soundObject.Source.isPlaying)
			{
				return soundObject;
			}
		}

		return null;
	}

	/// <summary>
	/// Maps a fire or explosion type, a distance mode and an index from 1 to 3 to its field. Any
	/// other index returns null, and incoming types ignore the index.
	/// </summary>
	private SoundObject GetFireExplosionSound2(SFXType sfxType, bool distant, int index)
	{
		if (sfxType == SFXType.Fire_Tank)
		{
			if (!distant)
			{
				if (index == 1)
				{
					return Fire_Tank_1;
				}
				else if (index == 2)
				{
					return Fire_Tank_2;
				}
				else if (index == 3)
				{
					return Fire_Tank_3;
				}
				return null;
			}
			else
			{
				if (index == 1)
				{
					return Fire_Tank_distant_1;
				}
				else if (index == 2)
				{
					return Fire_Tank_distant_2;
				}
				else if (index == 3)
				{
					return Fire_Tank_distant_3;
				}
				return null;
			}
		}
		else if (sfxType == SFXType.Fire_AntiTank)
		{
			if (!distant)
			{
				if (index == 1)
				{
					return Fire_AntiTank_1;
				}
				else if (index == 2)
				{
					return Fire_AntiTank_2;
				}
				else if (index == 3)
				{
					return Fire_AntiTank_3;
				}
				return null;
			}
			else
			{
				if (index == 1)
				{
					return Fire_AntiTank_distant_1;
				}
				else if (index == 2)
				{
					return Fire_AntiTank_distant_2;
				}
				else if (index == 3)
				{
					return Fire_AntiTank_distant_3;
				}
				return null;
			}
		}
		else if (sfxType == SFXType.Fire_AntiTankHeavy)
		{
			if (!distant)
			{
				if (index == 1)
				{
					return Fire_AntiTankHeavy_1;
				}
				else if (index == 2)
				{
					return Fire_AntiTankHeavy_2;
				}
				else if (index == 3)
				{
					return Fire_AntiTankHeavy_3;
				}
				return null;
			}
			else
			{
				if (index == 1)
				{
					return Fire_AntiTankHeavy_distant_1;
				}
				else if (index == 2)
				{
					return Fire_AntiTankHeavy_distant_2;
				}
				else if (index == 3)
				{
					return Fire_AntiTankHeavy_distant_3;
				}
				return null;
			}
		}
		else if (sfxType == SFXType.Fire_Artillery)
		{
			if (!distant)
			{
				if (index == 1)
				{
					return Fire_Artillery_1;
				}
				else if (index == 2)
				{
					return Fire_Artillery_2;
				}
				else if (index == 3)
				{
					return Fire_Artillery_3;
				}
				return null;
			}
			else
			{
				if (index == 1)
				{
					return Fire_Artillery_distant_1;
				}
				else if (index == 2)
				{
					return Fire_Artillery_distant_2;
				}
				else if (index == 3)
				{
					return Fire_Artillery_distant_3;
				}
				return null;
			}
		}
		else if (sfxType == SFXType.Fire_ReconGun)
		{
			if (!distant)
			{
				if (index == 1)
				{
					return Fire_ReconGun_1;
				}
				else if (index == 2)
				{
					return Fire_ReconGun_2;
				}
				else if (index == 3)
				{
					return Fire_ReconGun_3;
				}
				return null;
			}
			else
			{
				if (index == 1)
				{
					return Fire_ReconGun_distant_1;
				}
				else if (index == 2)
				{
					return Fire_ReconGun_distant_2;
				}
				else if (index == 3)
				{
					return Fire_ReconGun_distant_3;
				}
				return null;
			}
		}
		else if (sfxType == SFXType.Fire_InfantryGer)
		{
			if (!distant)
			{
				if (index == 1)
				{
					return Fire_InfantryGer_1;
				}
				else if (index == 2)
				{
					return Fire_InfantryGer_2;
				}
				else if (index == 3)
				{
					return Fire_InfantryGer_3;
				}
				return null;
			}
			else
			{
				if (index == 1)
				{
					return Fire_InfantryGer_distant_1;
				}
				else if (index == 2)
				{
					return Fire_InfantryGer_distant_2;
				}
				else if (index == 3)
				{
					return Fire_InfantryGer_distant_3;
				}
				return null;
			}
		}
		else if (sfxType == SFXType.Fire_InfantryBrit)
		{
			if (!distant)
			{
				if (index == 1)
				{
					return Fire_InfantryBrit_1;
				}
				else if (index == 2)
				{
					return Fire_InfantryBrit_2;
				}
				else if (index == 3)
				{
					return Fire_InfantryBrit_3;
				}
				return null;
			}
			else
			{
				if (index == 1)
				{
					return Fire_InfantryBrit_distant_1;
				}
				else if (index == 2)
				{
					return Fire_InfantryBrit_distant_2;
				}
				else if (index == 3)
				{
					return Fire_InfantryBrit_distant_3;
				}
				return null;
			}
		}
		else if (sfxType == SFXType.Explosion_Artillery)
		{
			if (!distant)
			{
				if (index == 1)
				{
					return Explosion_Artillery_1;
				}
				else if (index == 2)
				{
					return Explosion_Artillery_2;
				}
				else if (index == 3)
				{
					return Explosion_Artillery_3;
				}
				return null;
			}
			else
			{
				if (index == 1)
				{
					return Explosion_Artillery_distant_1;
				}
				else if (index == 2)
				{
					return Explosion_Artillery_distant_2;
				}
				else if (index == 3)
				{
					return Explosion_Artillery_distant_3;
				}
				return null;
			}
		}
		else if (sfxType == SFXType.Explosion_Flak)
		{
			if (!distant)
			{
				if (index == 1)
				{
					return Explosion_Flak_1;
				}
				else if (index == 2)
				{
					return Explosion_Flak_2;
				}
				else if (index == 3)
				{
					return Explosion_Flak_3;
				}
				return null;
			}
			else
			{
				if (index == 1)
				{
					return Explosion_Flak_distant_1;
				}
				else if (index == 2)
				{
					return Explosion_Flak_distant_2;
				}
				else if (index == 3)
				{
					return Explosion_Flak_distant_3;
				}
				return null;
			}
		}
		else if (sfxType == SFXType.Explosion_IncomingArt)
		{
			if (!distant)
			{
				return Explosion_IncomingArt;
			}
			else
			{
				return Explosion_IncomingArt_distant;
			}
		}
		else if (sfxType == SFXType.Explosion_IncomingAir)
		{
			if (!distant)
			{
				return Explosion_IncomingAir;
			}
			else
			{
				return Explosion_IncomingAir_distant;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first element in ActiveSounds bound to this parent. A null distant matches
	/// either mode; otherwise the element's Distant flag must be equal.
	/// </summary>
	private SoundListElement GetActiveSound(GameObject parentObject, bool? distant)
	{
		foreach (SoundListElement element in ActiveSounds)
		{
			if (element.SObject.ParentObject == parentObject)
			{
				if (distant == null || element.SObject.Distant == distant)
				{
					return element;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// A linear scan by reference that tells whether a pool slot is currently in ActiveSounds.
	/// </summary>
	private bool IsSoundActive(SoundObject soundObject)
	{
		foreach (SoundListElement element in ActiveSounds)
		{
			if (element.SObject == soundObject)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Camera distance divided by a per-type factor, so louder sounds count as nearer and pass the
	/// cutoff from farther away. For example, a tank 7.2 units away gives 7.2 / 1.2 = 6.0, which is
	/// not above the near cutoff of 6 and so is heard. Incoming types are not listed and keep the
	/// raw distance. GameGlobal.Camera must exist.
	/// </summary>
	public static float GetSoundDistance(SFXType soundObjectType, Vector3 position)
	{
		float distance = Util.Distance(position, GameGlobal.Camera.transform.position);

		if (soundObjectType == SFXType.Move_Infantry) { distance /= 1.0f; }
		else if (soundObjectType == SFXType.Move_Wheeled) { distance /= 1.10f; }
		else if (soundObjectType == SFXType.Move_Tank) { distance /= 1.20f; }
		else if (soundObjectType == SFXType.Move_Air) { distance /= 1.20f; }
		else if (soundObjectType == SFXType.Fire_Tank) { distance /= 1.20f; }
		else if (soundObjectType == SFXType.Fire_AntiTank) { distance /= 1.20f; }
		else if (soundObjectType == SFXType.Fire_AntiTankHeavy) { distance /= 1.20f; }
		else if (soundObjectType == SFXType.Fire_Artillery) { distance /= 1.20f; }
		else if (soundObjectType == SFXType.Fire_ReconGun) { distance /= 1.10f; }
		else if (soundObjectType == SFXType.Fire_InfantryGer) { distance /= 1.00f; }
		else if (soundObjectType == SFXType.Fire_InfantryBrit) { distance /= 1.00f; }
		else if (soundObjectType == SFXType.Explosion_Flak) { distance /= 1.20f; }
		else if (soundObjectType == SFXType.Explosion_Artillery) { distance /= 1.20f; }

		return distance;
	}

	/// <summary>
	/// Classifies a game object by its components. The else-if chain checks a Stack for move, an
	/// AirMission for move, a UnitModel for fire, ExplosionFlak, and then Explosion, and the first
	/// branch whose component and category both match decides the result. It returns null when
	/// nothing matches, including a stack that has none of the listed unit kinds.
	/// </summary>
	private SFXType? GetSFXType(SFXCategory sfxCategory, GameObject go, ExplosionType? typeOfIncoming)
	{
		Stack stack = go.GetComponent<Stack>();
		AirMission airMission = go.GetComponent<AirMission>();
		UnitModel unitModel = go.GetComponent<UnitModel>();
		ExplosionFlak explosionFlak = go.GetComponent<ExplosionFlak>();
		Explosion explosion = go.GetComponent<Explosion>();

		if (stack != null && sfxCategory == SFXCategory.Move)
		{
			// Tank takes priority over wheeled, and wheeled over infantry, so a mixed stack sounds
			// like its heaviest member.
			if (stack.HasTank())
			{
				return SFXType.Move_Tank;
			}
			else if (stack.HasAntiTank() || stack.HasArtillery() || stack.HasRecon())
			{
				return SFXType.Move_Wheeled;
			}
			else if (stack.HasInfantry())
			{
				return SFXType.Move_Infantry;
			}
		}
		else if (airMission != null && sfxCategory == SFXCategory.Move)
		{
			return SFXType.Move_Air;
		}
		else if (unitModel != null && sfxCategory == SFXCategory.FireExplosion)
		{
			string modelName = unitModel.name;

			// A name containing "AntiTank" also contains "TankG", "TankI" or "TankB", so it is
			// excluded here and reaches the anti-tank branch. "AntiTankHvyG" matches neither of
			// these patterns and falls through to the heavy branch.
			if ((modelName.Contains("TankG") || modelName.Contains("TankI") || modelName.Contains("TankB")) && !modelName.Contains("AntiTank"))
			{
				return SFXType.Fire_Tank;
			}
			else if (modelName.Contains("AntiTankG") || modelName.Contains("AntiTankI") || modelName.Contains("AntiTankB"))
			{
				return SFXType.Fire_AntiTank;
			}
			else if (modelName.Contains("AntiTankHvyG"))
			{
				return SFXType.Fire_AntiTankHeavy;
			}
			else if (modelName.Contains("ArtilleryG") || modelName.Contains("ArtilleryI") || modelName.Contains("ArtilleryB"))
			{
				return SFXType.Fire_Artillery;
			}
			else if (modelName.Contains("ReconG") || modelName.Contains("ReconI") || modelName.Contains("ReconB"))
			{
				return SFXType.Fire_ReconGun;
			}
			else if (modelName.Contains("InfantryG") || modelName.Contains("InfantryI"))
			{
				return SFXType.Fire_InfantryGer;
			}
			else if (modelName.Contains("InfantryB"))
			{
				return SFXType.Fire_InfantryBrit;
			}
		}
		else if (explosionFlak != null && sfxCategory == SFXCategory.FireExplosion)
		{
			return SFXType.Explosion_Flak;
		}
		else if (explosion != null && sfxCategory == SFXCategory.FireExplosion)
		{
			// A null incoming type means an ordinary impact and plays the artillery explosion. Any
			// ExplosionType value other than Artillery or Air returns null.
			if (typeOfIncoming == null)
			{
				return SFXType.Explosion_Artillery;
			}
			else if (typeOfIncoming == ExplosionType.Artillery)
			{
				return SFXType.Explosion_IncomingArt;
			}
			else if (typeOfIncoming == ExplosionType.Air)
			{
				return SFXType.Explosion_IncomingAir;
			}
		}
		return null;
	}

	/// <summary>
	/// The limit that the weighted distance from GetSoundDistance must not exceed. The distant mode
	/// allows twice the range.
	/// </summary>
	public static float GetCutoff(bool distant)
	{
		return distant ? 12.0f : 6.0f;
	}

	/// <summary>
	/// The first interval is uniform between 3 and 15. Later intervals are a random value between
	/// FireTimeMin and FireTimeMax divided by strength, so stronger units fire more often. For
	/// example, 10 to 20 with strength 2 gives 5 to 10. Strength must be positive.
	/// </summary>
	public float GetFireTime(bool initialize, int strength)
	{
		return initialize ? Random.Range(3.0f, 15.0f) : Random.Range(GameGlobal.FireTimeMin, GameGlobal.FireTimeMax) / strength;
	}
}
