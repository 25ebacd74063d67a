/*
 * Collects campaign battle records and shows up to five of them in child rows named Battle1 to
 * Battle5, which are visible only while the pointer is over this object. The first AddBattle call
 * hides the rows and registers PointerEnter and PointerExit handlers on an EventTrigger, which
 * call ShowTooltip and HideTooltip. Every AddBattle call then writes the battle's victory marker,
 * scenario and date range into its row. ShowTooltip activates only rows that hold a battle, while
 * HideTooltip deactivates all five.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class CampaignBattle : MonoBehaviour
{
    private List<CampaignTimelineSave> _battleList = new List<CampaignTimelineSave>();

    public void AddBattle(CampaignTimelineSave battle)
    {
        // Runs only for the first battle, so the pointer handlers are added once and later calls
        // do not stack duplicate entries on the trigger.
        if (_battleList.Count == 0)
        {
            HideTooltip();

            EventTrigger trigger = gameObject.GetComponent<EventTrigger>();

            if (trigger == null)
            {
                trigger = gameObject.AddComponent<EventTrigger>();
            }

            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerEnter;
            entry.callback.AddListener((eventData) =>
            {
                ShowTooltip();
            });
            trigger.triggers.Add(entry);

            EventTrigger.Entry entry2 = new EventTrigger.Entry();
            entry2.eventID = EventTriggerType.PointerExit;
            entry2.callback.AddListener((eventData) =>
            {
                HideTooltip();
            });
            trigger.triggers.Add(entry2);
        }

        // Handles duplicated battles: a scenario already listed takes the new values in its own row.
        int row = _battleList.FindIndex(x => x.Scenario == battle.Scenario);
        if (row < 0)
        {
            _battleList.Add(battle);
            row = _battleList.Count - 1;
        }

        // Battles past the fifth are kept but never drawn.
        if (row < 5)
        {
            // List index 0 maps to child "Battle1", so row 4 is "Battle5".
            string transformName = "Battle" + (row + 1).ToString();
            // Only "AL" and "AX" light a marker; any other Victory value leaves both markers
            // hidden.
            transform.Find(transformName).Find("ControlAL").gameObject.SetActive(battle.Victory == "AL");
            transform.Find(transformName).Find("ControlAX").gameObject.SetActive(battle.Victory == "AX");
            transform.Find(transformName).Find("TextScenario").GetComponent<TextMeshProUGUI>().text = battle.Scenario;
            // Both dates are parsed in the current culture, and a string that cannot be parsed
            // throws before the period text is set.
            transform.Find(transformName).Find("TextPeriod").GetComponent<TextMeshProUGUI>().text = System.DateTime.Parse(battle.FromDate).ToString("d/M/yyyy") + "-" + System.DateTime.Parse(battle.ToDate).ToString("d/M/yyyy");
        }
    }

    public void ShowTooltip()
    {
        for (int i = 1; i <= 5; i++)
        {
            // Rows past the list size stay hidden, so with three battles only Battle1 to Battle3
            // appear.
            if (i <= _battleList.Count)
            {
                transform.Find("Battle" + i.ToString()).gameObject.SetActive(true);
            }
        }
    }

    public void HideTooltip()
    {
        for (int i = 1; i <= 5; i++)
        {
            transform.Find("Battle" + i.ToString()).gameObject.SetActive(false);
        }
    }
}
