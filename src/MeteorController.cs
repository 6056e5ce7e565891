/*
 * Within 0.5 s of Awake, a hit outside layer 10 while four children are present burns a
 * TouchElement and destroys this object; any other hit shows the smoke.
 */
using UnityEngine;

public class MeteorController : MonoBehaviour
{
    float ini_time;
    public GameObject smoke;
    public GameObject explosion;

    void Awake()
    {
        ini_time = Time.time;
    }

    void OnTriggerEnter(Collider col)
    {
        if (Time.time - ini_time < 0.5f && col.gameObject.layer != 10 && transform.childCount == 4)
        {
            if(col.gameObject.tag == "TouchElement")
            {
                col.gameObject.GetComponent<ITouchableObject>().BurnObject();
            }

            // Moving the explosion out first keeps it alive when this object is destroyed.
            explosion.transform.SetParent(transform.parent);
            Destroy(this.gameObject);

        }
        else
        {
            smoke.SetActive(true);
        }
    }
}
