/*
 * Toggles the capsule's fire particles and plays one clip forward to take off or backward to land.
 */
using UnityEngine;

public class CapsuleAnimation : MonoBehaviour 
{
	public bool b_fire=false;
	public ParticleSystem fire1;
	public Animation anim;
	

	void Start () {
		fire1.Stop();
	}

	public void TurnOnFire(){
		b_fire=!b_fire;
		if(!b_fire){
			fire1.Stop();
		}else{
			fire1.Play();
		}
		
	}

	public void landSpaceShip(){
		// A speed of -1 marks a landing in progress, so repeat calls do nothing and orderGiven
		// runs once per landing until TakeOffSpaceShip resets the speed.
		if(anim["Capsule_anim"].speed!=-1){
			anim["Capsule_anim"].speed=-1;
			anim["Capsule_anim"].normalizedTime=1.0f;
			anim.Play("Capsule_anim");
			this.transform.parent.GetComponent<CapsuleController>().orderGiven();
		}
	}

	public void TakeOffSpaceShip(){
		anim["Capsule_anim"].speed=1;
		anim["Capsule_anim"].normalizedTime=0.0f;
		anim.Play("Capsule_anim");
	}
}
