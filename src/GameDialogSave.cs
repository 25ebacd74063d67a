/// <summary>
/// Saves a GameDialog's text and rebuilds the dialog from that text alone.
/// </summary>
[System.Serializable]
public class GameDialogSave
{
    public string Text;

    public GameDialogSave(GameDialog gameDialog)
    {
        Text = gameDialog.Text;
    }

    public GameDialog Create()
    {
        GameDialog gameDialog = new GameDialog(
            Text);

        return gameDialog;
    }
}
