using System;
using UnityEngine;

// Player picks a scenario, a saved game, a tutorial or the next campaign battle and starts it.
public class ScreenScenario : MonoBehaviour
{
    private bool _isMultiplayer;
    private bool _isHost;

    /// <summary>
    /// isHost is true for the player who creates a multiplayer game; DialogScenario passes its
    /// multiplayer flag for both.
    /// </summary>
    public void Show(GameModeType gameModeType, bool isMultiplayer, bool isHost)
    {
        GameGlobal.GameMode = gameModeType;
        _isMultiplayer = isMultiplayer;
        _isHost = isHost;

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The text of a scenario or saved game file, encrypted or plain; DialogSave.GetScenarioSave
    /// reads it.
    /// </summary>
    public static string GetScenarioJson(string scenarioPath)
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }

    /// <summary>
    /// The text shown after "Difficulty: " for the player's side and AI level.
    /// </summary>
    public static string GetScenarioDifficultyString(ScenarioDifficulty difficultyAX, ScenarioDifficulty difficultyAL, bool isPlayerAxis, AILevelType aiLevel)
    {
        throw new NotImplementedException("issue 5: New game: ScreenScenario and GameManager");
    }
}
