using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel de herramientas (/Canvas/ToolsGUI). Ofrece la pala y cada herramienta ya fabricada en
/// CraftGUI ("&lt;tool&gt;_level" mayor que 0); elegir una la equipa y cierra el panel. El cubo no
/// se elige aquí: lo da un pozo (ActionsGUI) y Character vuelve a la pala al usarlo.
/// </summary>
public class ToolsGUI : Gui {

	// Values are the tool_selected numbers the rest of the code compares against; 8 is unused.
	public enum TOOLS {
		TOOL_SHOVEL = 1,
		TOOL_AXE = 2,
		TOOL_HOE = 3,
		TOOL_HAMMER = 4,
		TOOL_TORCH = 5,
		TOOL_SWORD = 6,
		TOOL_STAFF = 7,
		TOOL_BUCKET = 9
	}

	public Text Title;
	/// <summary>
	/// One button per tool, indexed by tool id-1; null entries are skipped.
	/// </summary>
	public GameObject[] tool_buttons = new GameObject[9];

	// Saved level key per tool id-1; the shovel and the bucket have none.
	private string[] level_keys = { null, "Axe", "Hoe", "Hammer", "Torch", "Sword", "Staff", null, null };

	void Awake() {
		base.hide();
	}

	public void show() {
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click,0f,false,1f);
		base.show();
		Title.text = Language.Get("tools", "General").ToUpper();
		for(int i=0;i<tool_buttons.Length;i++){
			if(tool_buttons[i]!=null){
				tool_buttons[i].SetActive(i+1 != (int)TOOLS.TOOL_BUCKET && isAvailable(i+1));
			}
		}
	}

	public void hide() {
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click,0f,false,1f);
		base.hide();
	}

	/// <summary>
	/// Equips the tool and refreshes MainGUI's tool icon and buttons. A tool not made yet (level 0)
	/// or an unknown id is refused and nothing changes.
	/// </summary>
	public void selectTool(int id_tool) {
		if(!isAvailable(id_tool)){
			return;
		}
		MainActivity.getInstance().tool_selected = id_tool;
		MainActivity.getInstance().main_GUI.updateTool();
		if(is_visible){
			hide();
		}
	}

	bool isAvailable(int id_tool) {
		if(!System.Enum.IsDefined(typeof(TOOLS), id_tool)){
			return false;
		}
		string key = level_keys[id_tool-1];
		return key == null || int.Parse(AppPlayerPrefs.getValue(key+"_level", AppPlayerPrefs.PARAM_TYPE.INT)) > 0;
	}
}
