/*
 * Spins the object one degree per second about local Y; Planet_null switches to the snow material
 * when Christmas is flagged.
 */
using UnityEngine;

public class PlanetRotation : MonoBehaviour
{
    public Material grass_mat;
    public Material snow_mat;

    void Update ()
    {
        transform.Rotate(new Vector3(0, 1 * Time.deltaTime, 0));
    }

    void Start()
    {
        if (MainActivity.getInstance().b_christmas && this.name == "Planet_null")
        {
            GetComponent<Renderer>().material = snow_mat;
        }
    }
}
