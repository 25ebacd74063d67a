/*
 * Starts the game from the scene. Awake sets the thread culture, builds the storage folder paths
 * under the persistent data path, creates any folders that are missing, and copies the inspector
 * references into GameGlobal's static fields. Start then seeds randomness, hides the dialogs,
 * deactivates the pre-game and in-game roots, loads saved options and opens the main screen. Start
 * reads GameGlobal.PreGame and GameGlobal.InGame, so it depends on SetGlobalVariables having
 * already run in Awake.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class MainManager : MonoBehaviour {
    public TextAsset _fileTutorial1;
    public TextAsset _fileTutorial2;
    public TextAsset _fileTutorial3;
    public GameObject _preGame;
    public GameObject _inGame;
    public GameManager _gameManager;
    public Camera _camera;
    public CameraController _cameraController;
    public SoundManager _sound;
    public AudioMixer _mixer;
    public AudioMixerGroup _audioMixerGroup_Master;
    public AudioMixerGroup _audioMixerGroup_Music;
    public AudioMixerGroup _audioMixerGroup_SFX;
    public AudioMixerGroup _audioMixerGroup_UI;

    public Transform _scenarioEditorDialogs;
    public Transform _globalDialogs;

    public ScreenMain _mainScreen;
    public ScreenScenario _scenarioScreen;
    public ScreenCampaign _campaignScreen;
    public ScreenMultiplayer _multiplayerScreen;
    public DialogOptions _optionsDialog;
    public DialogCredits _creditsDialog;
    public DialogMessage _messageDialog;
    public DialogWaiting _waitingDialog;
    public DialogGameMenu _gameMenuDialog;
    public DialogSave _panelSaveLoad;
    public DialogCampaignVictory _campaignVictoryDialog;
    public DialogVictory _victoryDialog;
    public DialogBattleMaps _battleMapsDialog;
    public DialogHelp _helpDialog;
    public DialogCampaign _campaignDialog;
    public DialogScenario _scenarioDialog;
    public DialogCreateScenario _createScenarioDialog;
    public DialogLoadingGame _loadingGameDialog;
    public ContainerTooltip _tooltipContainer;

    private void Awake() {
        // Setting en-US on the main thread makes number formatting and parsing independent of the
        // player's system locale, for example 1.5 is written with a dot rather than a comma; other
        // threads keep their own culture.
        CultureInfo en_US = new CultureInfo("en-US");
        Thread.CurrentThread.CurrentCulture = en_US;
        Thread.CurrentThread.CurrentUICulture = en_US;
        
        // Called from Awake so GameGlobal is filled before any Start runs, including this object's
        // own Start.
        SetGlobalVariables();
    }

    private void Start() {
        Util.InitRandom();
        // Dialogs are hidden and both root objects disabled before the main screen loads, so
        // nothing else is showing when the menu opens.
        GameGlobal.HideDialogs();
        GameGlobal.PreGame.SetActive(false);
        GameGlobal.InGame.SetActive(false);
        DialogOptions.LoadGameOptions();
        PreGameManager.LoadMainScreen();
    }

    private void SetGlobalVariables() {
        // Every folder lives under Application.persistentDataPath, a per-user writable location;
        // the two map folders are nested inside CustomScenarios.
        GameGlobal.SaveFolder = Application.persistentDataPath + "/SavedGames";
        GameGlobal.CustomScenarioFolder = Application.persistentDataPath + "/CustomScenarios";
        GameGlobal.CustomScenarioMapsFolder = Application.persistentDataPath + "/CustomScenarios/ScenarioMaps";
        GameGlobal.CustomIntelMapsFolder = Application.persistentDataPath + "/CustomScenarios/IntelMaps";
        GameGlobal.AutosaveFolder = Application.persistentDataPath + "/Autosave";
        GameGlobal.CampaignFolder = Application.persistentDataPath + "/Campaign";
        GameGlobal.AILogFolder = Application.persistentDataPath + "/AILog";

        // Each missing folder is created. CreateDirectory also creates any missing parent folders,
        // so the nested map folders do not depend on the order of these blocks, and folders that
        // already exist are left as they are.
        if (!Directory.Exists(GameGlobal.SaveFolder)) {
            Directory.CreateDirectory(GameGlobal.SaveFolder);
        }

        if (!Directory.Exists(GameGlobal.CustomScenarioFolder)) {
            Directory.CreateDirectory(GameGlobal.CustomScenarioFolder);
        }

        if (!Directory.Exists(GameGlobal.CustomScenarioMapsFolder)) {
            Directory.CreateDirectory(GameGlobal.CustomScenarioMapsFolder);
        }

        if (!Directory.Exists(GameGlobal.CustomIntelMapsFolder)) {
            Directory.CreateDirectory(GameGlobal.CustomIntelMapsFolder);
        }

        if (!Directory.Exists(GameGlobal.AutosaveFolder)) {
            Directory.CreateDirectory(GameGlobal.AutosaveFolder);
        }

        if (!Directory.Exists(GameGlobal.CampaignFolder)) {
            Directory.CreateDirectory(GameGlobal.CampaignFolder);
        }

        if (!Directory.Exists(GameGlobal.AILogFolder)) {
            Directory.CreateDirectory(GameGlobal.AILogFolder);
        }

        // Copies the references assigned in the inspector into GameGlobal's static fields so code
        // without a reference to this component can reach them; any field left unassigned is
        // copied as null.
        GameGlobal.FileTutorial1 = _fileTutorial1;
        GameGlobal.FileTutorial2 = _fileTutorial2;
        GameGlobal.FileTutorial3 = _fileTutorial3;
        GameGlobal.PreGame = _preGame;
        GameGlobal.InGame = _inGame;
        GameGlobal.GameManager = _gameManager;
        GameGlobal.Camera = _camera;
        GameGlobal.CameraController = _cameraController;
        GameGlobal.Sound = _sound;
        GameGlobal.Mixer = _mixer;
        GameGlobal.AudioMixerGroup_Master = _audioMixerGroup_Master;
        GameGlobal.AudioMixerGroup_Music = _audioMixerGroup_Music;
        GameGlobal.AudioMixerGroup_SFX = _audioMixerGroup_SFX;
        GameGlobal.AudioMixerGroup_UI = _audioMixerGroup_UI;

        GameGlobal.ScenarioEditorDialogs = _scenarioEditorDialogs;
        GameGlobal.GlobalDialogs = _globalDialogs;
        GameGlobal.MainScreen = _mainScreen;
        GameGlobal.ScenarioScreen = _scenarioScreen;
        GameGlobal.CampaignScreen = _campaignScreen;
        GameGlobal.MultiplayerScreen = _multiplayerScreen;
        GameGlobal.OptionsDialog = _optionsDialog;
        GameGlobal.CreditsDialog = _creditsDialog;
        GameGlobal.MessageDialog = _messageDialog;
        GameGlobal.WaitingDialog = _waitingDialog;
        GameGlobal.GameMenuDialog = _gameMenuDialog;
        // The inspector field is named _panelSaveLoad, but it is published as SaveLoadDialog.
        GameGlobal.SaveLoadDialog = _panelSaveLoad;
        GameGlobal.CampaignVictoryDialog = _campaignVictoryDialog;
        GameGlobal.VictoryDialog = _victoryDialog;
        GameGlobal.BattleMapsDialog = _battleMapsDialog;
        GameGlobal.HelpDialog = _helpDialog;
        GameGlobal.CampaignDialog = _campaignDialog;
        GameGlobal.ScenarioDialog = _scenarioDialog;
        GameGlobal.CreateScenarioDialog = _createScenarioDialog;
        GameGlobal.LoadingGameDialog = _loadingGameDialog;
        GameGlobal.TooltipContainer = _tooltipContainer;
    }
}
