/*
 * Shows one group as a selectable button: a background sprite chosen by the group's country and
 * selection state, a coloured name, an optional code, a live strength total and at most one emblem
 * for the group or its parent division. InitializeUI must run once, after _group is assigned,
 * because it looks up every child element that the other methods use. It then calls
 * UpdateButtonBack, which can later be called again on its own to switch the selected look. Update
 * reads the group's stacks on every frame, so the strength label follows the group without further
 * calls.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GroupButton : MonoBehaviour
{
    /// <summary>
    /// Must be assigned before InitializeUI or UpdateButtonBack runs, since every method here reads
    /// it, and Update reads its Stacks on each frame.
    /// </summary>
    public Group _group;

    private Image _UI_ImageName;
    private TextMeshProUGUI _UI_TextName;
    private TextMeshProUGUI _UI_TextCode;
    private TextMeshProUGUI _UI_TextFactors;

    private Transform _UI_Emblem;

    /// <summary>
    /// Children of the Emblem node. InitializeUI turns on the ones that match the group, and the
    /// default emblems then read these states.
    /// </summary>
    private GameObject _Emblem_1Arm;
    private GameObject _Emblem_1SA;
    private GameObject _Emblem_2Arm;
    private GameObject _Emblem_2NZ;
    private GameObject _Emblem_2SA;
    private GameObject _Emblem_4IN;
    private GameObject _Emblem_5IN;
    private GameObject _Emblem_7Arm;
    private GameObject _Emblem_9AUS;
    private GameObject _Emblem_10Arm;
    private GameObject _Emblem_10IN;
    private GameObject _Emblem_44Inf;
    private GameObject _Emblem_50Inf;
    private GameObject _Emblem_51Inf;
    private GameObject _Emblem_70Inf;
    private GameObject _Emblem_FF;
    private GameObject _Emblem_POL;
    private GameObject _Emblem_15Pz;
    private GameObject _Emblem_21Pz;
    private GameObject _Emblem_90lt;
    private GameObject _Emblem_164lt;
    private GameObject _Emblem_ItalianInf;
    private GameObject _Emblem_ItalianMotMech;
    private GameObject _Emblem_DefaultGerman;
    private GameObject _Emblem_DefaultItalian;
    private GameObject _Emblem_DefaultBritish;

    /// <summary>
    /// Lets InitializeUI redraw the background with the last selection stored by UpdateButtonBack;
    /// it is false until then.
    /// </summary>
    private bool _isSelected;

    public void InitializeUI()
    {
        // Find searches direct children only, by exact name, so a renamed or missing child makes
        // the GetComponent or gameObject call here throw.
        _UI_ImageName = transform.Find("ImageName").GetComponent<Image>();
        _UI_TextName = transform.Find("TextName").GetComponent<TextMeshProUGUI>();
        _UI_TextCode = transform.Find("TextCode").GetComponent<TextMeshProUGUI>();
        _UI_TextFactors = transform.transform.Find("TextFactors").GetComponent<TextMeshProUGUI>();

        _UI_Emblem = transform.Find("Emblem");

        _Emblem_1Arm = _UI_Emblem.Find("1 Arm").gameObject;
        _Emblem_1SA = _UI_Emblem.Find("1 SA").gameObject;
        _Emblem_2Arm = _UI_Emblem.Find("2 Arm").gameObject;
        _Emblem_2NZ = _UI_Emblem.Find("2 NZ").gameObject;
        _Emblem_2SA = _UI_Emblem.Find("2 SA").gameObject;
        _Emblem_4IN = _UI_Emblem.Find("4 IN").gameObject;
        _Emblem_5IN = _UI_Emblem.Find("5 IN").gameObject;
        _Emblem_7Arm = _UI_Emblem.Find("7 Arm").gameObject;
        _Emblem_9AUS = _UI_Emblem.Find("9 AUS").gameObject;
        _Emblem_10Arm = _UI_Emblem.Find("10 Arm").gameObject;
        _Emblem_10IN = _UI_Emblem.Find("10 IN").gameObject;
        _Emblem_44Inf = _UI_Emblem.Find("44 Inf").gameObject;
        _Emblem_50Inf = _UI_Emblem.Find("50 Inf").gameObject;
        _Emblem_51Inf = _UI_Emblem.Find("51 Inf").gameObject;
        _Emblem_70Inf = _UI_Emblem.Find("70 Inf").gameObject;
        _Emblem_FF = _UI_Emblem.Find("FF").gameObject;
        _Emblem_POL = _UI_Emblem.Find("POL").gameObject;
        _Emblem_15Pz = _UI_Emblem.Find("15 Pz").gameObject;
        _Emblem_21Pz = _UI_Emblem.Find("21 Pz").gameObject;
        _Emblem_90lt = _UI_Emblem.Find("90 lt").gameObject;
        _Emblem_164lt = _UI_Emblem.Find("164 lt").gameObject;
        _Emblem_ItalianInf = _UI_Emblem.Find("ItalianInf").gameObject;
        _Emblem_ItalianMotMech = _UI_Emblem.Find("ItalianMotMech").gameObject;
        _Emblem_DefaultGerman = _UI_Emblem.Find("DefaultGerman").gameObject;
        _Emblem_DefaultItalian = _UI_Emblem.Find("DefaultItalian").gameObject;
        _Emblem_DefaultBritish = _UI_Emblem.Find("DefaultBritish").gameObject;

        UpdateButtonBack(_isSelected);

        _UI_ImageName.color = Group.GetParentColor(_group.Code);

        // The colour tag is never closed, so it tints the whole name.
        _UI_TextName.text = "<color=" + Group.GetParentFontColor(_group.Code) + ">" + _group.Name;
        _UI_TextCode.text = _group.Code.ToString();
        // The code text is always written, but it is visible only for values up to 9; for example,
        // code 3 shows and code 12 stays hidden.
        _UI_TextCode.gameObject.SetActive(_group.Code <= 9);

        // Each division emblem turns on when either the group's own name or its parent division
        // matches, so a division and its subgroups show the same emblem.
        _Emblem_1Arm.SetActive(_group.Name == "1 Arm" || _group.ParentDivision == "1 Arm");
        _Emblem_1SA.SetActive(_group.Name == "1 SA" || _group.ParentDivision == "1 SA");
        _Emblem_2Arm.SetActive(_group.Name == "2 Arm" || _group.ParentDivision == "2 Arm");
        _Emblem_2NZ.SetActive(_group.Name == "2 NZ" || _group.ParentDivision == "2 NZ");
        _Emblem_2SA.SetActive(_group.Name == "2 SA" || _group.ParentDivision == "2 SA");
        _Emblem_4IN.SetActive(_group.Name == "4 IN" || _group.ParentDivision == "4 IN");
        _Emblem_5IN.SetActive(_group.Name == "5 IN" || _group.ParentDivision == "5 IN");
        _Emblem_7Arm.SetActive(_group.Name == "7 Arm" || _group.ParentDivision == "7 Arm");
        _Emblem_9AUS.SetActive(_group.Name == "9 AUS" || _group.ParentDivision == "9 AUS");
        _Emblem_10Arm.SetActive(_group.Name == "10 Arm" || _group.ParentDivision == "10 Arm");
        _Emblem_10IN.SetActive(_group.Name == "10 IN" || _group.ParentDivision == "10 IN");
        _Emblem_44Inf.SetActive(_group.Name == "44 Inf" || _group.ParentDivision == "44 Inf");
        _Emblem_50Inf.SetActive(_group.Name == "50 Inf" || _group.ParentDivision == "50 Inf");
        _Emblem_51Inf.SetActive(_group.Name == "51 Inf" || _group.ParentDivision == "51 Inf");
        _Emblem_70Inf.SetActive(_group.Name == "70 Inf" || _group.ParentDivision == "70 Inf");
        _Emblem_FF.SetActive(_group.Name == "FF" || _group.ParentDivision == "FF");
        _Emblem_POL.SetActive(_group.Name == "POL" || _group.ParentDivision == "POL");

        _Emblem_15Pz.SetActive(_group.Name == "15 Pz" || _group.ParentDivision == "15 Pz");
        // This emblem also covers the name 5 lt, whether it is the group's own name or its parent
        // division.
        _Emblem_21Pz.SetActive(_group.Name == "21 Pz" || _group.Name == "5 lt" || _group.ParentDivision == "21 Pz" || _group.ParentDivision == "5 lt");
        _Emblem_90lt.SetActive(_group.Name == "90 lt" || _group.ParentDivision == "90 lt");
        _Emblem_164lt.SetActive(_group.Name == "164 lt" || _group.ParentDivision == "164 lt");

        // One shared emblem covers all six of these names, matched against either the group name
        // or the parent division.
        _Emblem_ItalianInf.SetActive(_group.Name == "Pistoia" || _group.Name == "Pavia" || _group.Name == "Bologna" || _group.Name == "Brescia" || _group.Name == "Savona" || _group.Name == "Sabrata" || 
            _group.ParentDivision == "Pistoia" || _group.ParentDivision == "Pavia" || _group.ParentDivision == "Bologna" || _group.ParentDivision == "Brescia" || _group.ParentDivision == "Savona" || _group.ParentDivision == "Sabrata");

        _Emblem_ItalianMotMech.SetActive(_group.Name == "Trieste" || _group.Name == "Trento" || _group.Name == "Ariete" || _group.Name == "Littorio" || _group.Name == "GF" || _group.Name == "Folgore" || _group.Name == "RECAM" ||
            _group.ParentDivision == "Trieste" || _group.ParentDivision == "Trento" || _group.ParentDivision == "Ariete" || _group.ParentDivision == "Littorio" || _group.ParentDivision == "GF" || _group.ParentDivision == "Folgore" || _group.ParentDivision == "RECAM");

        UnitCountry axisSubfaction = _group.GetCountry();

        // The three defaults must come after the specific emblems, because they read activeSelf,
        // and that already reflects the SetActive calls above. For example, a Germany group whose
        // parent is 15 Pz shows only the 15 Pz emblem, while a Germany group that matches no name
        // shows DefaultGerman. An axis group with country None is treated as German here.
        _Emblem_DefaultGerman.SetActive(((axisSubfaction == UnitCountry.Germany || axisSubfaction == UnitCountry.GermanyItaly || (axisSubfaction == UnitCountry.None && _group.IsAxis)) && !_Emblem_15Pz.activeSelf && !_Emblem_21Pz.activeSelf && !_Emblem_90lt.activeSelf && !_Emblem_164lt.activeSelf && !_Emblem_ItalianInf.activeSelf && !_Emblem_ItalianMotMech.activeSelf));
        // Only the two Italian emblems suppress this default, so an Italy group whose name matches
        // a German emblem shows both.
        _Emblem_DefaultItalian.SetActive(axisSubfaction == UnitCountry.Italy && !_Emblem_ItalianInf.activeSelf && !_Emblem_ItalianMotMech.activeSelf);
        // Any of the listed emblems suppresses the British default. A non-axis group from a
        // country other than Britain that matches no name gets no emblem at all.
        _Emblem_DefaultBritish.SetActive(axisSubfaction == UnitCountry.Britain && !_Emblem_1Arm.activeSelf && !_Emblem_1SA.activeSelf && !_Emblem_2Arm.activeSelf && !_Emblem_2NZ.activeSelf && !_Emblem_2SA.activeSelf && !_Emblem_4IN.activeSelf && !_Emblem_5IN.activeSelf && !_Emblem_7Arm.activeSelf && !_Emblem_9AUS.activeSelf && !_Emblem_10Arm.activeSelf && !_Emblem_10IN.activeSelf && !_Emblem_44Inf.activeSelf && !_Emblem_50Inf.activeSelf && !_Emblem_51Inf.activeSelf && !_Emblem_70Inf.activeSelf && !_Emblem_FF.activeSelf && !_Emblem_POL.activeSelf);
    }

    /// <summary>
    /// Recomputes the strength total on every frame and writes the label only when the text
    /// differs, so frames with no change leave it untouched. It needs InitializeUI to have run,
    /// because _UI_TextFactors is unset before that.
    /// </summary>
    private void Update()
    {
        int totalUnits = AIOpsManager.TotalStrength(_group.Stacks);

        if (_UI_TextFactors.text != totalUnits.ToString())
        {
            _UI_TextFactors.text = totalUnits.ToString();
        }
    }

    /// <summary>
    /// Stores the selection and sets this object's sprite from the pair that matches the group's
    /// country. Germany, Italy and the combined axis case each have a normal sprite and a selected
    /// sprite. Every other case, including a non-axis group with country None, falls through to the
    /// British pair.
    /// </summary>
    public void UpdateButtonBack(bool isSelected)
    {
        _isSelected = isSelected;

        UnitCountry axisSubfaction = _group.GetCountry();

        Sprite sprite;
        if (axisSubfaction == UnitCountry.Germany)
        {
            if (!_isSelected) sprite = GameGlobal.GameManager._panelGroups._spriteButtonGer;
            else sprite = GameGlobal.GameManager._panelGroups._spriteButtonGerSelect;
        }
        else if (axisSubfaction == UnitCountry.Italy)
        {
            if (!_isSelected) sprite = GameGlobal.GameManager._panelGroups._spriteButtonIta;
            else sprite = GameGlobal.GameManager._panelGroups._spriteButtonItaSelect;
        }
        else if (axisSubfaction == UnitCountry.GermanyItaly || (axisSubfaction == UnitCountry.None && _group.IsAxis))
        {
            if (!_isSelected) sprite = GameGlobal.GameManager._panelGroups._spriteButtonGerIta;
            else sprite = GameGlobal.GameManager._panelGroups._spriteButtonGerItaSelect;
        }
        else
        {
            if (!_isSelected) sprite = GameGlobal.GameManager._panelGroups._spriteButtonBrit;
            else sprite = GameGlobal.GameManager._panelGroups._spriteButtonBritSelect;
        }

        // The background Image is on this button's own object, not on a child.
        transform.GetComponent<Image>().sprite = sprite;
    }
}
