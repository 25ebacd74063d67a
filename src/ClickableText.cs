/*
 * Turns left clicks on TextMeshPro link tags into game dialog actions. The clicked link's ID
 * decides whether the dialog panel's content is shown or hidden; any other ID, or a click outside
 * a link, does nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickableText : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        TextMeshProUGUI pTextMeshPro = GetComponent<TextMeshProUGUI>();

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            // A null camera is the TextMeshPro convention for an overlay canvas. A result of -1
            // means no link lies under the pointer.
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, null);
            if (linkIndex > -1)
            {
                TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];
                string linkID = linkInfo.GetLinkID();

                if (linkID == "GameDialog_Hide")
                {
                    GameGlobal.GameManager._panelGameDialog.ShowHideContent(false);
                }
                else if (linkID == "GameDialog_Show")
                {
                    GameGlobal.GameManager._panelGameDialog.ShowHideContent(true);
                }
            }
        }
    }
}
