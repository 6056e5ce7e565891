/*
 * Runs the life of a dropped pickable: gravity is enabled, then the body freezes, its box collider
 * doubles, and after the pickable lifetime it is replaced by an explosion effect.
 */
using UnityEngine;
using System.Collections;

public class enableKinematic : MonoBehaviour
{
    private Vector3 box_collider_scale;

    // Use this for initialization
    void Start()
    {
        if (GetComponent<BoxCollider>())
        {
            box_collider_scale = GetComponent<BoxCollider>().size;
        }
    }

    public void ActiveKinematics()
    {
        MainActivity.getInstance().enableGravity();
        // Coroutines cannot start on an inactive object, so an inactive one gets only the gravity
        // call.
        if (gameObject.activeSelf)
        {
            StartCoroutine(objectKinematic());
        }
    }

    IEnumerator objectKinematic()
    {
        yield return new WaitForSeconds(1.5f);
        
        GetComponent<Rigidbody>().isKinematic = true;

        yield return new WaitForSeconds(1f);

        if (GetComponent<BoxCollider>())
        {
            // Doubles the size saved in Start rather than the current size, so repeated runs do
            // not keep growing it.
            GetComponent<BoxCollider>().size = 2f * box_collider_scale;
        }

        yield return new WaitForSeconds(Params.PICKABLE_LIFE_TIME);

        GameObject new_explosion = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("Little_explosion"));
        new_explosion.transform.position = transform.position;
        new_explosion.transform.up = transform.position.normalized;
        new_explosion.transform.SetParent(transform.parent);
                
        Destroy(gameObject);
    }
}
