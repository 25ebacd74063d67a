/*
 * Holds a dialog's text, which is set once by the constructor.
 */
using UnityEngine;

public class GameDialog
{
    public string Text;

    public GameDialog(string text)
    {
        Text = text;
    }
}
