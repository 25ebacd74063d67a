/*
 * Shows a small dialog that offers to start a new scenario or load one, using the multiplayer flag
 * remembered by Show. Each button hides the panel and raises OnPanelClosed, with true for the
 * scenario choices and false for Close or Escape.
 */
using UnityEngine;

public class DialogScenario : MonoBehaviour
{
    #region Variables

    public delegate void DialogScenarioClosedEvent(bool isOk);
    public event DialogScenarioClosedEvent OnPanelClosed;

    private bool _isMultiplayer;

    #endregion Variables

    #region UI events

    private void Awake()
    {
        GameGlobal.Sound.InitializeUISounds(this.transform);
    }

    // Update is called once per frame
    void Update()
    {
        // exit if the dialog is not visible
        if (!GameGlobal.IsTopmostDialog(this.gameObject))
        {
            // Escape is ignored while another dialog is on top.
            return;
        }
        else if (Input.GetKeyDown(KeyCode.Escape)) // close
        {
            ButtonClose_Click();
        }

        // checking resolution shortcut keys        
        GameManager.CheckResolutionKeys();
    }

    #endregion UI events

    #region Show/hide methods

    public void Show(bool isMultiplayer)
    {
        _isMultiplayer = isMultiplayer;
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    #endregion Show/hide methods

    #region Buttons

    public void ButtonNewScenario_Click()
    {
        // The multiplayer flag fills both flag arguments, and the scenario screen opens before
        // this dialog hides and notifies its listeners.
        GameGlobal.ScenarioScreen.Show(GameModeType.NewScenario, _isMultiplayer, _isMultiplayer);
        Hide();

        // raise event
        if (OnPanelClosed != null)
        {
            OnPanelClosed(true);
        }
    }

    public void ButtonLoadScenario_Click()
    {
        GameGlobal.ScenarioScreen.Show(GameModeType.LoadScenario, _isMultiplayer, _isMultiplayer);
        Hide();

        // raise event
        if (OnPanelClosed != null)
        {
            OnPanelClosed(true);
        }
    }

    public void ButtonClose_Click()
    {
        Hide();

        // raise event
        if (OnPanelClosed != null)
        {
            OnPanelClosed(false);
        }
    }

    #endregion Buttons
}
