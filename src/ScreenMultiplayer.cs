/*
 * Runs a multiplayer lobby screen on Steam matchmaking. Every player joins one shared public lobby
 * tagged "MainLobby", which carries the roster, the chat and a heartbeat, while each hosted game
 * is a separate public lobby whose metadata fills the games list. Update polls on timers: it reads
 * one P2P packet per second, sends a heartbeat and leaves both lobbies when none comes back for
 * over three seconds, and while disconnected calls RefreshData, whose lobby-list result joins or
 * creates the main lobby. Steam call results and callbacks rebuild the lists and the info panel
 * through UpdateForm. Joining is a P2P handshake: the client sends JoinRequest to the host id
 * stored in lobby data, the host replies with a denial or with setup data, and both sides then
 * load the game.
 */
using Steamworks;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScreenMultiplayer : MonoBehaviour
{
    /// <summary>
    /// Row prefab for chat lines; _textItemTall is the row prefab for the games and players lists.
    /// Each row is expected to have an "ItemText" child.
    /// </summary>
    public GameObject _textItem;
    public GameObject _textItemTall;

    /// <summary>
    /// Countdown to the next CheckNetworkMessage call, so at most one P2P packet is read per
    /// CHECK_PERIOD.
    /// </summary>
    private float _timeToCheckMessage;
    private TextMeshProUGUI _textStatus;

    /// <summary>
    /// Settings of the game this client is creating or hosting. They are stored by CreateGame and
    /// read by OnLobbyCreated, UpdateForm and the JoinRequest handler.
    /// </summary>
    private GameModeType _tempTypeOfScenario;
    private bool _tempIsHostAxis;

    private Transform _gamesScroll;
    private Transform _gamesContent;
    /// <summary>
    /// Holds the "ItemText" child of a games row, not the row itself, so the lobby id is always
    /// read from transform.parent.name.
    /// </summary>
    private GameObject _selectedItem;

    private Transform _toggleLock;
    private Transform _inputLockTransform;
    private TMP_InputField _inputLock;

    private Transform _playersScroll;
    private Transform _playersContent;

    private Transform _chatScroll;
    private Transform _chatContent;
    private TMP_InputField _chatInput;

    /// <summary>
    /// Colour assigned to each member's 64-bit id, kept until the main lobby is left, so a player
    /// keeps one colour across roster and chat.
    /// </summary>
    private List<KeyValuePair<ulong, string>> _playerColors = new List<KeyValuePair<ulong, string>>();
    /// <summary>
    /// Palette of hex colours not yet handed out. It is filled on entering or creating the main
    /// lobby and drained by GetPlayerColor.
    /// </summary>
    private List<string> _colors = new List<string>();

    /// <summary>
    /// Call results fire only for the request whose handle was last set on them; the Callback
    /// fields below fire for events from any lobby.
    /// </summary>
    private CallResult<LobbyEnter_t> m_LobbyEnterCallResult;
    private CallResult<LobbyMatchList_t> m_LobbyMatchListCallResult;
    private CallResult<LobbyCreated_t> m_LobbyCreatedCallResult;
    protected Callback<LobbyChatMsg_t> m_LobbyChatMsgCallResult;
    protected Callback<LobbyChatUpdate_t> m_LobbyChatUpdateCallResult;
    protected Callback<LobbyDataUpdate_t> m_LobbyDataUpdateCallResult;

    /// <summary>
    /// The shared lobby for roster and chat; Nil means disconnected, which makes Update retry every
    /// RECONNECT_PERIOD.
    /// </summary>
    private CSteamID _mainLobby = CSteamID.Nil;
    private CSteamID _hostedLobby = CSteamID.Nil;
    /// <summary>
    /// Id of the game lobby this client asked to join. It is used to check that setup data comes
    /// from that lobby's host.
    /// </summary>
    private CSteamID _joinedLobby = CSteamID.Nil;

    /// <summary>
    /// Besides the game name, this also works as a flag: "MainLobby" tells OnLobbyCreated that the
    /// pending creation is the shared lobby.
    /// </summary>
    private string _tempScenarioCampaignName = "";
    private string _tempFilePath = "";

    private const float CHECK_PERIOD = 1.0f;
    /// <summary>
    /// Counts down to the next heartbeat send; _timeSinceConnectionCheck counts up and is reset to
    /// zero whenever a heartbeat arrives.
    /// </summary>
    private float _checkConnectionTimer = 1.0f;
    private float _timeSinceConnectionCheck;

    private const float RECONNECT_PERIOD = 3.0f;
    /// <summary>
    /// Countdown between reconnect attempts while _mainLobby is Nil; zero makes the next frame try
    /// at once.
    /// </summary>
    private float _reconnectTimer;

    /// <summary>
    /// Heartbeat marker sent as lobby chat. A chat line equal to it is treated as a heartbeat and
    /// never shown.
    /// </summary>
    private string Message_ConnCheck = "!0";

    /// <summary>
    /// Child objects are looked up by fixed names, so renaming them in the hierarchy breaks these
    /// lookups. The Steam handlers are registered here so they exist before Update first calls
    /// RefreshData.
    /// </summary>
    private void Awake()
    {
        _textStatus = transform.Find("TextStatus").GetComponent<TextMeshProUGUI>();

        _gamesScroll = transform.Find("Games").Find("ScrollView");
        _gamesContent = _gamesScroll.GetComponent<ScrollRect>().content.transform;

        _toggleLock = transform.Find("Info").Find("ToggleLock");
        _inputLockTransform = transform.Find("Info").Find("InputLock");
        _inputLock = _inputLockTransform.GetComponent<TMP_InputField>();

        _playersScroll = transform.Find("Players").Find("ScrollView");
        _playersContent = _playersScroll.GetComponent<ScrollRect>().content.transform;

        _chatScroll = transform.Find("Chat").Find("ScrollView");
        _chatContent = _chatScroll.GetComponent<ScrollRect>().content.transform;
        _chatInput = transform.Find("Chat").Find("Input").GetComponent<TMP_InputField>();

        m_LobbyEnterCallResult = CallResult<LobbyEnter_t>.Create(OnLobbyEnter);
        m_LobbyMatchListCallResult = CallResult<LobbyMatchList_t>.Create(OnLobbyMatchList);
        m_LobbyCreatedCallResult = CallResult<LobbyCreated_t>.Create(OnLobbyCreated);
        m_LobbyChatMsgCallResult = Callback<LobbyChatMsg_t>.Create(OnLobbyChatMsg);
        m_LobbyChatUpdateCallResult = Callback<LobbyChatUpdate_t>.Create(OnLobbyChatUpdate);
        m_LobbyDataUpdateCallResult = Callback<LobbyDataUpdate_t>.Create(OnLobbyDataUpdate);
    }

    private void Start()
    {
        UpdateResolution();
        GameGlobal.Sound.InitializeUISounds(transform);
    }

    /// <summary>
    /// Runs once per frame. It polls P2P packets on a one-second period, then either keeps the
    /// main-lobby heartbeat going or, when disconnected, retries the connection.
    /// </summary>
    private void Update()
    {
        GameManager.CheckResolutionKeys();

        Util.CheckScroll(_gamesScroll, 100);
        Util.CheckScroll(_playersScroll, 100);
        Util.CheckScroll(_chatScroll, 100);

        UpdateResolution();

        // Only one P2P packet is read per second, so packets that arrive in a burst are handled
        // one per second.
        if (_timeToCheckMessage > 0)
        {
            _timeToCheckMessage -= Time.deltaTime;
        }
        else
        {
            CheckNetworkMessage();            
            _timeToCheckMessage = CHECK_PERIOD;
        }

        // Heartbeat cycle: about every second "!0" is sent to the main lobby, and any arriving
        // "!0" resets _timeSinceConnectionCheck. If over 3 seconds pass without one, both lobbies
        // are dropped and the timers reset.
        if (_mainLobby != CSteamID.Nil)
        {
            if (_timeSinceConnectionCheck > RECONNECT_PERIOD)
            {
                LeaveMainLobby();
                LeaveGameLobby();

                // A zero reconnect timer makes the next frame, now with _mainLobby Nil, call
                // RefreshData straight away.
                _reconnectTimer = 0;
                _checkConnectionTimer = CHECK_PERIOD;
                _timeSinceConnectionCheck = 0;
            }
            else
            {
                if (_checkConnectionTimer <= 0)
                {
                    byte[] data = Encoding.UTF8.GetBytes(Message_ConnCheck);
                    SteamMatchmaking.SendLobbyChatMsg(_mainLobby, data, data.Length);

                    _checkConnectionTimer = CHECK_PERIOD;
                    _timeSinceConnectionCheck += Time.deltaTime;
                }
                else if (_checkConnectionTimer > 0)
                {
                    _checkConnectionTimer -= Time.deltaTime;
                    _timeSinceConnectionCheck += Time.deltaTime;
                }
            }
            
            _textStatus.text = "STATUS: OK";
        }
        else if (_mainLobby == CSteamID.Nil)
        {
            // RefreshData is called at once when the timer has run out, then every 3 seconds until
            // OnLobbyEnter or OnLobbyCreated sets _mainLobby.
            if (_reconnectTimer <= 0)
            {
                RefreshData();
                _reconnectTimer = RECONNECT_PERIOD;
            }
            else if (_reconnectTimer > 0)
            {
                _reconnectTimer -= Time.deltaTime;
            }                       

            _textStatus.text = "<color=yellow>STATUS: Connecting ..";
        }
    }

    /// <summary>
    /// Pins the back button's RectTransform to the origin. It is called from Start and on every
    /// frame.
    /// </summary>
    private void UpdateResolution()
    {
        Vector3 v3Screen = GameGlobal.Camera.ViewportToScreenPoint(new Vector3(1f, 1f));
        transform.Find("ButtonBack").GetComponent<RectTransform>().position = new Vector3(0f, 0f);
    }

    /// <summary>
    /// Shows the screen, puts the caret in the chat box and brings the info panel up to date with
    /// the current state.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        SetFocusOnChat();
        UpdateForm();
    }

    /// <summary>
    /// Resets both timers so that, when shown again, the heartbeat starts a full period out and a
    /// reconnect is tried at once. clearForm destroys all list rows; leaveLobby drops the main and
    /// game lobbies.
    /// </summary>
    public void Hide(bool clearForm, bool leaveLobby)
    {
        gameObject.SetActive(false);
        _checkConnectionTimer = CHECK_PERIOD;
        _reconnectTimer = 0;

        if (clearForm)
        {
            ClearScrollView(_gamesContent);
            ClearScrollView(_playersContent);
            ClearScrollView(_chatContent);
        }

        if (leaveLobby)
        {
            LeaveMainLobby();
            LeaveGameLobby();
        }
    }

    /// <summary>
    /// Leaving the main lobby also forgets all colour assignments, so colours are dealt again from
    /// the start after the next join.
    /// </summary>
    private void LeaveMainLobby()
    {
        if (_mainLobby != CSteamID.Nil)
        {
            SteamMatchmaking.LeaveLobby(_mainLobby);
            _mainLobby = CSteamID.Nil;

            _colors.Clear();
            _playerColors.Clear();
        }
    }

    /// <summary>
    /// The joined lobby is never entered through JoinLobby here, so for it only the stored id and
    /// any selection of its row are dropped. A hosted lobby is left on Steam.
    /// </summary>
    private void LeaveGameLobby()
    {
        if (_joinedLobby != CSteamID.Nil)
        {
            if (_selectedItem != null && _selectedItem.transform.parent.name == _joinedLobby.m_SteamID.ToString())
            {
                _selectedItem = null;
            }

            _joinedLobby = CSteamID.Nil;
        }

        if (_hostedLobby != CSteamID.Nil)
        {
            if (_selectedItem != null && _selectedItem.transform.parent.name == _hostedLobby.m_SteamID.ToString())
            {
                _selectedItem = null;
            }

            SteamMatchmaking.LeaveLobby(_hostedLobby);
            _hostedLobby = CSteamID.Nil;
            UpdateForm();

            // Changing main-lobby data raises LobbyDataUpdate for its members, whose
            // OnLobbyDataUpdate then calls RefreshData so the ended game disappears from their
            // lists.
            SteamMatchmaking.SetLobbyData(_mainLobby, "RefreshGamesTrigger", "true");
        }
    }

    /// <summary>
    /// Result of RequestLobbyList. The games list is always rebuilt. While disconnected, the first
    /// listed lobby tagged MainLobby is joined; if none is listed, a new one is created.
    /// </summary>
    private void OnLobbyMatchList(LobbyMatchList_t pCallback, bool bIOFailure)
    {
        RefreshGames(pCallback);

        if (_mainLobby == CSteamID.Nil)
        {
            for (int i = 0; i < pCallback.m_nLobbiesMatching; i++)
            {
                CSteamID steamIDLobby = SteamMatchmaking.GetLobbyByIndex(i);
                if (IsMainLobby(steamIDLobby))
                {
                    SteamAPICall_t handle = SteamMatchmaking.JoinLobby(steamIDLobby);
                    m_LobbyEnterCallResult.Set(handle);
                    return;
                }
            }

            // Setting the flag before CreateLobby lets OnLobbyCreated tell this creation apart
            // from one started by CreateGame.
            _tempScenarioCampaignName = "MainLobby";
            SteamAPICall_t handle2 = SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, 10000);
            m_LobbyCreatedCallResult.Set(handle2);
        }
    }

    /// <summary>
    /// Only an entered main lobby is recorded; entering any other lobby changes nothing here.
    /// </summary>
    private void OnLobbyEnter(LobbyEnter_t pCallback, bool bIOFailure)
    {
        CSteamID steamIDLobby = new CSteamID(pCallback.m_ulSteamIDLobby);

        if (IsMainLobby(steamIDLobby))
        {
            _mainLobby = steamIDLobby;
            InitializeColorList();
        }
    }

    /// <summary>
    /// Creation of either the shared lobby or a hosted game, told apart by
    /// _tempScenarioCampaignName. For a game, metadata is published for RefreshGames, UpdateForm
    /// and the join handshake, and main-lobby data is touched so that others refresh their lists.
    /// </summary>
    private void OnLobbyCreated(LobbyCreated_t pCallback, bool bIOFailure)
    {
        CSteamID steamIDLobby = new CSteamID(pCallback.m_ulSteamIDLobby);
        if (_tempScenarioCampaignName == "MainLobby")
        {
            _mainLobby = steamIDLobby;
            SteamMatchmaking.SetLobbyData(_mainLobby, "ScenarioCampaignName", _tempScenarioCampaignName);

            InitializeColorList();
        }
        else
        {
            _hostedLobby = steamIDLobby;
            UpdateForm();

            SteamMatchmaking.SetLobbyData(_hostedLobby, "ScenarioCampaignName", _tempScenarioCampaignName);
            // Stores "True" only for the three campaign modes; every other mode is listed as a
            // scenario.
            SteamMatchmaking.SetLobbyData(_hostedLobby, "IsCampaign", _tempTypeOfScenario == GameModeType.NewCampaign || _tempTypeOfScenario == GameModeType.LoadCampaign || _tempTypeOfScenario == GameModeType.ContinueCampaign ? "True" : "False");
            // Stored as the enum's integer text; the client turns it back with Enum.Parse, which
            // accepts numeric strings.
            SteamMatchmaking.SetLobbyData(_hostedLobby, "ScenarioType", ((int)_tempTypeOfScenario).ToString());
            SteamMatchmaking.SetLobbyData(_hostedLobby, "IsHostAxis", _tempIsHostAxis.ToString());
            SteamMatchmaking.SetLobbyData(_hostedLobby, "HostPlayer", SteamFriends.GetPersonaName());
            // The host's Steam id as decimal text, which ButtonJoinGame_Click parses with
            // ulong.Parse and Status_SetupData compares against the sender.
            SteamMatchmaking.SetLobbyData(_hostedLobby, "HostID", SteamUser.GetSteamID().ToString());

            SteamMatchmaking.SetLobbyData(_mainLobby, "RefreshGamesTrigger", "true");
        }
    }

    /// <summary>
    /// Six hex colours used in rich-text colour tags, dealt in this order to players as they first
    /// appear.
    /// </summary>
    private void InitializeColorList()
    {
        _colors.Add("66CCFF");
        _colors.Add("FF4E4C");
        _colors.Add("E6FF66");
        _colors.Add("66FF66");
        _colors.Add("FFBE66");
        _colors.Add("EC66FF");
    }

    private void OnLobbyDataUpdate(LobbyDataUpdate_t pCallback)
    {
        RefreshData();
    }

    public void ButtonRefresh_Click()
    {
        RefreshData();
    }

    /// <summary>
    /// Rebuilds the roster at once. The games list is rebuilt later, when the lobby-list request
    /// completes in OnLobbyMatchList.
    /// </summary>
    private void RefreshData()
    {
        RefreshPlayers();

        SteamAPICall_t handle = SteamMatchmaking.RequestLobbyList();
        m_LobbyMatchListCallResult.Set(handle);
    }

    private bool IsMainLobby(CSteamID steamIDLobby)
    {
        LobbyMetaData[] lobbyMetaDatas = GetLobbyMetaData(steamIDLobby);
        if (lobbyMetaDatas.GetString("ScenarioCampaignName") == "MainLobby")
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Copies every metadata key and value of a lobby into an array, one entry per index reported
    /// by GetLobbyDataCount. It uses 255-byte key and 8192-byte value buffers, and an empty array
    /// results when the lobby has no data.
    /// </summary>
    private LobbyMetaData[] GetLobbyMetaData(CSteamID steamIDLobby)
    {
        int dataCount = SteamMatchmaking.GetLobbyDataCount(steamIDLobby);
        var metaData = new LobbyMetaData[dataCount];
        for (int i = 0; i < dataCount; i++)
        {
            SteamMatchmaking.GetLobbyDataByIndex(steamIDLobby, i, out metaData[i].m_Key, 255, out metaData[i].m_Value, 8192);
        }

        return metaData;
    }

    /// <summary>
    /// Destroys and recreates one row for each listed lobby except the main lobby. Each row is
    /// named with the lobby id, which later code parses back.
    /// </summary>
    private void RefreshGames(LobbyMatchList_t pCallback)
    {
        ClearScrollView(_gamesContent);

        bool isSelectedItemExist = false;
        for (int i = 0; i < pCallback.m_nLobbiesMatching; i++)
        {
            CSteamID steamIDLobby = SteamMatchmaking.GetLobbyByIndex(i);
            Lobby lobby = GetLobbyData(steamIDLobby);

            if (lobby.m_Data.GetString("ScenarioCampaignName") != "MainLobby")
            {
                GameObject itemObject = Instantiate(_textItemTall, _gamesContent);
                itemObject.name = lobby.m_SteamID.ToString();
                itemObject.transform.Find("ItemText").GetComponent<RectTransform>().sizeDelta = new Vector2(1050, 33);
                
                // For example, a campaign hosted on the Axis side reads "Name [Type: Campaign,
                // Side: Axis , Host: player]".
                itemObject.transform.Find("ItemText").GetComponent<TextMeshProUGUI>().text = string.Format("{0} [Type: {1}, Side: {2} , Host: {3}]",
                    lobby.m_Data.GetString("ScenarioCampaignName"),
                    !lobby.m_Data.GetBool("IsCampaign") ? "Scenario" : "Campaign",
                    !lobby.m_Data.GetBool("IsHostAxis") ? "Allied" : "Axis",
                    lobby.m_Data.GetString("HostPlayer"));

                EventTrigger trigger = itemObject.GetComponent<EventTrigger>();
                EventTrigger.Entry entryDrop = new EventTrigger.Entry();
                entryDrop.eventID = EventTriggerType.PointerClick;
                entryDrop.callback.AddListener((data) => GamesItem_Click((PointerEventData)data));
                trigger.triggers.Add(entryDrop);

                // Destroy takes effect at the end of the frame, so the old selected row can still
                // be read here. Matching names move the selection and highlight to the new row, so
                // a selection survives the refresh.
                if (_selectedItem != null && _selectedItem.transform.parent.name == itemObject.name)
                {
                    _selectedItem = itemObject.transform.Find("ItemText").gameObject;
                    itemObject.GetComponent<Image>().enabled = true;
                    isSelectedItemExist = true;
                }
            }
        }

        if (!isSelectedItemExist)
        {
            _selectedItem = null;
        }

        UpdateForm();
    }

    private Lobby GetLobbyData(CSteamID steamIDLobby)
    {
        return new Lobby()
        {
            m_SteamID = steamIDLobby,
            m_Owner = SteamMatchmaking.GetLobbyOwner(steamIDLobby),
            m_MemberLimit = SteamMatchmaking.GetLobbyMemberLimit(steamIDLobby),
            m_Data = GetLobbyMetaData(steamIDLobby),
        };
    }

    /// <summary>
    /// Rebuilds the roster from the main lobby's members, each name wrapped in that member's colour
    /// tag. It does nothing while disconnected.
    /// </summary>
    private void RefreshPlayers()
    {
        if (_mainLobby == CSteamID.Nil) { return; }

        ClearScrollView(_playersContent);

        int memberCount = SteamMatchmaking.GetNumLobbyMembers(_mainLobby);

        for (int i = 0; i < memberCount; i++)
        {
            CSteamID steamIDUser = SteamMatchmaking.GetLobbyMemberByIndex(_mainLobby, i);
            GameObject itemObject = Instantiate(_textItemTall, _playersContent);
            itemObject.name = steamIDUser.ToString();
            itemObject.transform.Find("ItemText").GetComponent<RectTransform>().sizeDelta = new Vector2(310f, 33f);
            itemObject.transform.Find("ItemText").GetComponent<TextMeshProUGUI>().text = string.Format("<color=#{0}>{1}</color>",
                                                                GetPlayerColor(steamIDUser),
                                                                SteamFriends.GetFriendPersonaName(steamIDUser));
        }
    }

    /// <summary>
    /// Sends only when Return was pressed this frame and the box is not empty. Ending the edit in
    /// any other way keeps the typed text unsent.
    /// </summary>
    public void ChatInput_OnEndEdit(string value)
    {
        if (!Input.GetKeyDown(KeyCode.Return) || _chatInput.text == "") { return; }

        byte[] data = Encoding.UTF8.GetBytes(_chatInput.text);
        SteamMatchmaking.SendLobbyChatMsg(_mainLobby, data, data.Length);

        _chatInput.text = "";
        SetFocusOnChat();
    }

    private void SetFocusOnChat()
    {
        _chatInput.Select();
        _chatInput.ActivateInputField();
    }

    /// <summary>
    /// Handles lobby chat from any lobby. The fixed 4096-byte buffer is cut at the first zero byte
    /// before UTF-8 decoding, so the unused tail adds no characters.
    /// </summary>
    private void OnLobbyChatMsg(LobbyChatMsg_t pCallback)
    {
        CSteamID steamIDUser;
        byte[] data = new byte[4096];
        EChatEntryType chatEntryType;
        SteamMatchmaking.GetLobbyChatEntry(new CSteamID(pCallback.m_ulSteamIDLobby), (int)pCallback.m_iChatID, out steamIDUser, data, data.Length, out chatEntryType);
        string playerName = SteamFriends.GetFriendPersonaName(steamIDUser);
        string message = System.Text.Encoding.UTF8.GetString(data.TakeWhile(x => x != 0).ToArray());

        // Heartbeats only reset the silence counter and add no chat line.
        if (message == Message_ConnCheck)
        {
            _timeSinceConnectionCheck = 0;
            return;
        }

        GameObject itemObject = Instantiate(_textItem, _chatContent);        
        itemObject.transform.Find("ItemText").GetComponent<RectTransform>().sizeDelta = new Vector2(1200f, 24f);
        itemObject.transform.Find("ItemText").GetComponent<TextMeshProUGUI>().text = string.Format("<color=#{0}>[{1}]</color> {2}",
                                                            GetPlayerColor(steamIDUser),
                                                            playerName,
                                                            message);

        // Forcing a layout pass first lets the new row count toward the content height, so setting
        // the position to 0 scrolls to the newest line.
        Canvas.ForceUpdateCanvases();
        _chatScroll.GetComponent<ScrollRect>().verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// Fires when members join or leave the main lobby, or change state in it, and rebuilds the
    /// roster.
    /// </summary>
    private void OnLobbyChatUpdate(LobbyChatUpdate_t pCallback)
    {
        RefreshPlayers();
    }

    /// <summary>
    /// Clears the selection, which is skipped while hosting, and opens the scenario dialog. The
    /// handler removes itself after one close, so later opens need a fresh subscription.
    /// </summary>
    public void ButtonCreateGame_Click()
    {
        SelectGamesItem(null);
        
        GameGlobal.ScenarioDialog.OnPanelClosed += ScenarioDialog_OnPanelClosed;
        GameGlobal.ScenarioDialog.Show(true);
    }

    /// <summary>
    /// Confirming hides the screen without clearing it and without leaving any lobby, so the
    /// heartbeat and chat connection are kept.
    /// </summary>
    private void ScenarioDialog_OnPanelClosed(bool isOk)
    {
        GameGlobal.ScenarioDialog.OnPanelClosed -= ScenarioDialog_OnPanelClosed;

        if (isOk)
        {
            Hide(false, false);
        }
    }

    /// <summary>
    /// Stores the game settings for OnLobbyCreated and for the JoinRequest handler, which reads the
    /// file at filePath. It requests a public lobby with a limit of 100 and sends DummyMessage over
    /// P2P to every other main-lobby member.
    /// </summary>
    public void CreateGame(string scenarioCampaignName, string filePath, GameModeType typeOfScenario, bool isHostAxis)
    {
        _tempScenarioCampaignName = scenarioCampaignName;
        _tempFilePath = filePath;
        _tempTypeOfScenario = typeOfScenario;
        _tempIsHostAxis = isHostAxis;

        SteamAPICall_t handle = SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, 100);
        m_LobbyCreatedCallResult.Set(handle);

        int memberCount = SteamMatchmaking.GetNumLobbyMembers(_mainLobby);
        for (int i = 0; i < memberCount; i++)
        {
            CSteamID steamIDUser = SteamMatchmaking.GetLobbyMemberByIndex(_mainLobby, i);

            if (steamIDUser != SteamUser.GetSteamID())
            {
                NetworkMessage.Send(steamIDUser, NetworkMessageType.DummyMessage);
            }
        }
    }

    private void ClearScrollView(Transform contentTransform)
    {
        if (contentTransform != null)
        {
            foreach (Transform child in contentTransform)
                Destroy(child.gameObject);
        }
    }

    public void ButtonBack_Click()
    {
        GameGlobal.MainScreen.Show();
        Hide(true, true);
    }

    /// <summary>
    /// The raycast hit is the row's text child, so the row itself is that object's parent.
    /// </summary>
    private void GamesItem_Click(PointerEventData data)
    {
        GameObject selected = null;
        if (data != null)
        {
            selected = data.pointerCurrentRaycast.gameObject;
        }

        SelectGamesItem(selected);
    }

    /// <summary>
    /// Ignored while hosting, so the info panel keeps showing the hosted game. Otherwise the old
    /// row's highlight Image is turned off and the new one turned on; a null object clears the
    /// selection.
    /// </summary>
    private void SelectGamesItem(GameObject selectedObject)
    {
        if (_hostedLobby != CSteamID.Nil) { return; }

        if (_selectedItem != null)
        {
            _selectedItem.transform.parent.GetComponent<Image>().enabled = false;
        }

        if (selectedObject != null)
        {
            selectedObject.transform.parent.GetComponent<Image>().enabled = true;
        }

        _selectedItem = selectedObject;
        UpdateForm();
        GameGlobal.Sound.PlayButtonHover();
    }

    /// <summary>
    /// Fills the info panel and buttons for one of three states. These are: hosting, which shows
    /// the stored settings, the lock controls and Leave; a selected lobby, which shows its metadata
    /// plus Create and Join; and nothing selected, which shows blank text and Create only.
    /// </summary>
    private void UpdateForm()
    {
        if (_hostedLobby != CSteamID.Nil)
        {
            // Any mode other than NewScenario or LoadScenario is shown as "Campaign".
            string strScenarioType = (_tempTypeOfScenario == GameModeType.NewScenario || _tempTypeOfScenario == GameModeType.LoadScenario) ? "Scenario" : "Campaign";
            string strSide = _tempIsHostAxis ? "Axis" : "Allied";

            transform.Find("Info").Find("TextScenarioName").GetComponent<TextMeshProUGUI>().text = _tempScenarioCampaignName;
            transform.Find("Info").Find("Text1").GetComponent<TextMeshProUGUI>().text = "TYPE: <size=28>" + strScenarioType;
            transform.Find("Info").Find("Text2").GetComponent<TextMeshProUGUI>().text = "SIDE: <size=28>" + strSide;
            transform.Find("Info").Find("Text3").GetComponent<TextMeshProUGUI>().text = "<size=28>HOSTED BY ME";

            _toggleLock.gameObject.SetActive(true);
            _inputLockTransform.gameObject.SetActive(true);
            UpdateInputLock();

            transform.Find("ButtonCreateGame").gameObject.SetActive(false);
            transform.Find("ButtonLeaveGame").gameObject.SetActive(true);
            transform.Find("ButtonJoinGame").gameObject.SetActive(false);
        }
        else
        {
            if (_selectedItem != null)
            {
                // The lobby id comes from the row name set in RefreshGames, so it always parses as
                // a ulong.
                Lobby lobby = GetLobbyData(new CSteamID(ulong.Parse(_selectedItem.transform.parent.name)));

                transform.Find("Info").Find("TextScenarioName").GetComponent<TextMeshProUGUI>().text = lobby.m_Data.GetString("ScenarioCampaignName");
                transform.Find("Info").Find("Text1").GetComponent<TextMeshProUGUI>().text = "TYPE: <size=28>" + (!lobby.m_Data.GetBool("IsCampaign") ? "Scenario" : "Campaign");
                transform.Find("Info").Find("Text2").GetComponent<TextMeshProUGUI>().text = "SIDE: <size=28>" + (!lobby.m_Data.GetBool("IsHostAxis") ? "Allied" : "Axis");
                transform.Find("Info").Find("Text3").GetComponent<TextMeshProUGUI>().text = "HOST: <size=28>" + lobby.m_Data.GetString("HostPlayer");

                _toggleLock.gameObject.SetActive(false);
                _inputLockTransform.gameObject.SetActive(false);
                UpdateInputLock();

                transform.Find("ButtonCreateGame").gameObject.SetActive(true);
                transform.Find("ButtonLeaveGame").gameObject.SetActive(false);
                transform.Find("ButtonJoinGame").gameObject.SetActive(true);
            }
            else
            {
                transform.Find("Info").Find("TextScenarioName").GetComponent<TextMeshProUGUI>().text = "";
                transform.Find("Info").Find("Text1").GetComponent<TextMeshProUGUI>().text = "";
                transform.Find("Info").Find("Text2").GetComponent<TextMeshProUGUI>().text = "";
                transform.Find("Info").Find("Text3").GetComponent<TextMeshProUGUI>().text = "";

                _toggleLock.gameObject.SetActive(false);
                _inputLockTransform.gameObject.SetActive(false);
                UpdateInputLock();

                transform.Find("ButtonCreateGame").gameObject.SetActive(true);
                transform.Find("ButtonLeaveGame").gameObject.SetActive(false);
                transform.Find("ButtonJoinGame").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Records the chosen lobby and sends JoinRequest straight to the host id from its metadata.
    /// The result arrives later through CheckNetworkMessage as setup data or a denial.
    /// </summary>
    public void ButtonJoinGame_Click()
    {
        if (_selectedItem == null) { return; }

        _joinedLobby = new CSteamID(ulong.Parse(_selectedItem.transform.parent.name));
        NetworkMessage.Send(new CSteamID(ulong.Parse(GetLobbyData(_joinedLobby).m_Data.GetString("HostID"))), NetworkMessageType.JoinRequest);

        GameGlobal.WaitingDialog.Show(30, "Host not responding");
    }

    /// <summary>
    /// Reads at most one waiting P2P packet. The message type is read first, and start advances
    /// past it so the payload can be read from there.
    /// </summary>
    private void CheckNetworkMessage()
    {
        uint cubMsgSize;
        if (SteamNetworking.IsP2PPacketAvailable(out cubMsgSize))
        {
            byte[] buffer = new byte[cubMsgSize];
            uint cubBytesRead;
            CSteamID steamIDUser;
            SteamNetworking.ReadP2PPacket(buffer, cubMsgSize, out cubBytesRead, out steamIDUser);

            int start = 0;
            NetworkMessageType networkMessageType = NetworkMessage.Read_NetworkMessageType(ref start, buffer);

            if (networkMessageType == NetworkMessageType.JoinRequest)
            {
                // A player who no longer hosts a game has none to join.
                bool isAllowed = _hostedLobby != CSteamID.Nil;
                if (_hostedLobby != CSteamID.Nil)
                {
                    // With the lock on, only a requester whose persona name exactly matches the
                    // typed text is accepted; the match is case-sensitive.
                    if (_toggleLock.GetComponent<Toggle>().isOn)
                    {
                        string playerName = SteamFriends.GetFriendPersonaName(steamIDUser);
                        if (_inputLock.text != playerName)
                        {
                            isAllowed = false;
                        }
                    }
                }

                if (!isAllowed)
                {
                    NetworkMessage.Send(steamIDUser, NetworkMessageType.JoinRequestDenied);
                    return;
                }

                // The host sends the scenario file stored by CreateGame as setup data, then enters
                // the game itself unless the debug client simulation is on.
                string jsonScenario = File.ReadAllText(_tempFilePath);
                NetworkMessage.Send_SetupData(steamIDUser, jsonScenario);

                if (!GameGlobal.Debug_MultiplayerSimulateClient)
                {
                    GameGlobal.WaitingDialog.Hide();
                    // Hide leaves both lobbies, so the hosted game disappears from the list and
                    // later requests are denied.
                    Hide(true, true);

                    PreGameManager.LoadInGame(_tempFilePath, null, _tempIsHostAxis, null, true, true, steamIDUser, _tempTypeOfScenario);
                }
            }
            else if (networkMessageType == NetworkMessageType.Status_SetupData)
            {
                // Setup data is accepted only from the HostID of the lobby this client asked to
                // join; other senders are ignored.
                if (_joinedLobby == CSteamID.Nil || SteamMatchmaking.GetLobbyData(_joinedLobby, "HostID") != steamIDUser.ToString())
                {
                    return;
                }

                Message_SetupData message_SetupData = NetworkMessage.GetMessageObject<Message_SetupData>(buffer, start);
                bool isHostAxis = bool.Parse(SteamMatchmaking.GetLobbyData(_joinedLobby, "IsHostAxis"));
                GameModeType typeOfScenario = (GameModeType)System.Enum.Parse(typeof(GameModeType), SteamMatchmaking.GetLobbyData(_joinedLobby, "ScenarioType"));

                GameGlobal.TimeMode = message_SetupData.TimeMode;

                GameGlobal.WaitingDialog.Hide();
                Hide(true, true);

                // The client plays the side opposite to the host's and passes the host's id as the
                // peer.
                PreGameManager.LoadInGame(_tempFilePath, message_SetupData.JsonScenario, !isHostAxis, null, true, false, steamIDUser, typeOfScenario);
            }
            else if (networkMessageType == NetworkMessageType.JoinRequestDenied)
            {
                GameGlobal.WaitingDialog.Hide();
                GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Request denied");
            }
        }
    }

    /// <summary>
    /// Leaves the hosted game and refreshes at once instead of waiting for the lobby-data callback.
    /// </summary>
    public void ButtonLeaveGame_Click()
    {
        LeaveGameLobby();
        RefreshData();
    }

    /// <summary>
    /// Returns the colour already given to this user. Otherwise it takes the first remaining
    /// palette entry, or "FFFFFF" once all six are used, and remembers it. For example, the seventh
    /// distinct user gets FFFFFF.
    /// </summary>
    private string GetPlayerColor(CSteamID steamIDUser)
    {
        for (int i = 0; i < _playerColors.Count; i++)
        {
            if (_playerColors[i].Key == steamIDUser.m_SteamID)
            {
                return _playerColors[i].Value;
            }
        }

        string result = "FFFFFF";
        if (_colors.Count > 0)
        {
            result = _colors.PopAt(0);
        }

        _playerColors.Add(new KeyValuePair<ulong, string>(steamIDUser.m_SteamID, result));

        return result;
    }

    public void ToggleLock_ValueChanged(bool value)
    {
        UpdateInputLock();
    }

    /// <summary>
    /// The name field is editable only while the lock toggle is on.
    /// </summary>
    private void UpdateInputLock()
    {
        _inputLock.interactable = _toggleLock.GetComponent<Toggle>().isOn;
    }

    private void OnGUI()
    {
    }
}
