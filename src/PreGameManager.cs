/*
 * Switches between pre-game menu screens and prepares the start of a game by setting which
 * GameGlobal screens and root objects are active. LoadInGame does not load the scenario itself. It
 * records the choices in GameGlobal, resets multiplayer state, fades out the music and shows the
 * loading dialog.
 */
using Hellmade.Sound;
using Steamworks;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using UI = UnityEngine.UI;

public class PreGameManager : MonoBehaviour
{
    /// <summary>
    /// Shows only the main screen, switches the in-game root and the GameManager object off, and
    /// starts the menu music.
    /// </summary>
    public static void LoadMainScreen()
    {
        GameGlobal.PreGame.SetActive(true);
        GameGlobal.MainScreen.Show();
        GameGlobal.ScenarioScreen.Hide();
        GameGlobal.CampaignScreen.Hide();
        GameGlobal.MultiplayerScreen.Hide(true, true);
        GameGlobal.LoadingGameDialog.Hide();
        GameGlobal.InGame.SetActive(false);
        GameGlobal.GameManager.gameObject.SetActive(false);

        EazySoundManager.PlayMusic(GameGlobal.Sound.Music_Menu, 1f, GameGlobal.AudioMixerGroup_Music, true, false, 0f, 0f, -1f, null);
    }

    /// <summary>
    /// Shows the campaign screen for the given game mode, with in-game objects switched off, as in
    /// LoadMainScreen.
    /// </summary>
    public static void LoadCampaignScreen(GameModeType gameModeType)
    {
        GameGlobal.PreGame.SetActive(true);
        GameGlobal.MainScreen.Hide();
        GameGlobal.ScenarioScreen.Hide();
        GameGlobal.CampaignScreen.Show(gameModeType, true);
        GameGlobal.LoadingGameDialog.Hide();
        GameGlobal.InGame.SetActive(false);
        GameGlobal.GameManager.gameObject.SetActive(false);

        EazySoundManager.PlayMusic(GameGlobal.Sound.Music_Menu, 1f, GameGlobal.AudioMixerGroup_Music, true, false, 0f, 0f, -1f, null);
    }

    public static void LoadInGame(string scenario, string scenarioJSON, bool? isAxis, AILevelType? aiLevel, bool isMultiplayer, bool isHost, CSteamID opponentID, GameModeType scenarioType)
    {
        GameGlobal.NewGameScenario = scenario;
        GameGlobal.NewGameScenarioJSON = scenarioJSON;
        GameGlobal.NewGameMultiplayer = isMultiplayer;
        // A null isAxis or aiLevel leaves the earlier GameGlobal value in place instead of
        // resetting it.
        if (isAxis != null)
        {
            GameGlobal.NewGameIsAxis = (bool)isAxis;
        }
        if (aiLevel != null)
        {
            GameGlobal.NewGameAILevel = (AILevelType)aiLevel;
        }
        if (isMultiplayer)
        {
            GameGlobal.Multiplayer_IsHost = isHost;
            GameGlobal.Multiplayer_OpponentID = opponentID;
            // Both players start from BattlePrepLoading, and the shared data list is emptied so no
            // messages from an earlier match remain.
            GameGlobal.Multiplayer_OwnStatus = MultiplayerStatus.BattlePrepLoading;
            GameGlobal.Multiplayer_OpponentStatus = MultiplayerStatus.BattlePrepLoading;
            GameGlobal.MultiplayerDataList.Clear();
        }
        GameGlobal.GameMode = scenarioType;

        // Music fades out over one second while the loading dialog appears.
        EazySoundManager.StopAllMusic(1f);
        GameGlobal.LoadingGameDialog.Show();
    }
}
