/*
 * Shows recent Unity log messages, each prefixed with the game time in seconds, in a 140-pixel
 * strip at the bottom of the screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Logger : MonoBehaviour
{
    static Queue<string> queue = new Queue<string>(6);

    void OnEnable()
    {
        Application.logMessageReceived += HandleLog;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }

    void OnGUI()
    {
        GUILayout.BeginArea(new Rect(0, Screen.height - 140, Screen.width, 140));
        foreach (string t in queue)
        {
            GUILayout.Label(t);
        }
        GUILayout.EndArea();
    }

    void HandleLog(string message, string stackTrace, LogType type)
    {
        queue.Enqueue(Time.time.ToString() + " - " + message);

        // Trimming after each enqueue keeps only the five newest lines on screen.
        if (queue.Count > 5)
            queue.Dequeue();
    }
}
