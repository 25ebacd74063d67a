/*
 * Shows one entry of the order-of-battle list: a unit, regiment or group. SetUnit writes the name,
 * state text and formation labels. It then turns on the matching icon, strength pips and kill
 * markers. Inactive, destroyed or surrendered entries are dimmed, and a strength tooltip is added
 * or removed.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OOBUnit : MonoBehaviour
{
    /// <summary>
    /// Set on every SetUnit call. Unit entries get the unit's regiment name, while group and
    /// regiment entries get an empty string from FillRow.
    /// </summary>
    public string RegimentName;
    public void SetUnit(OOBUnitType unitType, UnitCountry country, string unitNameFull, string unitNameShort, UnitState unitState, string unitActivationDate, string regimentName, string formation, UnitSymbol symbol, bool isHeavy, float strengthStarting, float strengthCurrent, float enemiesKilled, GameObject parentDialog)
    {
        // Strength is rounded up, so any fraction still counts as a full pip. Kills are rounded to
        // the nearest whole number. For example, starting 2.3 and current 1.2 give 3 and 2.
        int strengthStartingInt = Mathf.CeilToInt(strengthStarting);
        int strengthCurrentInt = Mathf.CeilToInt(strengthCurrent);
        int enemiesKilledInt = Mathf.RoundToInt(enemiesKilled);

        // These states dim the text and icons to 0.35 alpha.
        bool isInvalidState = (unitState == UnitState.Inactive || unitState == UnitState.Destroyed || unitState == UnitState.Surrendered);

        RegimentName = regimentName;
        Color tColor = isInvalidState ? new Color(0.9f, 0.9f, 0.9f, 0.35f) : new Color(0.9f, 0.9f, 0.9f, 1f);

        transform.Find("UnitName").GetComponent<TextMeshProUGUI>().text = unitNameShort;
        transform.Find("UnitName").GetComponent<TextMeshProUGUI>().color = tColor;

        string unitStateText = "";
        // Only inactive entries with a non-empty date show an arrival countdown. The string is
        // parsed with DateTime.Parse, and whole days are counted from the game date. For example,
        // a date ten days after ScenarioData.GameTime.Date gives "(ARRIVES IN 10d)". Group and
        // regiment entries pass null, so they show no countdown.
        if (unitState == UnitState.Inactive && unitActivationDate != null && unitActivationDate != "")
        {
            DateTime activationDate = DateTime.Parse(unitActivationDate);
            unitStateText = string.Format("(ARRIVES IN {0}d)", activationDate.Subtract(ScenarioData.GameTime.Date).Days);
        }
        else if (unitState == UnitState.Destroyed)
        {
            unitStateText = "(DESTROYED)";
        }
        else if (unitState == UnitState.Surrendered)
        {
            unitStateText = "(SURRENDERED)";
        }
        transform.Find("UnitState").GetComponent<TextMeshProUGUI>().text = unitStateText;
        transform.Find("UnitState").GetComponent<TextMeshProUGUI>().color = tColor;

        transform.Find("Formation").GetComponent<TextMeshProUGUI>().text = formation;
        transform.Find("Formation").GetComponent<TextMeshProUGUI>().color = tColor;

        // For each country, the symbol and heaviness tests exclude each other, so at most one icon
        // is shown. GermanyItaly shows its combined icon for any symbol. Other country and symbol
        // pairs show no icon.
        Transform unitIcon = transform.Find("UnitIcon");
        unitIcon.Find("BritA").gameObject.SetActive(country == UnitCountry.Britain && symbol == UnitSymbol.Artillery);
        unitIcon.Find("BritAT").gameObject.SetActive(country == UnitCountry.Britain && symbol == UnitSymbol.AntiTankMot && !isHeavy);
        unitIcon.Find("BritHvyAT").gameObject.SetActive(country == UnitCountry.Britain && symbol == UnitSymbol.AntiTankMot && isHeavy);
        unitIcon.Find("BritHvyT").gameObject.SetActive(country == UnitCountry.Britain && symbol == UnitSymbol.Tank && isHeavy);
        unitIcon.Find("BritI").gameObject.SetActive(country == UnitCountry.Britain && (symbol == UnitSymbol.InfantryFoot || symbol == UnitSymbol.InfantryMot));
        unitIcon.Find("BritRecon").gameObject.SetActive(country == UnitCountry.Britain && symbol == UnitSymbol.Recon);
        unitIcon.Find("BritT").gameObject.SetActive(country == UnitCountry.Britain && symbol == UnitSymbol.Tank && !isHeavy);
        unitIcon.Find("GerA").gameObject.SetActive(country == UnitCountry.Germany && symbol == UnitSymbol.Artillery);
        unitIcon.Find("GerAT").gameObject.SetActive(country == UnitCountry.Germany && symbol == UnitSymbol.AntiTankMot && !isHeavy);
        unitIcon.Find("GerHvyAT").gameObject.SetActive(country == UnitCountry.Germany && symbol == UnitSymbol.AntiTankMot && isHeavy);
        unitIcon.Find("GerHvyT").gameObject.SetActive(country == UnitCountry.Germany && symbol == UnitSymbol.Tank && isHeavy);
        unitIcon.Find("GerI").gameObject.SetActive(country == UnitCountry.Germany && (symbol == UnitSymbol.InfantryFoot || symbol == UnitSymbol.InfantryMot));
        unitIcon.Find("GerMechAT").gameObject.SetActive(country == UnitCountry.Germany && symbol == UnitSymbol.AntiTankMech);
        unitIcon.Find("GerRecon").gameObject.SetActive(country == UnitCountry.Germany && symbol == UnitSymbol.Recon);
        unitIcon.Find("GerT").gameObject.SetActive(country == UnitCountry.Germany && symbol == UnitSymbol.Tank && !isHeavy);
        unitIcon.Find("ItaA").gameObject.SetActive(country == UnitCountry.Italy && symbol == UnitSymbol.Artillery);
        unitIcon.Find("ItaAT").gameObject.SetActive(country == UnitCountry.Italy && symbol == UnitSymbol.AntiTankMot);
        unitIcon.Find("ItaI").gameObject.SetActive(country == UnitCountry.Italy && (symbol == UnitSymbol.InfantryFoot || symbol == UnitSymbol.InfantryMot));
        unitIcon.Find("ItaRecon").gameObject.SetActive(country == UnitCountry.Italy && symbol == UnitSymbol.Recon);
        unitIcon.Find("ItaT").gameObject.SetActive(country == UnitCountry.Italy && symbol == UnitSymbol.Tank);
        unitIcon.Find("GerItaI").gameObject.SetActive(country == UnitCountry.GermanyItaly);

        // Pip n appears only for unit entries whose rounded-up starting strength is at least n. It
        // shows as Company when the rounded-up current strength reaches n and as Dead otherwise.
        // For example, starting 3 and current 2 give Company1, Company2 and Dead3.
        Transform pips = transform.Find("Pips");
        pips.Find("Company1").gameObject.SetActive(unitType == OOBUnitType.Unit && strengthStartingInt >= 1 && strengthCurrentInt >= 1);
        pips.Find("Dead1").gameObject.SetActive(unitType == OOBUnitType.Unit && strengthStartingInt >= 1 && strengthCurrentInt < 1);
        pips.Find("Company2").gameObject.SetActive(unitType == OOBUnitType.Unit && strengthStartingInt >= 2 && strengthCurrentInt >= 2);
        pips.Find("Dead2").gameObject.SetActive(unitType == OOBUnitType.Unit && strengthStartingInt >= 2 && strengthCurrentInt < 2);
        pips.Find("Company3").gameObject.SetActive(unitType == OOBUnitType.Unit && strengthStartingInt >= 3 && strengthCurrentInt >= 3);
        pips.Find("Dead3").gameObject.SetActive(unitType == OOBUnitType.Unit && strengthStartingInt >= 3 && strengthCurrentInt < 3);
        pips.Find("Company4").gameObject.SetActive(unitType == OOBUnitType.Unit && strengthStartingInt >= 4 && strengthCurrentInt >= 4);
        pips.Find("Dead4").gameObject.SetActive(unitType == OOBUnitType.Unit && strengthStartingInt >= 4 && strengthCurrentInt < 4);
        pips.Find("Company5").gameObject.SetActive(unitType == OOBUnitType.Unit && strengthStartingInt >= 5 && strengthCurrentInt >= 5);
        pips.Find("Dead5").gameObject.SetActive(unitType == OOBUnitType.Unit && strengthStartingInt >= 5 && strengthCurrentInt < 5);

        // One marker per rounded kill, capped at five markers.
        Transform enemy = transform.Find("Enemy");
        enemy.Find("Enemy1").gameObject.SetActive(unitType == OOBUnitType.Unit && enemiesKilledInt >= 1);
        enemy.Find("Enemy2").gameObject.SetActive(unitType == OOBUnitType.Unit && enemiesKilledInt >= 2);
        enemy.Find("Enemy3").gameObject.SetActive(unitType == OOBUnitType.Unit && enemiesKilledInt >= 3);
        enemy.Find("Enemy4").gameObject.SetActive(unitType == OOBUnitType.Unit && enemiesKilledInt >= 4);
        enemy.Find("Enemy5").gameObject.SetActive(unitType == OOBUnitType.Unit && enemiesKilledInt >= 5);

        Color iColor = isInvalidState ? new Color(1f, 1f, 1f, 0.35f) : new Color(1f, 1f, 1f, 1f);
        // Every icon child is recoloured, including the hidden ones.
        foreach (Transform child in unitIcon)
        {
            child.GetComponent<Image>().color = iColor;
        }

        // Group entries are passed zero starting strength, so their tooltip is removed here. The
        // caller sets it again afterwards.
        if (strengthStartingInt > 0)
        {
            GameGlobal.TooltipContainer.SetTooltip(transform, unitNameFull, null, string.Format("Current Strength: {0}\nLost Strength: {1}\nEnemies Destroyed: {2}", Unit.GetStrengthDecimalString(strengthCurrent), (Unit.GetStrengthDecimal(strengthStarting) - Unit.GetStrengthDecimal(strengthCurrent)).ToString("0.#"), enemiesKilled.ToString("0.#")), parentDialog);
        }
        else
        {
            GameGlobal.TooltipContainer.RemoveTooltip(transform);
        }
    }
}
