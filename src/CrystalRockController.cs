/*
 * Spawns a crystal rock from the template at the given position when a crystal breaks, with its
 * Rigidbody made non-kinematic before ActiveKinematics is called. A "Meteo" type source parents
 * the rock to its own parent instead and then destroys itself.
 */
using UnityEngine;

public class CrystalRockController : MonoBehaviour
{
    public string type = "Rock";
    public void RockCrystalBreak(Vector3 set_position)
    {
        Debug.Log("Crystal break");
        GameObject new_rock = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("crystal_rock"));
        new_rock.transform.position = set_position;
        new_rock.GetComponent<Rigidbody>().isKinematic = false;
        new_rock.GetComponent<enableKinematic>().ActiveKinematics();
        // The default parent is this object's grandparent; the Meteo branch overrides it with the
        // direct parent before destroying this object.
        new_rock.transform.SetParent(transform.parent.parent);
        if(type == "Meteo")
        {
            new_rock.transform.SetParent(transform.parent);
            Destroy(this.gameObject);
        }
    }
}
