/*
 * Plays Fish_anim on enable, and pauses or resumes it by setting its speed to 0 or 1.
 */
using UnityEngine;

public class FishController : MonoBehaviour {
	public Animation anim;
	// Use this for initialization
	void OnEnable()
	{
		anim.Play ();
		anim ["Fish_anim"].speed = 1;
	}

	public void stopAnim(){
		anim ["Fish_anim"].speed = 0;
	}

	public void continueAnim(){
		anim ["Fish_anim"].speed = 1;
	}
}
