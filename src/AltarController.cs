/*
 * When the Character enters this altar's trigger after being sent to it, the hammer tool opens the
 * update panel; any other tool shows a text chosen by whether the Crystal count is zero.
 */
using UnityEngine;

public class AltarController : MonoBehaviour
{

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.name == "Character" && MainActivity.getInstance().actions_manager.selected_GO == this.gameObject)
        {
            if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_HAMMER)
            {
                MainActivity.getInstance().showActionGUI(ActionsGUI.ACTION_TYPE.UPDATE);
            }
            else {
                if (MainActivity.getInstance().getNumObject("Crystal") == 0)
                {
                    MainActivity.getInstance().TypeTextMessage(Language.Get("altar_empty", "Arco_dialog"), 0, 0);
                } else {
                    MainActivity.getInstance().TypeTextMessage(Language.Get("altar_descrip", "Arco_dialog"), 0, 0);
                }
            }
        }
    }
}
