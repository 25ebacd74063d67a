/*
 * Builds one entry of an order-of-battle list for a single Group. SetGroup shows the group's name
 * and emblem and collects the scenario units whose GroupName matches it. Units without a regiment
 * fill the group row. Units with a regiment are grouped into up to five regiment rows. FillRow
 * fills each row's OOBUnit slots and returns its strength and kill sums, which SetGroup adds up
 * for the group tooltip. HasRegiment decides which row a unit goes in, and UnitOrder sets the sort
 * order within each row.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OOBItem : MonoBehaviour
{
    /// <summary>
    /// Scans all of ScenarioData.Units on each call. The item's hierarchy must already contain
    /// GroupName, Emblem with all the named children, GroupRow, and RegimentRow1 to RegimentRow5.
    /// </summary>
    public void SetGroup(Group group, GameObject parentDialog)
    {
        transform.Find("GroupName").GetComponent<TMPro.TextMeshProUGUI>().text = group.FullName;

        // Each emblem is shown when the group itself or its ParentDivision matches that emblem's
        // name, so subgroups show their division's emblem.
        Transform art = transform.Find("Emblem");
        GameObject oneArm = art.Find("1 Arm").gameObject;
        GameObject oneSA = art.Find("1 SA").gameObject;
        GameObject twoArm = art.Find("2 Arm").gameObject;
        GameObject twoNZ = art.Find("2 NZ").gameObject;
        GameObject twoSA = art.Find("2 SA").gameObject;
        GameObject fourIN = art.Find("4 IN").gameObject;
        GameObject fiveIN = art.Find("5 IN").gameObject;
        GameObject sevenArm = art.Find("7 Arm").gameObject;
        GameObject nineAUS = art.Find("9 AUS").gameObject;
        GameObject tenArm = art.Find("10 Arm").gameObject;
        GameObject tenIN = art.Find("10 IN").gameObject;
        GameObject f44Inf = art.Find("44 Inf").gameObject;
        GameObject f50Inf = art.Find("50 Inf").gameObject;
        GameObject f51Inf = art.Find("51 Inf").gameObject;
        GameObject f70Inf = art.Find("70 Inf").gameObject;
        GameObject ff = art.Find("FF").gameObject;
        GameObject pol = art.Find("POL").gameObject;
        GameObject f15Pz = art.Find("15 Pz").gameObject;
        GameObject f21Pz = art.Find("21 Pz").gameObject;
        GameObject f90lt = art.Find("90 lt").gameObject;
        GameObject f164lt = art.Find("164 lt").gameObject;
        GameObject italianInf = art.Find("ItalianInf").gameObject;
        GameObject italianMotMech = art.Find("ItalianMotMech").gameObject;
        GameObject defaultGerman = art.Find("DefaultGerman").gameObject;
        GameObject defaultItalian = art.Find("DefaultItalian").gameObject;
        GameObject defaultBritish = art.Find("DefaultBritish").gameObject;

        oneArm.SetActive(group.Name == "1 Arm" || group.ParentDivision == "1 Arm");
        oneSA.SetActive(group.Name == "1 SA" || group.ParentDivision == "1 SA");
        twoArm.SetActive(group.Name == "2 Arm" || group.ParentDivision == "2 Arm");
        twoNZ.SetActive(group.Name == "2 NZ" || group.ParentDivision == "2 NZ");
        twoSA.SetActive(group.Name == "2 SA" || group.ParentDivision == "2 SA");
        fourIN.SetActive(group.Name == "4 IN" || group.ParentDivision == "4 IN");
        fiveIN.SetActive(group.Name == "5 IN" || group.ParentDivision == "5 IN");
        sevenArm.SetActive(group.Name == "7 Arm" || group.ParentDivision == "7 Arm");
        nineAUS.SetActive(group.Name == "9 AUS" || group.ParentDivision == "9 AUS");
        tenArm.SetActive(group.Name == "10 Arm" || group.ParentDivision == "10 Arm");
        tenIN.SetActive(group.Name == "10 IN" || group.ParentDivision == "10 IN");
        f44Inf.SetActive(group.Name == "44 Inf" || group.ParentDivision == "44 Inf");
        f50Inf.SetActive(group.Name == "50 Inf" || group.ParentDivision == "50 Inf");
        f51Inf.SetActive(group.Name == "51 Inf" || group.ParentDivision == "51 Inf");
        f70Inf.SetActive(group.Name == "70 Inf" || group.ParentDivision == "70 Inf");
        ff.SetActive(group.Name == "FF" || group.ParentDivision == "FF");
        pol.SetActive(group.Name == "POL" || group.ParentDivision == "POL");
        f15Pz.SetActive(group.Name == "15 Pz" || group.ParentDivision == "15 Pz");
        // This emblem matches two names, so groups named "5 lt" or under "5 lt" also show it.
        f21Pz.SetActive(group.Name == "21 Pz" || group.Name == "5 lt" || group.ParentDivision == "21 Pz" || group.ParentDivision == "5 lt");
        f90lt.SetActive(group.Name == "90 lt" || group.ParentDivision == "90 lt");
        f164lt.SetActive(group.Name == "164 lt" || group.ParentDivision == "164 lt");
        // Several named groups share one emblem, checked against both Name and ParentDivision.
        italianInf.SetActive(group.Name == "Pistoia" || group.Name == "Pavia" || group.Name == "Bologna" || group.Name == "Brescia" || group.Name == "Savona" || group.Name == "Sabrata" || group.ParentDivision == "Pistoia" || group.ParentDivision == "Pavia" || group.ParentDivision == "Bologna" || group.ParentDivision == "Brescia" || group.ParentDivision == "Savona" || group.ParentDivision == "Sabrata");
        italianMotMech.SetActive(group.Name == "Trieste" || group.Name == "Trento" || group.Name == "Ariete" || group.Name == "Littorio" || group.Name == "GF" || group.Name == "Folgore" || group.Name == "RECAM" || group.ParentDivision == "Trieste" || group.ParentDivision == "Trento" || group.ParentDivision == "Ariete" || group.ParentDivision == "Littorio" || group.ParentDivision == "GF" || group.ParentDivision == "Folgore" || group.ParentDivision == "RECAM");
        UnitCountry country = group.GetCountry();
        // The default emblems must be set after all the specific ones, because they read
        // activeSelf to appear only when no specific emblem of their side is shown. GermanyItaly
        // counts as German here. The Italian default only checks the two shared Italian emblems.
        defaultGerman.SetActive((country == UnitCountry.Germany || country == UnitCountry.GermanyItaly) && !f15Pz.activeSelf && !f21Pz.activeSelf && !f90lt.activeSelf && !f164lt.activeSelf && !italianInf.activeSelf && !italianMotMech.activeSelf);
        defaultItalian.SetActive(country == UnitCountry.Italy && !italianInf.activeSelf && !italianMotMech.activeSelf);
        defaultBritish.SetActive(country == UnitCountry.Britain && !oneArm.activeSelf && !oneSA.activeSelf && !twoArm.activeSelf && !twoNZ.activeSelf && !twoSA.activeSelf && !fourIN.activeSelf && !fiveIN.activeSelf && !sevenArm.activeSelf && !nineAUS.activeSelf && !tenArm.activeSelf && !tenIN.activeSelf && !f44Inf.activeSelf && !f50Inf.activeSelf && !f51Inf.activeSelf && !f70Inf.activeSelf && !ff.activeSelf && !pol.activeSelf);

        List<Unit> groupUnits = new List<Unit>();
        foreach (Unit x in ScenarioData.Units)
        {
            if (x.GroupName == group.Name)
            {
                groupUnits.Add(x);
            }
        }

        // Running totals over every filled row; they feed only the group tooltip at the end.
        float groupStartingStrength = 0;
        float groupStrength = 0;
        float groupEnemiesKilled = 0;

        // Units with no regiment go in the group row. They are sorted by UnitOrder, then short
        // name, then full name. For example, a German tank (22) comes before a British infantry
        // unit (41).
        List<Unit> groupUnitsOrdered = Enumerable.ThenBy(Enumerable.ThenBy(Enumerable.OrderBy(groupUnits.Where(x => !HasRegiment(x)), x => UnitOrder(x)), x => x.UnitNameShort), x => x.UnitName).ToList();
        // This checks every unit in the group, including regiment members, so one active regiment
        // unit is enough to show the group row as active.
        bool groupRowActive = groupUnits.Where(x => x.State == UnitState.Active).Count() > 0;

        FillRow("GroupRow", true, group, groupUnitsOrdered, groupRowActive, out float rowStartingStrength, out float rowStrength, out float rowEnemiesKilled, parentDialog);
        groupStartingStrength = groupStartingStrength + rowStartingStrength;
        groupStrength = groupStrength + rowStrength;
        groupEnemiesKilled = groupEnemiesKilled + rowEnemiesKilled;

        // Except leaves exactly the units that have a regiment, and it also drops duplicate
        // entries. Sorting by RegimentName first keeps each regiment's units together in sorted
        // order.
        List<Unit> regimentUnitsOrdered = Enumerable.ThenBy(Enumerable.ThenBy(Enumerable.ThenBy(Enumerable.OrderBy(Enumerable.Except(groupUnits, groupUnitsOrdered), x => x.RegimentName), x => UnitOrder(x)), x => x.UnitNameShort), x => x.UnitName).ToList();
        // Distinct regiment names in the order they first appear. Because of the sort, that is
        // regiment-name order, and position i-1 gives RegimentRow i.
        List<string> regiments = new List<string>();

        foreach (Unit u in regimentUnitsOrdered)
        {
            if (!regiments.Contains(u.RegimentName))
            {
                regiments.Add(u.RegimentName);
            }
        }

        // All five regiment rows are always filled. Rows beyond the number of regiments get an
        // empty list, which makes FillRow hide them. A sixth or later regiment gets no row and
        // adds nothing to the totals.
        for (int i = 1; i <= 5; i++)
        {
            List<Unit> unitsInRegiment = new List<Unit>();
            if (i <= regiments.Count)
            {
                unitsInRegiment = regimentUnitsOrdered.Where(x => x.RegimentName == regiments[i - 1]).ToList();
            }

            bool rowActive = unitsInRegiment.Where(x => x.State == UnitState.Active).Count() > 0;
            FillRow(string.Format("RegimentRow{0}", i), false, group, unitsInRegiment, rowActive, out rowStartingStrength, out rowStrength, out rowEnemiesKilled, parentDialog);
            groupStartingStrength = groupStartingStrength + rowStartingStrength;
            groupStrength = groupStrength + rowStrength;
            groupEnemiesKilled = groupEnemiesKilled + rowEnemiesKilled;
        }

        // The height grows by 80 per regiment row, from 115 with none up to 515 at five or more.
        // For example, 3 regiments give 115 + 3*80 = 355.
        int regimentCount = (regiments.Count);

        if (regimentCount == 0)
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(1110f, 115f);
        }
        else if (regimentCount == 1)
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(1110f, 195f);
        }
        else if (regimentCount == 2)
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(1110f, 275f);
        }
        else if (regimentCount == 3)
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(1110f, 355f);
        }
        else if (regimentCount == 4)
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(1110f, 435f);
        }
        else
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(1110f, 515f);
        }

        // This runs after FillRow has already called SetUnit on this Parent with zero strength,
        // which removes its tooltip. Setting the tooltip here, afterwards, is what leaves the
        // group totals in place.
        Transform parent = transform.Find("GroupRow").Find("Parent");
        // A group whose filled rows have no starting strength gets no strength tooltip.
        if (groupStartingStrength > 0)
        {
            GameGlobal.TooltipContainer.SetTooltip(parent, group.FullName, null, string.Format("Current Strength: {0}\nLost Strength: {1}\nEnemies Destroyed: {2}", Unit.GetStrengthDecimalString(groupStrength), (Unit.GetStrengthDecimal(groupStartingStrength) - Unit.GetStrengthDecimal(groupStrength)).ToString("0.#"), groupEnemiesKilled.ToString("0.#")), parentDialog);
        }
        else
        {
            GameGlobal.TooltipContainer.RemoveTooltip(transform);
        }

    }

    /// <summary>
    /// Fills one row's Unit1 to Unit11 slots from unitList in order and hides the unused slots. The
    /// out values add up only the units that got a slot, so a twelfth unit is neither shown nor
    /// counted. The row's Parent entry is then set up either as the group or as the regiment.
    /// </summary>
    void FillRow(string rowName, bool isGroupRow, Group group, List<Unit> unitList, bool rowActive, out float rowStartingStrength, out float rowStrength, out float rowEnemiesKilled, GameObject parentDialog)
    {
        Transform row = transform.Find(rowName);
        // The Parent entry is shown as active or inactive as a whole, based on rowActive rather
        // than on any single unit.
        UnitState unitsState = rowActive? UnitState.Active : UnitState.Inactive;

        rowStartingStrength = 0;
        rowStrength = 0;
        rowEnemiesKilled = 0;

        for (int i = 1; i <= 11; i++)
        {
            Transform t = row.Find(string.Format("Unit{0}", i));
            if (i <= unitList.Count)
            {
                Unit u = unitList[i-1];
                // Artillery is always "III". Otherwise the starting strength is rounded up: 1
                // gives "I", 2 gives "I+", and anything else gives "II". For example, 1.4 rounds
                // up to 2, giving "I+".
                string formation = "II";
                if (u.Symbol == UnitSymbol.Artillery)
                {
                    formation = "III";
                }
                else if (Mathf.CeilToInt(u.StartingStrengthFloat) == 1)
                {
                    formation = "I";
                }
                else if (Mathf.CeilToInt(u.StartingStrengthFloat) == 2)
                {
                    formation = "I+";
                }
                t.GetComponent<OOBUnit>().SetUnit(OOBUnitType.Unit, u.Country, u.UnitName, u.UnitNameShort, u.State, u.ActivationDate, u.RegimentName, formation, u.Symbol, u.IsHeavy, u.StartingStrengthFloat, u.StrengthFloat, u.EnemiesKilled, parentDialog);
                t.gameObject.SetActive(true);

                rowStartingStrength = rowStartingStrength + u.StartingStrengthFloat;
                rowStrength = rowStrength + u.StrengthFloat;
                rowEnemiesKilled = rowEnemiesKilled + u.EnemiesKilled;
            }
            else
            {
                t.gameObject.SetActive(false);
            }
        }

        // The group's Parent entry gets zero strength, so SetUnit shows no pips for it. The
        // connecting Line only appears when the group row has units of its own.
        if (isGroupRow)
        {
            // A tank symbol is picked when the full name contains any of the listed substrings;
            // otherwise motorised infantry is used.
            UnitSymbol symbol = UnitSymbol.InfantryMot;
            if (group.FullName.Contains("Panzer") || group.FullName.Contains("Corazzat") || group.FullName.Contains("Tank") || group.FullName.Contains("Armour"))
            {
                symbol = UnitSymbol.Tank;
            }
            string formation = group.FullName.Contains("Division") ? "XX" : "X";
            row.Find("Parent").GetComponent<OOBUnit>().SetUnit(OOBUnitType.Group, group.GetCountry(), group.FullName, group.Name, unitsState, null, "", formation, symbol, false, 0, 0, 0, parentDialog);
            row.Find("Line").gameObject.SetActive(unitList.Count > 0);
        }
        else
        {
            // The regiment's country, symbol, heaviness and formation all come from its first unit
            // in sort order. Its strength values are the row sums computed in the loop above.
            if (unitList.Count > 0)
            {
                Unit firstUnitInRegiment = unitList[0];
                string formation = "III";
                // Names containing "Bde" or "Grp" are shown as "X"; all other regiments as "III".
                if (firstUnitInRegiment.RegimentName.Contains("Bde") || firstUnitInRegiment.RegimentName.Contains("Grp"))
                {
                    formation = "X";
                }
                row.Find("Parent").GetComponent<OOBUnit>().SetUnit(OOBUnitType.Regiment, firstUnitInRegiment.Country, firstUnitInRegiment.RegimentName, firstUnitInRegiment.RegimentName, unitsState, null, "", formation, firstUnitInRegiment.Symbol, firstUnitInRegiment.IsHeavy, rowStartingStrength, rowStrength, rowEnemiesKilled, parentDialog);
                row.gameObject.SetActive(true);
            }
            else
            {
                row.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Null and empty names both count as having no regiment.
    /// </summary>
    bool HasRegiment(Unit unit)
    {
        if (unit.RegimentName == null || unit.RegimentName == "")
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Gives a sort key whose tens digit is the category. The order is heavy tank 1, tank 2, recon
    /// 3, infantry 4, heavy anti-tank 5, anti-tank 6, artillery 7. The ones digit is the country:
    /// Britain 1, Germany 2, Italy 3, any other 4. The checks run in this order, so a tank with a
    /// Recon symbol still sorts as a tank.
    /// </summary>
    int UnitOrder(Unit unit)
    {
        if (unit.TypeOfUnit == UnitType.Tank && unit.IsHeavy)
        {
            if (unit.Country == UnitCountry.Britain)
            {
                return 11;
            }
            else if (unit.Country == UnitCountry.Germany)
            {
                return 12;
            }
            else if (unit.Country == UnitCountry.Italy)
            {
                return 13;
            }
            else
            {
                return 14;
            }
        }
        if (unit.TypeOfUnit == UnitType.Tank && !unit.IsHeavy)
        {
            if (unit.Country == UnitCountry.Britain)
            {
                return 21;
            }
            else if (unit.Country == UnitCountry.Germany)
            {
                return 22;
            }
            else if (unit.Country == UnitCountry.Italy)
            {
                return 23;
            }
            else
            {
                return 24;
            }
        }
        if (unit.Symbol == UnitSymbol.Recon)
        {
            if (unit.Country == UnitCountry.Britain)
            {
                return 31;
            }
            else if (unit.Country == UnitCountry.Germany)
            {
                return 32;
            }
            else if (unit.Country == UnitCountry.Italy)
            {
                return 33;
            }
            else
            {
                return 34;
            }
        }
        if (unit.TypeOfUnit == UnitType.Infantry && unit.Symbol != UnitSymbol.Recon)
        {
            if (unit.Country == UnitCountry.Britain)
            {
                return 41;
            }
            else if (unit.Country == UnitCountry.Germany)
            {
                return 42;
            }
            else if (unit.Country == UnitCountry.Italy)
            {
                return 43;
            }
            else
            {
                return 44;
            }
        }
        if (unit.TypeOfUnit == UnitType.AntiTank && unit.IsHeavy)
        {
            if (unit.Country == UnitCountry.Britain)
            {
                return 51;
            }
            else if (unit.Country == UnitCountry.Germany)
            {
                return 52;
            }
            else if (unit.Country == UnitCountry.Italy)
            {
                return 53;
            }
            else
            {
                return 54;
            }
        }
        if (unit.TypeOfUnit == UnitType.AntiTank && !unit.IsHeavy)
        {
            if (unit.Country == UnitCountry.Britain)
            {
                return 61;
            }
            else if (unit.Country == UnitCountry.Germany)
            {
                return 62;
            }
            else if (unit.Country == UnitCountry.Italy)
            {
                return 63;
            }
            else
            {
                return 64;
            }
        }
        if (unit.TypeOfUnit == UnitType.Artillery)
        {
            if (unit.Country == UnitCountry.Britain)
            {
                return 71;
            }
            else if (unit.Country == UnitCountry.Germany)
            {
                return 72;
            }
            else if (unit.Country == UnitCountry.Italy)
            {
                return 73;
            }
            else
            {
                return 74;
            }
        }
        // Units that match no category sort after all others.
        return 999;
    }
}
