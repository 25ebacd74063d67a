/*
 * Shows one defender's summed morale and strength loss per hour. It initializes its labels and
 * tooltips on first use, and a null defender clears and hides the row.
 */
using TMPro;
using UnityEngine;

public class PanelCombatTotal : MonoBehaviour
{
    private TextMeshProUGUI _totalName;
    private TextMeshProUGUI _totalMorale;
    private TextMeshProUGUI _totalStr;
    
    private bool _isInitialized;
    
    public void Initialize()
    {
        _totalName = transform.Find("Name").GetComponent<TextMeshProUGUI>();
        _totalMorale = transform.Find("Morale").GetComponent<TextMeshProUGUI>();
        _totalStr = transform.Find("Str").GetComponent<TextMeshProUGUI>();
        
        GameGlobal.TooltipContainer.SetTooltip(_totalName.transform, "Defender", null, "Defending (target) unit");
        GameGlobal.TooltipContainer.SetTooltip(_totalMorale.transform, "Morale Loss (per hour)", null, 
            "Defending unit's total morale loss per hour");
        GameGlobal.TooltipContainer.SetTooltip(_totalStr.transform, "Strength Loss (per hour)", null, 
            "Defending unit's total strength loss per hour");
        
        _isInitialized = true;
    }
    
    public void UpdateTotalRow(Unit defender, int totalMorale = 0, float totalStr = 0)
    {
        if (!_isInitialized)
        {
            Initialize();
        }
        
        if (defender == null)
        {
            _totalName.text = "";
            _totalMorale.text = "";
            _totalStr.text = "";
            
            gameObject.SetActive(false);
        }
        else
        {
            _totalName.text = $"{defender.UnitNameShort}";
            // The colour comes from the integer total, which went through the same morale-box
            // scale as the detail rows. Size tags make the label prefixes smaller than the values.
            _totalMorale.text = $"<color={PanelCombat.GetMoraleColor(totalMorale)}><size=13>MOR:</size> {totalMorale}";
            _totalStr.text = $"<size=10>STR:</size> {Unit.GetStrengthDecimalString(totalStr)}";
            
            gameObject.SetActive(true);
        }
    }
}
