/*
 * Displays one attacker-against-defender line of the combat table and adds its losses into the
 * defender totals that PanelCombat passes in. It initializes lazily, finding its child labels and
 * setting their fixed tooltips on first use. A null CombatData clears and hides the row.
 */
using TMPro;
using UnityEngine;

public class PanelCombatDetail : MonoBehaviour
{
    private TextMeshProUGUI _detailName;
    private TextMeshProUGUI _detailMorale;
    private TextMeshProUGUI _detailDiff;
    private TextMeshProUGUI _detailEff;

    private bool _isInitialized;

    public void Initialize()
    {
        _detailName = transform.Find("Name").GetComponent<TextMeshProUGUI>();
        _detailMorale = transform.Find("Morale").GetComponent<TextMeshProUGUI>();
        _detailDiff = transform.Find("Diff").GetComponent<TextMeshProUGUI>();
        _detailEff = transform.Find("Eff").GetComponent<TextMeshProUGUI>();

        GameGlobal.TooltipContainer.SetTooltip(_detailName.transform, "Attacker", null, "Attacking unit");
        GameGlobal.TooltipContainer.SetTooltip(_detailMorale.transform, "Morale Loss (per hour)", null, 
            "Defending unit's morale loss per hour\n(inflicted by this Attacker)");
        
        _isInitialized = true;
    }
    
    /// <summary>
    /// When detailData is not null, the three total lists must not be null, because the
    /// accumulation at the end writes into them.
    /// </summary>
    public void UpdateDetailRow(CombatData detailData, bool airAttacker = false, bool multiplyLosses = false, 
        System.Collections.Generic.List<Unit> totalDefender = null, 
        System.Collections.Generic.List<int> totalMorale = null, 
        System.Collections.Generic.List<float> totalStr = null)
    {
        if (!_isInitialized)
        {
            Initialize();
        }
        
        if (detailData == null)
        {
            _detailName.text = "";
            _detailMorale.text = "";
            _detailDiff.text = "";
            _detailEff.text = "";

            // This removes the tooltip on the row's own transform. The label tooltips set in
            // Initialize are stored under the child transforms.
            GameGlobal.TooltipContainer.RemoveTooltip(transform);
            
            gameObject.SetActive(false);
        }
        else
        {
            // With multiplyLosses a MoraleLoss of 0.001 becomes 3.6, which shows as 4. The colour
            // is chosen from the unrounded 3.6.
            float moraleLoss = multiplyLosses ? detailData.MoraleLoss * 3600 : detailData.MoraleLoss;
            int moraleLossInt = Mathf.CeilToInt(moraleLoss);
            float str = multiplyLosses ? detailData.Loss * 3600 : detailData.Loss;

            string name = airAttacker ? PanelInfo.GetAirUnitName(detailData.AirAttacker.Model) : detailData.Attacker.UnitNameShort;
            _detailName.text = $"{name}";
            _detailMorale.text = $"<color={PanelCombat.GetMoraleColor(moraleLoss)}>{moraleLossInt}";
            _detailDiff.text = $"{PanelCombat.DifferencePrefix(detailData.Difference)}{Mathf.Abs(detailData.Difference)}";
            // An efficiency of 0.85 is shown as "85%".
            _detailEff.text = $"{(Mathf.RoundToInt((detailData.Efficency) * 100))}%";

            // The modifier sections are added to the tooltip only when there is modifier text.
            string tooltipDiffModifiers = detailData.TooltipDiff != "" ? "\n\nCOMBAT SHIFTS:\n" + detailData.TooltipDiff : "";
            string tooltipEffModifiers = detailData.TooltipEff != "" ? "\n\nEFFICIENCY MODIFIERS:\n" + detailData.TooltipEff : "";
            GameGlobal.TooltipContainer.SetTooltip(_detailDiff.transform, "Combat Differential (DIFF)", null, 
                "Combat values difference\nbetween Attacker and Defender" + tooltipDiffModifiers);
            GameGlobal.TooltipContainer.SetTooltip(_detailEff.transform, "Combat Efficiency (EFF)", null, 
                "Attacker's actual combat strength" + tooltipEffModifiers);

            // The first defender seen takes slot 0 and the next different one takes slot 1. A
            // third distinct defender matches no branch and is left out of the totals.
            if (totalDefender.Count == 0)
            {
                totalDefender.Add(detailData.Defender);
                totalMorale.Add(moraleLossInt);
                totalStr.Add(str);
            }
            else if (totalDefender.Count == 1 && totalDefender[0] != detailData.Defender)
            {
                totalDefender.Add(detailData.Defender);
                totalMorale.Add(moraleLossInt);
                totalStr.Add(str);
            }
            else if (totalDefender.Count > 0 && totalDefender[0] == detailData.Defender)
            {
                // Totals add the rounded-up integer per row, so two rows of 0.3 add up to 2 rather
                // than 1.
                totalMorale[0] += moraleLossInt;
                totalStr[0] += str;
            }
            else if (totalDefender.Count > 1 && totalDefender[1] == detailData.Defender)
            {
                totalMorale[1] += moraleLossInt;
                totalStr[1] += str;
            }

            gameObject.SetActive(true);
        }
    }
}
