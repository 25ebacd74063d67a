/*
 * Help panel that lists the current hotkey bindings and can open the game manual. Show rebuilds
 * the hotkey text from the GameGlobal hotkey values on every call, so changed bindings appear the
 * next time the panel opens. Hide raises OnPanelClosed.
 */
using UnityEngine;

public class DialogHelp : MonoBehaviour
{
    public delegate void DialogHelpClosedEvent();
    public event DialogHelpClosedEvent OnPanelClosed;

    #region Events

    private void Awake()
    {
        GameGlobal.Sound.InitializeUISounds(transform);
    }

    private void Update()
    {
        if (!GameGlobal.IsTopmostDialog(gameObject))
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes the panel through Hide, which still raises OnPanelClosed.
            Hide();
        }

        GameManager.CheckResolutionKeys();
    }

    #endregion Events

    #region Public voids

    public void Show()
    {
        // The text has three sections separated by blank lines. Each section is headed by an
        // underlined title in TextMeshPro rich-text markup, and each entry is the bound key
        // followed by its action.
        transform.Find("Panel").Find("Hotkeys").Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text = 
            "<u>VIEWS</u>\n" + GameGlobal.Hotkey_ShowHelp + " - show Help\n" + GameGlobal.Hotkey_ShowSupplyView + " - toggle Supply/Map view\n" + GameGlobal.Hotkey_HideRoutedUnits + " - hide Routed units\n" + GameGlobal.Hotkey_HideAllUnits + " - hide all units\n" + GameGlobal.Hotkey_ShowStats + " - show Stats screen\n" + GameGlobal.Hotkey_ShowAll + " - show all\n" + GameGlobal.Hotkey_PeekBottomUnit + " - peek bottom unit\n" + GameGlobal.Hotkey_PeekHexGrid + " - peek hex grid\n\n" +
            "<u>GAMEPLAY</u>\n" + GameGlobal.Hotkey_SpeedUp + " - speed up (Rt), shorten turn (Tb)\n" + GameGlobal.Hotkey_SlowDown + " - slow down (Rt), increase turn (Tb)\n" + GameGlobal.Hotkey_Pause + " - pause/unpause (Real-Time)\n" + GameGlobal.Hotkey_NextTurn + " - next turn (Turn-Based)\n" + GameGlobal.Hotkey_ToggleTimeMode + " - toggle Real-Time/Turn-Based\n\n" +
            "<u> CAMERA </u>\n" + GameGlobal.Hotkey_ZoomIn + " - zoom in\n" + GameGlobal.Hotkey_ZoomOut + " - zoom out\n" + GameGlobal.Hotkey_ScrollLeft + " - scroll left\n" + GameGlobal.Hotkey_ScrollRight + " - scroll right\n" + GameGlobal.Hotkey_ScrollUp + " - scroll up\n" + GameGlobal.Hotkey_ScrollDown + " - scroll down";

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        
        if (OnPanelClosed != null)
        {
            OnPanelClosed();
        }
    }

    #endregion Public voids

    #region Buttons

    public void ButtonManual_Click()
    {
        // Application.OpenURL passes the path to the operating system, which opens it with its
        // default handler.
        Application.OpenURL(GameGlobal.GameManualPath);
    }

    #endregion Buttons
}
