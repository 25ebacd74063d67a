/*
 * Drives a two-part chat overlay: a full chat window toggled with Tab, and a short popup for
 * incoming messages that shows for five seconds while the window is closed. Initialize caches the
 * child transforms, and InsidePanel and Update rely on them. When Return is pressed, the entered
 * text is sent to the opponent as a length-prefixed UTF-8 message and echoed locally through
 * AddMessage.
 */
using System;
using System.IO;
using System.Text;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelChat : MonoBehaviour
{
    public GameObject _textItem;
    
    /// <summary>
    /// Seconds the incoming-message popup stays visible. Update counts it down and clamps it at
    /// zero.
    /// </summary>
    private float _timeToHide = 0;
    public bool IsOpen = false;

    private Transform _messageTransform;
    private Transform _chatTransform;
    private Transform _chatScroll;
    private Transform _chatContent;
    private TMP_InputField _chatInput;

    private void Start()
    {
        UpdateUIScale();
    }

    public void UpdateUIScale()
    {
        transform.localScale = new Vector3(GameGlobal.UIScale, GameGlobal.UIScale, GameGlobal.UIScale);
    }

    public void Initialize()
    {
        _messageTransform = transform.Find("Message");
        _chatTransform = transform.Find("Chat");
        _chatScroll = _chatTransform.Find("ScrollView");
        _chatContent = _chatScroll.GetComponent<ScrollRect>().content.transform;
        _chatInput = _chatTransform.Find("Input").GetComponent<TMP_InputField>();
        
        _chatTransform.gameObject.SetActive(false);
        _messageTransform.gameObject.SetActive(false);
    }

    public bool InsidePanel(Vector3 point)
    {
        if ((_messageTransform.gameObject.activeInHierarchy && 
             RectTransformUtility.RectangleContainsScreenPoint(_messageTransform.GetComponent<RectTransform>(), point)) ||
            (_chatTransform.gameObject.activeInHierarchy && 
             RectTransformUtility.RectangleContainsScreenPoint(_chatTransform.GetComponent<RectTransform>(), point)))
        {
            return true;
        }
        
        return false;
    }

    private void Update()
    {
        _timeToHide -= Time.deltaTime;
        if (_timeToHide <= 0)
        {
            _timeToHide = 0;
        }

        bool wasOpen = IsOpen;
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            IsOpen = !IsOpen;

            if (!IsOpen)
            {
                // Closing the window clears the timer, so a recent message does not pop up again.
                _timeToHide = 0;
            }
        }

        _chatTransform.gameObject.SetActive(IsOpen);
        // The popup only shows while the window is closed and the timer is still running.
        _messageTransform.gameObject.SetActive(!IsOpen && _timeToHide > 0);

        // Focus is given only when the window changes from closed to open, not on every frame it
        // stays open.
        if (IsOpen && IsOpen != wasOpen)
        {
            SetFocusOnChat();
        }
    }

    public void ChatInput_OnEndEdit(string value)
    {
        // End-edit also fires when focus is lost. Requiring Return this frame means clicking away
        // does not send anything.
        if (Input.GetKeyDown(KeyCode.Return) && _chatInput.text != "")
        {
            MemoryStream m = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(m);
            // The wire format is a one-byte message type, a four-byte length and the UTF-8 bytes.
            // For "hi" that is 1 + 4 + 2 = 7 bytes.
            writer.Write((byte)NetworkMessageType.Data_Chat);
            byte[] stringBytes = Encoding.UTF8.GetBytes(_chatInput.text);
            writer.Write(stringBytes.Length);
            writer.Write(stringBytes);
            byte[] data = m.ToArray();

            NetworkMessage.SendBytes(GameGlobal.Multiplayer_OpponentID, data);

            AddMessage(SteamFriends.GetPersonaName(), _chatInput.text, transform);
            _chatInput.text = "";

            SetFocusOnChat();
        }
    }

    private void SetFocusOnChat()
    {
        _chatInput.Select();
        _chatInput.ActivateInputField();
    }

    public void AddMessage(string player, string message, bool isHostMessage)
    {
        string finalMessage = String.Format("[{0}] {1}", player, message);

        GameObject newItem = Instantiate(_textItem, _chatContent);
        newItem.transform.Find("ItemText").GetComponent<RectTransform>().sizeDelta = new Vector2(600, 24);
        newItem.transform.Find("ItemText").GetComponent<TextMeshProUGUI>().text = finalMessage;
        
        // The layout is rebuilt first so the content size includes the new line. Otherwise
        // scrolling to 0, the bottom, would stop short of it.
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)_chatScroll);
        _chatScroll.GetComponent<ScrollRect>().verticalNormalizedPosition = 0;

        // Only messages not marked as host messages refresh the popup and restart its five-second
        // timer.
        if (!isHostMessage)
        {
            _messageTransform.Find("Text").GetComponent<TextMeshProUGUI>().text = finalMessage;
            _timeToHide = 5;
        }
    }
}
