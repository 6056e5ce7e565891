/*
 * Turns a trigger hit into a placed impact object: a copy of the "Meteo" template is parented to
 * whatever was hit. On the planet it sits on the surface at PLANET_RADIUS times the planet's X
 * scale along the hit direction; elsewhere it sits at the hit object's centre. In both cases its
 * up axis points away from the world origin, and then the falling object's animation is rewound
 * and its parent hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MeteoController : MonoBehaviour
{
    bool b_disabling;
    void OnTriggerEnter(Collider col)
    {
        Debug.Log("COLLISION "+col.gameObject.name);
        GameObject go = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("Meteo"));
        go.transform.SetParent(col.transform);
        go.transform.position = this.transform.position;

        if(col.gameObject.name == "Planet_null")
        {
            Vector3 direction = go.transform.position.normalized;
            go.transform.position = direction * Params.PLANET_RADIUS * col.gameObject.transform.localScale.x;
            go.transform.up = direction;
        }
        else
        {
            go.transform.position = col.gameObject.transform.position;
            Vector3 direction = go.transform.position.normalized;
            go.transform.up = direction;
        }

        GetComponent<Animation>().Rewind();
        transform.parent.gameObject.SetActive(false);
    }

    IEnumerator disabling()
    {
        if(!b_disabling)
        {
            b_disabling = true;
            yield return new WaitForSeconds(0.2f);

            GetComponent<Animation>().Rewind();
            transform.parent.gameObject.SetActive(false);

            b_disabling = false;
        }
    }
}
