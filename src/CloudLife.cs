/*
 * Moves a cloud slowly to the left at a random speed and, once its local x passes -15, returns it
 * to the position it had before its random start offset, with particle emission switched off for
 * the jump.
 */
using UnityEngine;

public class CloudLife : MonoBehaviour
{
    Vector3 ini_pos;
    Vector3 moveDir;
    void Start()
    {
        resetPos();   
    }

    void resetPos()
    {
        // Captured before the random shift, so later resets return to the placed position rather
        // than the randomized one.
        ini_pos = transform.position;
        // Integer Range excludes the top: x shifts by 0 to 9, y becomes -7 to 6, z -8 or -7; one
        // time in three z is replaced by -2 or -1.
        transform.position = new Vector3(transform.position.x+Random.Range(0,10), Random.Range(-7,7), Random.Range(-8,-6));
        if(Random.Range(0,3) == 0) 
            transform.position = new Vector3(transform.position.x, transform.position.y, Random.Range(-2,0));
        // Speed is 4 to 7 tenths of a unit per second, always toward negative x.
        moveDir = new Vector3(-Random.Range(4,8) / 10f, 0, 0);
    }

    // Update is called once per frame
    void Update()
    {
        transform.Translate( moveDir * Time.deltaTime);
        if(transform.localPosition.x < -15)
        {
            GetComponent<EllipsoidParticleEmitter>().emit = false;
            transform.position = ini_pos;
            GetComponent<EllipsoidParticleEmitter>().emit = true;
        }
    }
}
