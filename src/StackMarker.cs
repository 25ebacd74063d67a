/*
 * Spawns a temporary world marker from a prefab that shows a text label, and the marker destroys
 * its own GameObject about ten seconds later.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class StackMarker : MonoBehaviour
{
    private float _timeToDestroy = 10f;

    void Start()
    {
    }

    void Update()
    {
        // Counting down by frame time makes the lifetime independent of frame rate.
        _timeToDestroy -= Time.deltaTime;
        if (_timeToDestroy <= 0f)
        {
            Destroy(this.gameObject);
        }
    }

    public static StackMarker CreateMarker(Vector3 position, string text)
    {
        GameObject go = Instantiate(GameGlobal.PrefabStackMarker, GameGlobal.DynamicFolder);
        go.transform.position = position;

        TextMeshProUGUI tmpGuiPanel = go.transform.Find("Canvas").Find("Text").GetComponent<TextMeshProUGUI>();
        tmpGuiPanel.text = text;

        return go.GetComponent<StackMarker>();
    }
}
