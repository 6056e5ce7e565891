/*
 * Holds building and crafting data and the behaviour of each placed building. Mat pairs an item
 * key with a count; Build and Recipe keep one material list per level, and Build also keeps one
 * health value per level. BuildController registers each building placed under the "Builds" object
 * with BuildsManager and shows the model for build_level. On upgrade it stores the new level,
 * grants experience, unlocks House recipes and reports progress to WishActivity. Destroy
 * unregisters the building and leaves a destruction effect behind.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public struct Mat
{
    public string key;
    public int number;

    public Mat(string _key, int _number)
    {
        key = _key;
        number = _number;
    }
}

public class Build
{
    public string name;
    public int n_levels;
    public List<Mat>[] materials;
    public int[] PV;

    public Build(string _name, int _n_levels, List<Mat>[] _materials,int[] _PV)
    {
        name = _name;
        n_levels = _n_levels;
        materials = new List<Mat>[n_levels];
        materials = _materials;
        PV = new int[n_levels];
        PV = _PV;
    }
}

public class Recipe
{
    public string name;
    public int n_levels;
    public List<Mat>[] materials;

    public Recipe(string _name, List<Mat>[] _materials)
    {
        name = _name;
        // Unlike Build, the level count is taken from the length of the materials array.
        n_levels = _materials.Length;
        materials = new List<Mat>[n_levels];
        materials = _materials;
    }
}

public class BuildController : MonoBehaviour
{
    public int id_build = -1;
    public string build_type = "Well";
    public int build_level = 1;
    public int PV = 100;
    public GameObject[] model_levels;

    private BuildsManager builds_manager;

    void Start()
    {
        StartCoroutine(AddToBuildlist());
    }

    IEnumerator AddToBuildlist()
    {
        // Registration waits until the end of the first frame, and only buildings under a parent
        // named "Builds" register.
        yield return new WaitForEndOfFrame();
        if (transform.parent.name == "Builds")
        {
            builds_manager = GameObject.Find("/Planet/Planet_null/Builds/").GetComponent<BuildsManager>();
            builds_manager.AddBuild(this);
            setBuildModel();
        }
    }

    /// <summary>
    /// model_levels is 0-based while build_level starts at 1, so level 2 shows model_levels[1].
    /// </summary>
    void setBuildModel()
    {
        for (int i =0; i < model_levels.Length; i++)
        {
            model_levels[i].SetActive(false);
        }
        if (model_levels.Length > 0)
            model_levels[build_level - 1].SetActive(true);
        if (build_type == "House")
        {
            // A House takes the box collider size and center of its current level model, so its
            // collision box follows the building's growth.
            gameObject.GetComponent<BoxCollider>().size = model_levels[build_level - 1].GetComponent<BoxCollider>().size;
            gameObject.GetComponent<BoxCollider>().center = model_levels[build_level - 1].GetComponent<BoxCollider>().center;
        }
        if (build_type == "Field")
        {
            GetComponent<FieldController>().setLevel(build_level);
        }
    }

    public void UpdateBuilding()
    {
        build_level++;
        // The level is stored per building id; for example, id 4 at level 3 records
        // "build_4_level" = "3".
        AppPlayerPrefs.recordValue("build_"+id_build.ToString()+"_level", build_level.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
        Params.increaseExp(Params.BUILDING_ACTION_EXP);
        // Refreshes the model before the level-specific unlocks below.
        setBuildModel();
        if (build_type == "House")
        {
            if (build_level == 2)
            {
                MainActivity.getInstance().enableCraftRecipe("Fishing_Rod");
                MainActivity.getInstance().enableCraftRecipe("Thread");
                MainActivity.getInstance().enableCraftRecipe("Crystal_bottle");
                MainActivity.getInstance().setNumObject("Merchant_enabled", 1);
                // Each upgrade reports to WishActivity.updateCondition with chain 0, a
                // building-specific number and a count of 1.
                WishActivity.getInstance().updateCondition(0, 4, 1);
            }
            else if (build_level == 3)
            {
                MainActivity.getInstance().enableCraftRecipe("Fabric");
                MainActivity.getInstance().enableCraftRecipe("Cheese");
                MainActivity.getInstance().enableCraftRecipe("Oil");
                MainActivity.getInstance().enableCraftRecipe("Bread");
                MainActivity.getInstance().enableCraftRecipe("Soup");
                WishActivity.getInstance().updateCondition(0, 14, 1);
            }
            else if (build_level == 4)
            {
                MainActivity.getInstance().enableCraftRecipe("Gold");
                MainActivity.getInstance().enableCraftRecipe("Silver");
                MainActivity.getInstance().enableCraftRecipe("Marmalade");
                WishActivity.getInstance().updateCondition(0, 25, 1);
            }
        }else if (build_type == "Field")
        {
            WishActivity.getInstance().updateCondition(0, 9, 1);
        }else if (build_type == "Well")
        {
            WishActivity.getInstance().updateCondition(0, 12, 1);
        }else if (build_type == "Altar")
        {
            WishActivity.getInstance().updateCondition(0, 21, 1);
        }
    }

    /// <summary>
    /// The one-argument Destroy call at the end resolves to Unity's Object.Destroy, not to this
    /// method.
    /// </summary>
    public void Destroy()
    {
        builds_manager.removeBuild(this);
        GameObject new_destroy_effect = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("destroyBuild"));
        new_destroy_effect.transform.SetParent(transform);
        new_destroy_effect.transform.localPosition = new Vector3(0.0f, 0.3f, 0.0f);
        new_destroy_effect.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
        // Re-parented to the manager so the effect outlives the destroyed building.
        new_destroy_effect.transform.SetParent(builds_manager.transform);
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.rock_drop, 0.0f, false, 0.2f);
        Destroy(gameObject);
    }
}
