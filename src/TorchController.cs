/*
 * Lights the torch's flame on contact with layer 11 objects or on BurnTorch, and puts it out on
 * water or when its time runs out.
 */
using UnityEngine;
using System.Collections;

public class TorchController : MonoBehaviour
{
	public GameObject flame;

	/// <summary>
	/// Seconds of burn per torch level.
	/// </summary>
	int TORCH_LIVE_TIME = 15;

	void OnEnable()
	{
		flame.SetActive (false);
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.layer == 11 && !flame.activeSelf) {
						StartCoroutine (TorchLive ());				//solo para fuego
				}
		// Layer 4 is Unity's Water layer; it stops the burn timer so it cannot switch the flame
		// off later.
		if (col.gameObject.layer == 4) {
			StopAllCoroutines();
			flame.SetActive(false);
			SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.torch_off, 0, false, 0.2f);
		}
	}

	public void BurnTorch()
	{
		if(!flame.activeSelf)
			StartCoroutine(TorchLive());
	}

	IEnumerator TorchLive()
	{
		flame.SetActive (true);
		// Burn time is 15 × Torch_level seconds: level 2 burns 30 s, and level 0 goes out at once.
		yield return new WaitForSeconds (TORCH_LIVE_TIME * int.Parse(AppPlayerPrefs.getValue("Torch_level", AppPlayerPrefs.PARAM_TYPE.INT)));
		flame.SetActive (false);
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.torch_off, 0, false, 0.2f);
	}
}
