/*
 * Shows one airfield's air-unit status on a UI button. InitializeUI caches child text and emblem
 * objects by name and writes the airfield name; it must run, with _airfield set, before the first
 * Update, or the cached fields are still null. Each frame, Update recounts the same-side air units
 * at this airfield from ScenarioData, writes a "ready/total" label and switches the emblems.
 */
using System.Linq;
using TMPro;
using UnityEngine;

public class AirfieldButton : MonoBehaviour
{
    public Airfield _airfield;

    //UI Elements
    private TextMeshProUGUI _UI_TextName;
    private TextMeshProUGUI _UI_TextCode;
    private TextMeshProUGUI _UI_TextFactors;
    private Transform _UI_Emblem;
    private GameObject _Emblem_Ready;
    private GameObject _Emblem_Reloading;
    private GameObject _Emblem_Standard;
    private GameObject _Emblem_Empty;
    public void InitializeUI()
    {
        _UI_TextName = transform.Find("TextName").GetComponent<TextMeshProUGUI>();
        _UI_TextCode = transform.Find("TextCode").GetComponent<TextMeshProUGUI>();
        _UI_TextFactors = transform.transform.Find("TextFactors").GetComponent<TextMeshProUGUI>();

        _UI_Emblem = transform.Find("Emblem");
        _Emblem_Ready = _UI_Emblem.Find("Ready").gameObject;
        _Emblem_Reloading = _UI_Emblem.Find("Reloading").gameObject;
        _Emblem_Standard = _UI_Emblem.Find("Standard").gameObject;
        _Emblem_Empty = _UI_Emblem.Find("Empty").gameObject;

        // The "<u>" prefix underlines entry airfields in TextMeshPro; no closing tag is added, so
        // the rest of the text is underlined.
        _UI_TextName.text = (_airfield.IsEntry ? "<u>" : "") + _airfield.AirfieldName;
    }

    //Update UI based on game events
    void Update()
    {
        // A unit counts only if both its airfield id and its side match, so each side's units at
        // the same airfield id are counted separately.
        int aircraftReady = ScenarioData.AirUnits
            .Where(x => x.AirfieldId == _airfield.AirfieldId && x.IsAxis == _airfield.IsAxis && x.Ready)
            .Count();
        // Reloading or on-mission units count as busy only while they still have missions left.
        int aircraftOnMission = ScenarioData.AirUnits
            .Where(x => x.AirfieldId == _airfield.AirfieldId && x.IsAxis == _airfield.IsAxis 
            && (x.Reloading || x.OnMission)
            && x.AvailableMissions > 0)
            .Count();
        int aircraftCount = ScenarioData.AirUnits
            .Where(x => x.AirfieldId == _airfield.AirfieldId && x.IsAxis == _airfield.IsAxis)
            .Count();

        //Discount blank airfields
        string textReady = aircraftReady.ToString();
        // With no ready and no busy units the ready figure becomes a dash; for example 0 ready, 0
        // busy and 3 total shows "-/3".
        if (aircraftReady == 0 && aircraftOnMission == 0)
        {
            textReady = "-";
        }

        //Compose text
        string textFactors = string.Format("{0}{1}{2}{3}", textReady, "<size=10><voffset=0.17em>/</size></voffset>", aircraftCount, "");
        // The text is assigned only when it differs, so the TextMeshPro text is not reset every
        // frame.
        if (_UI_TextFactors.text != textFactors)
        {
            _UI_TextFactors.text = textFactors;
        }

        //Emblems
        _Emblem_Ready.SetActive(aircraftReady > 0);
        // Ready and busy units are subsets of the total, so exactly one emblem is active: Ready if
        // any are ready, else Reloading if any are busy, else Standard if any exist, else Empty.
        _Emblem_Reloading.SetActive(aircraftReady == 0 && aircraftOnMission > 0);
        _Emblem_Standard.SetActive(aircraftReady == 0 && aircraftOnMission == 0 && aircraftCount > 0);
        _Emblem_Empty.SetActive(aircraftCount == 0);
    }
}
