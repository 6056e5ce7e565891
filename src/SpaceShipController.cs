/*
 * Drives the spaceship's landing, take-off and engine fires, and opens the shop when the character
 * reaches the selected ship. One animation clip serves both ways: landing plays it backwards,
 * take-off forwards.
 */
using UnityEngine;

public class SpaceShipController : MonoBehaviour
{
	public ShopGUI Shop_GUI;
	public ParticleSystem fire1;
	public ParticleSystem fire2;
	public ParticleSystem fire3;
	public ParticleSystem fire4;
	public GameObject spaceship_model;
	BoxCollider box_collider;

	Animation anim;

	/// <summary>
	/// Starts true, so the first TurnOnFire call stops the fires.
	/// </summary>
	bool b_fire = true;

	void Awake ()
	{
		anim = spaceship_model.GetComponent<Animation> ();
		box_collider = GetComponent<BoxCollider> ();
		box_collider.enabled = false;
		spaceship_model.SetActive (false);
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.name == "Character" 
			&& MainActivity.getInstance().actions_manager.selected_GO == this.gameObject) {
			Shop_GUI.ShowDialog();
		}
	}

	public void TurnOnFire()
	{
		// Each call flips the state: fires off makes the collider active so the ship can be
		// reached; fires on disables it again.
		b_fire = !b_fire;
		if (!b_fire) {
			fire1.Stop();
			fire2.Stop();
			fire3.Stop();
			fire4.Stop();
			box_collider.enabled = true;
				} 
		else {
			fire1.Play();
			fire2.Play();
			fire3.Play();
			fire4.Play();
			box_collider.enabled = false;
				}
	}

	public void landSpaceShip()
	{
		spaceship_model.SetActive (true);
		// Speed -1 from normalised time 1 plays the clip backwards from its last frame.
		anim ["Spaceship_anim"].speed = -1;
		anim ["Spaceship_anim"].normalizedTime = 1;
		anim.Play ("Spaceship_anim");
	}

	public void TakeOffSpaceShip()
	{
		box_collider.enabled = false;
		// Clears MainActivity's ship flag and hides its advice object before leaving.
		MainActivity.getInstance().b_spaceship = false;
		MainActivity.getInstance().spaceship_advice.SetActive (false);
		anim ["Spaceship_anim"].speed = 1;
		anim ["Spaceship_anim"].normalizedTime = 0;
		anim.Play ("Spaceship_anim");
	}

}
