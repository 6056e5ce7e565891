/*
 * Relays calls to the ship controller and hides the ship once take-off is over.
 */
using UnityEngine;

public class SpaceshipAnimEvents : MonoBehaviour
{
	public SpaceShipController spaceship_controller;
	public Animation anim;

	public void TurnOnFire()
	{
		spaceship_controller.TurnOnFire();
	}

	public void hideSpaceShip()
	{
		// Only a forward play (take-off) hides the object; landing plays at speed -1.
		if (anim ["Spaceship_anim"].speed == 1) {
						gameObject.SetActive (false);
				}
	}
}
