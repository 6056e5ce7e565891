/*
 * Spawns a loose rock from the "rock" template at a given point as a physics body, then calls its
 * enableKinematic component.
 */
using UnityEngine;

public class RockController : MonoBehaviour
{

	public void RockBreak (Vector3 set_position) {
		Debug.Log ("Rock break");
		GameObject rock = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("rock"));
		rock.transform.position = set_position;
		rock.GetComponent<Rigidbody>().isKinematic = false;
		rock.GetComponent<enableKinematic>().ActiveKinematics();
		// The rock is parented to this object's grandparent, not to this object.
		rock.transform.SetParent(transform.parent.parent);
		
	}

}
