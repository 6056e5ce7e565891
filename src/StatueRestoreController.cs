/*
 * Heals the character while it stands at the statue, by 15 every 3 seconds from the moment it
 * enters, and stops on leaving.
 */
using UnityEngine;
using System.Collections;

public class StatueRestoreController : MonoBehaviour
{
	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.name == "Character") {
						StartCoroutine (cureCharacter (col.GetComponent<Character> ()));
				}
	}

	IEnumerator cureCharacter(Character character)
	{
		// Records one bonus step per entry, not per heal.
		WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus,1,1);		//Para gratitud

		while (true) {
			character.cureCharacter (15);
						yield return new WaitForSeconds (3);
				}
	}

	void OnTriggerExit(Collider col)
	{
		if (col.gameObject.name == "Character") {
						// Stops every coroutine on this component.
						StopAllCoroutines ();
				}
	}
}
