/*
 * Sets up one unit marker on a battle map. The first SetUnit call caches six image children, one
 * for each nation-and-type pair, and three text fields; the child names must exist or Initialize
 * throws. SetUnit then shows the one image that matches infantry or tank for Britain, Germany or
 * Italy, or none for any other combination, and writes the three strings.
 */
using TMPro;
using UnityEngine;

public class BattleMapsIcon : MonoBehaviour
{
    private bool _isInitialized = false;

    private GameObject BritI;
    private GameObject GerI;
    private GameObject ItaI;

    private GameObject BritT;
    private GameObject GerT;
    private GameObject ItaT;

    private TextMeshProUGUI TextSize;
    private TextMeshProUGUI TextName;
    private TextMeshProUGUI TextParent;

    private void Initialize()
    {
        BritI = transform.Find("BritI").gameObject;
        GerI = transform.Find("GerI").gameObject;
        ItaI = transform.Find("ItaI").gameObject;

        BritT = transform.Find("BritT").gameObject;
        GerT = transform.Find("GerT").gameObject;
        ItaT = transform.Find("ItaT").gameObject;

        TextSize = transform.Find("TextSize").GetComponent<TextMeshProUGUI>();
        TextName = transform.Find("TextName").GetComponent<TextMeshProUGUI>();
        TextParent = transform.Find("TextParent").GetComponent<TextMeshProUGUI>();

        _isInitialized = true;
    }

    public void SetUnit(UnitCountry country, UnitType unitType, 
        string textSize, string textName, string textParent)
    {
        // Caching happens on the first SetUnit call, so the icon can be set as soon as it is
        // created.
        if (!_isInitialized)
        {
            Initialize();
        }

        // Every image flag is recomputed on each call, so a reused icon turns off the previous
        // unit's image.
        BritI.SetActive(unitType == UnitType.Infantry && country == UnitCountry.Britain);
        GerI.SetActive(unitType == UnitType.Infantry && country == UnitCountry.Germany);
        ItaI.SetActive(unitType == UnitType.Infantry && country == UnitCountry.Italy);

        BritT.SetActive(unitType == UnitType.Tank && country == UnitCountry.Britain);
        GerT.SetActive(unitType == UnitType.Tank && country == UnitCountry.Germany);
        ItaT.SetActive(unitType == UnitType.Tank && country == UnitCountry.Italy);

        TextSize.text = textSize;
        TextName.text = textName;
        TextParent.text = textParent;
    }
}
