using UnityEngine;

/// <summary>
/// Pozo (template Well, junto a su BuildController). Guarda cubos de agua por nivel; cada cubo
/// que se saca lo baja y solo un pozo nuevo vuelve a llenarse (BuildsManager.AddBuild). El
/// número se guarda en "build_&lt;id&gt;_buckets" para que un pozo seco siga seco al volver.
/// </summary>
public class WellController : MonoBehaviour
{
    public int current_water_buckets;
    /// <summary>
    /// Capacity per well level, indexed build_level-1 (the Well has 3 levels).
    /// </summary>
    public int[] max_water_buckets = { 5, 10, 15 };

    private BuildController build_controller;

    void Start()
    {
        build_controller = GetComponent<BuildController>();
        // A reloaded well already has its id here; a new one gets it later, when AddBuild fills it.
        if (build_controller.id_build != -1)
        {
            current_water_buckets = int.Parse(AppPlayerPrefs.getValue("build_" + build_controller.id_build + "_buckets", AppPlayerPrefs.PARAM_TYPE.INT));
        }
    }

    void OnTriggerEnter(Collider col)
    {
        // Same arrival rule as the other buildings: the hammer offers the upgrade, any other tool
        // but the bucket already held offers a bucket of water.
        if (col.gameObject.name == "Character" && MainActivity.getInstance().actions_manager.selected_GO == gameObject)
        {
            if (MainActivity.getInstance().tool_selected == (int)ToolsGUI.TOOLS.TOOL_HAMMER)
            {
                MainActivity.getInstance().showActionGUI(ActionsGUI.ACTION_TYPE.UPDATE);
            }
            else if (MainActivity.getInstance().tool_selected != (int)ToolsGUI.TOOLS.TOOL_BUCKET)
            {
                MainActivity.getInstance().showActionGUI(ActionsGUI.ACTION_TYPE.GET_WATER_BUCKET);
            }
        }
    }

    public void TakeWaterBucket()
    {
        if (current_water_buckets > 0)
        {
            current_water_buckets--;
            saveBuckets();
            SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.take_water, 0f, false, 0.3f);
            WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus, 11, 1); //cubo de agua
        }
    }

    public void RestoreWaterBuckets()
    {
        if (build_controller == null)
        {
            build_controller = GetComponent<BuildController>();
        }
        current_water_buckets = max_water_buckets[build_controller.build_level - 1];
        saveBuckets();
    }

    void saveBuckets()
    {
        AppPlayerPrefs.recordValue("build_" + build_controller.id_build + "_buckets", current_water_buckets.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
    }
}
