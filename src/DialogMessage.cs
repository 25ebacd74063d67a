/*
 * Shared message box that shows text with one of three button sets and reports which button closed
 * it. Callers subscribe to OnPanelClosed before calling Show and read Argument in their handler to
 * tell their questions apart. Escape presses Cancel when a Cancel button is visible, otherwise OK
 * in an OK-only box.
 */
using UnityEngine;

public class DialogMessage : MonoBehaviour
{
    public delegate void DialogMessageClosedEvent(DialogMessageButton button);
    public event DialogMessageClosedEvent OnPanelClosed;

    /// <summary>
    /// Caller tag from the last Show. Hide does not clear it, so handlers can still read it while
    /// OnPanelClosed runs.
    /// </summary>
    public string Argument = "";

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

        bool escapeHandled = false;
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Either group's Cancel button counts. activeInHierarchy is false while a button's
            // group is inactive, so only the visible group can match.
            if (transform.Find("ImageBack").Find("ButtonsOKCancel").Find("ButtonCancel").gameObject.activeInHierarchy || transform.Find("ImageBack").Find("ButtonsYesNoCancel").Find("ButtonCancel").gameObject.activeInHierarchy)
            {
                escapeHandled = true;
                BtnCancel_Click();
            }
        }

        // In an OK-only message, Escape counts as OK. After a Cancel in this frame the
        // Escape is already handled, so this check does not fire.
        if (!escapeHandled && Input.GetKeyDown(KeyCode.Escape))
        {
            if (transform.Find("ImageBack").Find("ButtonsOKOnly").Find("ButtonOK").gameObject.activeInHierarchy)
            {
                BtnOK_Click();
            }
        }

        GameManager.CheckResolutionKeys();
    }

    #endregion Events

    #region Public voids

    public void Show(DialogMessageType dialogMessageType, string text, string argument = null)
    {
        // Omitting argument sets Argument to null, which replaces the tag from any earlier
        // message.
        Argument = argument;

        transform.Find("ImageBack").Find("TextMessage").GetComponent<TMPro.TextMeshProUGUI>().SetText(text, true);
        // Each of the three types turns on only its own button group and turns off the other two.
        transform.Find("ImageBack").Find("ButtonsOKOnly").gameObject.SetActive(dialogMessageType == DialogMessageType.OKOnly);
        transform.Find("ImageBack").Find("ButtonsOKCancel").gameObject.SetActive(dialogMessageType == DialogMessageType.OKCancel);
        transform.Find("ImageBack").Find("ButtonsYesNoCancel").gameObject.SetActive(dialogMessageType == DialogMessageType.YesNoCancel);

        gameObject.SetActive(true);
    }

    public void Hide(DialogMessageButton dialogMessageButton)
    {
        // The text is cleared and the panel hidden before listeners run, so a handler can call
        // Show again without its new text being wiped.
        ClearForm();
        gameObject.SetActive(false);
        
        if (OnPanelClosed != null)
        {
            OnPanelClosed(dialogMessageButton);
        }
    }

    #endregion Public voids

    #region Private voids

    private void ClearForm()
    {
        transform.Find("ImageBack").Find("TextMessage").GetComponent<TMPro.TextMeshProUGUI>().SetText("", true);
    }

    #endregion Private voids

    #region Buttons

    public void BtnOK_Click()
    {
        Hide(DialogMessageButton.OK);
    }

    public void BtnCancel_Click()
    {
        Hide(DialogMessageButton.Cancel);
    }

    public void BtnYes_Click()
    {
        Hide(DialogMessageButton.Yes);
    }

    public void BtnNo_Click()
    {
        Hide(DialogMessageButton.No);
    }

    #endregion Buttons
}
