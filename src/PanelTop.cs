using UnityEngine;

/// <summary>
/// Top bar; currently only toggles the supply view indicator.
/// </summary>
public class PanelTop : MonoBehaviour
{
    // first routine called when script is instantiated 
    private void Start()
    {
        UpdateUIScale();
    }

    // Update UI Scale 
    public void UpdateUIScale()
    {
        transform.localScale = new Vector3(GameGlobal.UIScale, GameGlobal.UIScale, GameGlobal.UIScale);
    }

    public void Initialize()
    {
        // update info
        UpdatePanel();
    }

    // actions to do after every change on map
    public void UpdatePanel()
    {
        // Mirrors the game manager's supply-view flag; call after the flag changes.
        transform.Find("SupplyView").gameObject.SetActive(GameGlobal.GameManager.ShowSupplies);
    }
}
