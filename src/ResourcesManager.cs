/*
 * Shows or hides scenery props in three steps according to saved stock counts. Start sets all
 * groups once, and UpdateResources refreshes the group for a changed key. Crystal counts go to the
 * CrystalController instead.
 */
using UnityEngine;

public class ResourcesManager : MonoBehaviour
{
	public CrystalController			crystal_controller;

	/// <summary>
	/// Each array needs at least three entries; the update methods use indexes 0 to 2.
	/// </summary>
	public GameObject[] wood_resources = new GameObject[3];
	public GameObject[] stone_resources = new GameObject[3];
	public GameObject[] other_resources = new GameObject[3];

	// Use this for initialization
	void Start ()
	{
		UpdateWoodResources();
		UpdateStoneResources();
		UpdateOtherResources ();
	}

	public void UpdateResources(string key)
	{
		if(key == "Wood") {
			UpdateWoodResources();
			return;
		}
		if(key == "Stone") {
			UpdateStoneResources();
			return;
		}
		if (key == "Crystal") {
					UpdateCrystalResources ();
					return;
			}
		// Any key other than Wood, Stone or Crystal falls through to a full recount of the crop
		// stock.
		UpdateOtherResources ();
	}

	public void UpdateWoodResources()
	{
		int wood = int.Parse(AppPlayerPrefs.getValue("Wood", AppPlayerPrefs.PARAM_TYPE.INT));
		// Props switch on at 50, 100 and 150; with 120 wood the first two show and the third is
		// hidden.
		if(wood >= 50)
			wood_resources[0].SetActive(true);
		else
			wood_resources[0].SetActive(false);

		if(wood >= 100)
			wood_resources[1].SetActive(true);
		else
			wood_resources[1].SetActive(false);

		if(wood >= 150)
			wood_resources[2].SetActive(true);
		else
			wood_resources[2].SetActive(false);
	}

	public void UpdateStoneResources()
	{
		int stone = int.Parse(AppPlayerPrefs.getValue("Stone", AppPlayerPrefs.PARAM_TYPE.INT));
		if(stone >= 50)
			stone_resources[0].SetActive(true);
		else
			stone_resources[0].SetActive(false);
		
		if(stone >= 100)
			stone_resources[1].SetActive(true);
		else
			stone_resources[1].SetActive(false);
		
		if(stone >= 150)
			stone_resources[2].SetActive(true);
		else
			stone_resources[2].SetActive(false);
	}

	public void UpdateCrystalResources()
	{
				int crystal = int.Parse(AppPlayerPrefs.getValue("Crystal", AppPlayerPrefs.PARAM_TYPE.INT));
				crystal_controller.UpdateCrystal (crystal);
		}

	public void UpdateOtherResources()
	{
		// Sums eleven crop counts into one total.
		int total = int.Parse(AppPlayerPrefs.getValue("Wheat", AppPlayerPrefs.PARAM_TYPE.INT));
		total += int.Parse(AppPlayerPrefs.getValue("Gabbage", AppPlayerPrefs.PARAM_TYPE.INT));
		total += int.Parse(AppPlayerPrefs.getValue("Sunflower", AppPlayerPrefs.PARAM_TYPE.INT));
		total += int.Parse(AppPlayerPrefs.getValue("Carrot", AppPlayerPrefs.PARAM_TYPE.INT));
		total += int.Parse(AppPlayerPrefs.getValue("Corn", AppPlayerPrefs.PARAM_TYPE.INT));
		total += int.Parse(AppPlayerPrefs.getValue("Cotton", AppPlayerPrefs.PARAM_TYPE.INT));
		total += int.Parse(AppPlayerPrefs.getValue("Pumpkin", AppPlayerPrefs.PARAM_TYPE.INT));
		total += int.Parse(AppPlayerPrefs.getValue("Watermelon", AppPlayerPrefs.PARAM_TYPE.INT));
		total += int.Parse(AppPlayerPrefs.getValue("Acorn", AppPlayerPrefs.PARAM_TYPE.INT));
		total += int.Parse(AppPlayerPrefs.getValue("Pinion", AppPlayerPrefs.PARAM_TYPE.INT));
		total += int.Parse(AppPlayerPrefs.getValue("Berry", AppPlayerPrefs.PARAM_TYPE.INT));
		
		// Steps switch on at 100, 300 and 500; a total of 350 shows the first two props.
		if(total >= 100)
			other_resources[0].SetActive(true);
		else
			other_resources[0].SetActive(false);
		
		if(total >= 300)
			other_resources[1].SetActive(true);
		else
			other_resources[1].SetActive(false);
		
		if(total >= 500)
			other_resources[2].SetActive(true);
		else
			other_resources[2].SetActive(false);
	}
	
}
