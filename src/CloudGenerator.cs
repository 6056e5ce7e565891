/*
 * Scatters amount copies of the cloud prefab at random offsets around this object at startup,
 * parenting them here and tracking them in clouds so that New can destroy any previous set before
 * building again.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloudGenerator : MonoBehaviour
{
    public GameObject cloud;
    public float dist;
    public int amount;
    public List<GameObject> clouds = new List<GameObject>();
    public float hightRandom = 100f;
    private void New()
    {
        DeleteClouds();
        for(int i=0;i<amount;i++)
        {
            newCloud();
        }
    }

    public void newCloud()
    {
        // Float Random.Range includes both ends, so offsets lie within plus or minus dist on x and
        // z and plus or minus hightRandom on y around this transform.
        GameObject new_cloud = Instantiate(cloud, transform.position + new Vector3(UnityEngine.Random.Range(-dist, dist), UnityEngine.Random.Range(-hightRandom, hightRandom), UnityEngine.Random.Range(-dist, dist)), transform.rotation);
        new_cloud.transform.parent = this.transform;
        clouds.Add(new_cloud);
    }

    private void Start()
    {
        New();
    }
    private void DeleteClouds()
    {
        for(int i = 0;i < clouds.Count; i++)
        {
            // DestroyImmediate removes the objects at once rather than at the end of the frame,
            // and the list is cleared afterwards.
            DestroyImmediate(clouds[i]);
        }
        clouds.Clear();
    }
}
