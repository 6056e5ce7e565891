using UnityEngine;

/// <summary>
/// Roca de cristal única: todas comparten la reserva "Crystal_Unique_Rock" (100 en la primera
/// partida, MainActivity.Awake) y cada extracción la reduce hasta agotarla.
/// </summary>
public class UniqueCrystalRockController : MonoBehaviour
{
	/// <summary>
	/// Returns the crystals actually yielded: the request, or what is left of the pool (0 once
	/// empty). What the altar cannot hold stays in the rock, since addNumObject would trim it.
	/// </summary>
	public int ExtractCrystal(int requested)
	{
		int pool = MainActivity.getInstance().getNumObject("Crystal_Unique_Rock");
		int room = int.Parse(AppPlayerPrefs.getValue("build_4_level", AppPlayerPrefs.PARAM_TYPE.INT)) * Params.PM_PER_ALTAR_LV - MainActivity.getInstance().getNumObject("Crystal");
		int extracted = Mathf.Clamp(Mathf.Min(requested, room), 0, pool);
		MainActivity.getInstance().setNumObject("Crystal_Unique_Rock", pool - extracted);
		return extracted;
	}
}
