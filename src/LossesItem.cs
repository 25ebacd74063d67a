/*
 * Fills one row of a losses table, either from a unit, from a named total or as a blank row.
 * SetUnit writes the unit's columns and adds its strength, losses and kills to the caller's ref
 * counters. A caller can therefore carry the same counters across a run of rows and hand them to
 * SetTotal for a summary row. All three methods look up the row's named children on every call.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LossesItem : MonoBehaviour
{
    public void SetUnit(Unit unit, ref int strength, ref int losses, ref int kills)
    {
        // Unit rows always hide the separator line; only SetTotal can show it.
        transform.Find("Line").gameObject.SetActive(false);
        transform.Find("Group").GetComponent<TextMeshProUGUI>().text = unit.GroupName;
        transform.Find("UnitName").GetComponent<TextMeshProUGUI>().text = unit.UnitName;

        string country = "";
        // Countries other than these three leave the column empty.
        if (unit.Country == UnitCountry.Britain) country = "<size=10>BRIT";
        else if (unit.Country == UnitCountry.Germany) country = "<size=10>GER";
        else if (unit.Country == UnitCountry.Italy) country = "<size=10>ITA";

        transform.Find("Country").GetComponent<TextMeshProUGUI>().text = country;

        string type = "";
        // The order of the checks decides the label. Hard tanks are tested before plain tanks, and
        // Recon is tested before the infantry and anti-tank cases. So a recon infantry unit reads
        // Recon, while a recon tank still reads Tank. A unit that matches no case is left blank.
        if (unit.TypeOfUnit == UnitType.Tank && unit.IsHard) type = "Tank<size=10> (HARD)</size>";
        else if (unit.TypeOfUnit == UnitType.Tank) type = "Tank";
        else if (unit.Symbol == UnitSymbol.Recon) type = "Recon";
        else if (unit.TypeOfUnit == UnitType.Infantry && unit.Movement == MovementType.Foot) type = "Infantry<size=10> (FOOT)</size>";
        else if (unit.TypeOfUnit == UnitType.Infantry) type = "Infantry";
        else if (unit.TypeOfUnit == UnitType.AntiTank && unit.IsHard) type = "Anti-Tank<size=10> (HARD)</size>";
        else if (unit.TypeOfUnit == UnitType.AntiTank && unit.Movement == MovementType.Mech) type = "Anti-Tank<size=10> (MECH)</size>";
        else if (unit.TypeOfUnit == UnitType.AntiTank) type = "Anti-Tank";
        else if (unit.TypeOfUnit == UnitType.Artillery) type = "Artillery";

        transform.Find("UnitType").GetComponent<TextMeshProUGUI>().text = type;

        // For artillery, the two attack columns show FP_Modified and Range instead of AFs_Modified
        // and AFh_Modified.
        transform.Find("ATKs").GetComponent<TextMeshProUGUI>().text = (unit.TypeOfUnit == UnitType.Artillery ? unit.FP_Modified.ToString() : unit.AFs_Modified.ToString());
        transform.Find("ATKh").GetComponent<TextMeshProUGUI>().text = (unit.TypeOfUnit == UnitType.Artillery ? unit.Range.ToString() : unit.AFh_Modified.ToString());
        transform.Find("DFN").GetComponent<TextMeshProUGUI>().text = unit.DF_Modified.ToString();
        transform.Find("MOV").GetComponent<TextMeshProUGUI>().text = unit.MovementFactor.ToString();

        int tanks = 0;
        int men = 0;
        // The row shows the strength with the tank count from StrengthInNumbers in brackets; the
        // men count is not displayed.
        Unit.StrengthInNumbers(unit.TypeOfUnit, unit.Country, unit.Strength, ref tanks, ref men);
        transform.Find("Strength").GetComponent<TextMeshProUGUI>().text = unit.Strength + " (" + tanks + ")";

        strength += unit.Strength;

        tanks = 0;
        men = 0;
        // Losses are the starting strength rounded up, minus the current strength: a start of 7.4
        // and a strength of 5 give 8 - 5 = 3. tanks and men are reset before this second call so
        // that nothing carries over from the strength figure.
        int losses2 = (int)Mathf.Ceil(unit.StartingStrengthFloat) - unit.Strength;
        Unit.StrengthInNumbers(unit.TypeOfUnit, unit.Country, losses2, ref tanks, ref men);
        transform.Find("Losses").GetComponent<TextMeshProUGUI>().text = losses2 + " (" + tanks + ")";

        losses += losses2;

        // Mathf.RoundToInt rounds halves to even, so 2.5 shows as 2. The same rounded value is
        // added to the total, so the total equals the sum of the kills shown.
        transform.Find("Kills").GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(unit.EnemiesKilled).ToString();

        kills += Mathf.RoundToInt(unit.EnemiesKilled);

        string status = "";
        // Units in other states leave the column blank; Inactive units read ARRIVING.
        if (unit.State == UnitState.Surrendered) status = "SURRENDERED";
        else if (unit.State == UnitState.Destroyed) status = "DESTROYED";
        else if (unit.State == UnitState.Inactive) status = "ARRIVING";
        transform.Find("Status").GetComponent<TextMeshProUGUI>().text = status;
    }

    /// <summary>
    /// A total of zero or less leaves its column blank; for example, a group with no kills shows an
    /// empty Kills cell.
    /// </summary>
    public void SetTotal(string name, bool showLine, int strength, int losses, int kills)
    {
        transform.Find("Line").gameObject.SetActive(showLine);
        transform.Find("Group").GetComponent<TextMeshProUGUI>().text = name;
        transform.Find("UnitName").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("Country").GetComponent<TextMeshProUGUI>().text = "";

        transform.Find("UnitType").GetComponent<TextMeshProUGUI>().text = "";

        transform.Find("ATKs").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("ATKh").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("DFN").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("MOV").GetComponent<TextMeshProUGUI>().text = "";

        transform.Find("Strength").GetComponent<TextMeshProUGUI>().text = (strength > 0 ? strength.ToString() : "");
        transform.Find("Losses").GetComponent<TextMeshProUGUI>().text = (losses > 0 ? losses.ToString() : "");

        transform.Find("Kills").GetComponent<TextMeshProUGUI>().text = (kills > 0 ? kills.ToString() : "");

        transform.Find("Status").GetComponent<TextMeshProUGUI>().text = "";
    }

    /// <summary>
    /// Clears every column and hides the line, which gives a blank spacer row.
    /// </summary>
    public void SetEmpty()
    {
        transform.Find("Line").gameObject.SetActive(false);
        transform.Find("Group").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("UnitName").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("Country").GetComponent<TextMeshProUGUI>().text = "";

        transform.Find("UnitType").GetComponent<TextMeshProUGUI>().text = "";

        transform.Find("ATKs").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("ATKh").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("DFN").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("MOV").GetComponent<TextMeshProUGUI>().text = "";

        transform.Find("Strength").GetComponent<TextMeshProUGUI>().text = "";
        transform.Find("Losses").GetComponent<TextMeshProUGUI>().text = "";

        transform.Find("Kills").GetComponent<TextMeshProUGUI>().text = "";

        transform.Find("Status").GetComponent<TextMeshProUGUI>().text = "";
    }
}
