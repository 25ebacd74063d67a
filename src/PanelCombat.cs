/*
 * Shows a combat breakdown table for the selected or hovered stack. The rows come from one of
 * three sources: an ongoing combat, an artillery strike target, or an air strike target.
 * UpdatePanel builds the CombatData list and feeds it row by row to PanelCombatDetail. The detail
 * rows add into shared lists that end up as at most two defender total rows, with a separator
 * placed between them. Rows are reused and grown as needed, and the panel hides itself when there
 * is no data. Static helpers supply the morale colour scale, the sign prefix and the unit sort
 * order used by the detail and total rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class PanelCombat : MonoBehaviour
{
    public GameObject _combatDetailPrefab;

    /// <summary>
    /// The first four rows come from the scene. Extra rows are added from the prefab on demand and
    /// kept for reuse.
    /// </summary>
    private List<PanelCombatDetail> _detailRows = new List<PanelCombatDetail>();
    private Transform _imageBack;
    private PanelCombatTotal _totalRow1;
    private GameObject _separator;
    private PanelCombatTotal _totalRow2;

    private void Start()
    {
        UpdateUIScale();
    }

    public void UpdateUIScale()
    {
        transform.localScale = new Vector3(GameGlobal.UIScale, GameGlobal.UIScale, GameGlobal.UIScale);
    }

    public void Initialize()
    {
        _imageBack = transform.Find("ImageBack");
        _totalRow1 = _imageBack.Find("Total1").GetComponent<PanelCombatTotal>();
        _separator = _imageBack.Find("Separator").gameObject;
        _totalRow2 = _imageBack.Find("Total2").GetComponent<PanelCombatTotal>();

        // The count check stops repeated Initialize calls from adding the scene rows twice.
        if (_detailRows.Count == 0)
        {
            _detailRows.Add(_imageBack.Find("Detail1").GetComponent<PanelCombatDetail>());
            _detailRows.Add(_imageBack.Find("Detail2").GetComponent<PanelCombatDetail>());
            _detailRows.Add(_imageBack.Find("Detail3").GetComponent<PanelCombatDetail>());
            _detailRows.Add(_imageBack.Find("Detail4").GetComponent<PanelCombatDetail>());
        }

        UpdatePanel();
    }

    public bool InsidePanel(Vector3 point)
    {
        if (!gameObject.activeInHierarchy)
        {
            return false;
        }

        if (RectTransformUtility.RectangleContainsScreenPoint(_imageBack.GetComponent<RectTransform>(), point))
        {
            return true;
        }

        return false;
    }

    public void UpdatePanel()
    {
        StackList stacks = GameGlobal.GameManager.GetSelectedHoverStacks();

        List<CombatData> combatDataList = new List<CombatData>();
        bool airAttacker = false;
        bool multiplyLosses = false;
        
        // These three parallel lists are shared with every detail row. Index 0 and 1 hold the
        // first and second distinct defender and their summed losses.
        List<Unit> totalDefender = new List<Unit>();
        List<int> totalMorale = new List<int>();
        List<float> totalStr = new List<float>();
        
        if (stacks.Count == 1 && stacks[0].InCombat)
        {
            // Sorts by defender type order, then defender name, then attacker type order, then
            // attacker name. Rows for the same defender therefore sit together.
            combatDataList = stacks[0].TargetLosses.OrderBy(x => GetSortingOrder(x.Defender)).ThenBy(x => x.Defender.UnitName)
                .ThenBy(x => GetSortingOrder(x.Attacker)).ThenBy(x => x.Attacker.UnitName).ToList();
            airAttacker = false;
            // Ongoing combat losses are multiplied by 3600 in the detail rows, so they display as
            // per-hour figures.
            multiplyLosses = true;
        }
        else if (GameGlobal.GameManager._orderMode == OrderMode.ArtilleryStrike && GameGlobal.GameManager._orderTarget != null && 
                 GameGlobal.GameManager._orderTarget is Stack)
        {
            Stack targetStack = (Stack)(GameGlobal.GameManager._orderTarget);
            
            // Artillery preview gives one row per defender against the selected artillery unit.
            foreach (Unit defender in targetStack.Units.OrderBy(x => GetSortingOrder(x)).ThenBy(x => x.UnitName).ToList())
            {
                combatDataList.Add(ArtilleryManager.GetArtyCombatData(
                    GameGlobal.GameManager._panelCommand._selectedArtilleryUnit, defender, stacks[0], targetStack, 2));
            }
            airAttacker = false;
            multiplyLosses = false;
        }
        else if (GameGlobal.GameManager._orderMode == OrderMode.AirMissionStrike && GameGlobal.GameManager._orderTarget != null && 
                 GameGlobal.GameManager._orderTarget is Stack)
        {
            Stack targetStack = (Stack)(GameGlobal.GameManager._orderTarget);
            
            List<Unit> defenderList = targetStack.Units.OrderBy(x => GetSortingOrder(x)).ThenBy(x => x.UnitName).ToList(); 
            List<AirUnit> airUnitList = GameGlobal.GameManager._panelInfo.SelectedAirUnits;
            
            foreach (Unit defender in defenderList)
            {
                // Air strike preview gives one row for each defender and air unit pair. Two
                // defenders and three aircraft make six rows.
                foreach (AirUnit airUnit in airUnitList)
                {
                    combatDataList.Add(AirManager.GetAirCombatData(airUnit, defender, targetStack, 2));
                }
            }
            airAttacker = true;
            multiplyLosses = false;
        }

        if (combatDataList.Count > 0)
        {
            for (int i = 0; i < combatDataList.Count; i++)
            {
                if (i >= _detailRows.Count)
                {
                    GameObject newDetail = Instantiate(_combatDetailPrefab, _imageBack);
                    _detailRows.Add(newDetail.GetComponent<PanelCombatDetail>());
                }
                
                _detailRows[i].UpdateDetailRow(combatDataList[i], airAttacker, multiplyLosses, totalDefender, totalMorale, totalStr);
            }
        }

        // Rows left over from a larger earlier list are cleared and hidden.
        for (int i = combatDataList.Count; i < _detailRows.Count; i++)
        {
            _detailRows[i].UpdateDetailRow(null);
        }

        if (totalDefender.Count >= 1)
        {
            _totalRow1.UpdateTotalRow(totalDefender[0], totalMorale[0], totalStr[0]);
        }
        else
        {
            _totalRow1.UpdateTotalRow(null);
        }
        
        if (totalDefender.Count == 2)
        {
            _separator.SetActive(true);
            _totalRow2.UpdateTotalRow(totalDefender[1], totalMorale[1], totalStr[1]);

            // Places the separator and second total by sibling order. With 4 rows the separator
            // goes to index 3 and the second total to index 4.
            int separatorIndex = combatDataList.Count / 2 + 1;
            _separator.transform.SetSiblingIndex(separatorIndex);
            _totalRow2.transform.SetSiblingIndex(separatorIndex + 1);
        }
        else
        {
            _separator.SetActive(false);
            _totalRow2.UpdateTotalRow(null);
        }

        if (combatDataList != null && combatDataList.Count > 0 )
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    private void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Maps the morale-box count to a rich-text colour, from white at one box or fewer through
    /// yellows to red above ten.
    /// </summary>
    public static string GetMoraleColor(float moraleLoss)
    {
        int moraleCount =  Stack.GetMoraleBoxCount(moraleLoss, false);
        if (moraleCount <= 1)
        {
            return "#FFFFFF";
        }
        else if (moraleCount == 2)
        {
            return "#FFF79B";
        }
        else if (moraleCount == 3)
        {
            return "#FEF200";
        }
        else if (moraleCount == 4)
        {
            return "#FED700";
        }
        else if (moraleCount == 5)
        {
            return "#FDBE0E";
        }
        else if (moraleCount == 6)
        {
            return "#F9A61A";
        }
        else if (moraleCount == 7)
        {
            return "#FA8C22";
        }
        else if (moraleCount == 8)
        {
            return "#F47621";
        }
        else if (moraleCount == 9)
        {
            return "#F35924";
        }
        else if (moraleCount == 10)
        {
            return "#EE3725";
        }
        else
        {
            return "#EB0023";
        }
    }

    /// <summary>
    /// Returns only the sign. Callers append the absolute value, so -3 shows as "-3" and 0 shows as
    /// "0".
    /// </summary>
    public static string DifferencePrefix(int difference)
    {
        if (difference > 0)
        {
            return "+";
        }
        else if (difference < 0)
        {
            return "-";
        }
        else
        {
            return "";
        }
    }
    
    /// <summary>
    /// Because the tank check comes first, a recon tank still sorts as 1. Any type not listed sorts
    /// last, as 5.
    /// </summary>
    public static int GetSortingOrder(Unit unit)
    {
        if (unit.TypeOfUnit == UnitType.Tank)
        {
            return 1;
        }
        else if (unit.Symbol == UnitSymbol.Recon)
        {
            return 2;
        }
        else if (unit.TypeOfUnit == UnitType.Infantry)
        {
            return 3;
        }
        else if (unit.TypeOfUnit == UnitType.AntiTank)
        {
            return 4;
        }
        else
        {
            return 5;
        }
    }
}
