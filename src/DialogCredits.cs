/*
 * Shows the credits panel and raises OnPanelClosed when it is hidden. While it is the topmost
 * dialog, Escape closes it just like the close button, and the resolution hotkeys are checked each
 * frame.
 */
using UnityEngine;

public class DialogCredits : MonoBehaviour
{
    public delegate void DialogCreditsClosedEvent();
    public event DialogCreditsClosedEvent OnPanelClosed;

    #region Events

    /// <summary>
    /// UI sounds are set up in Awake, once, when the object first becomes active.
    /// </summary>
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
            ButtonClose_Click();
        }

        GameManager.CheckResolutionKeys();
    }

    #endregion Events

    #region Public voids

    public void Show()
    {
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

    public void ButtonClose_Click()
    {
        Hide();
    }

    #endregion Buttons
}
