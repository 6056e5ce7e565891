/*
 * Drives one wild animal on the spherical planet. setRandomPosition places it on the surface, and
 * a short spawn check places it again until no trigger hits it. A coroutine state machine then
 * cycles between idle waiting, random patrol walks and fleeing from the player character. Every
 * patrol and flee step is projected back onto the sphere of radius PLANET_RADIUS times
 * planet_scale, with the transform's up set to the outward normal. Trigger contacts apply fire or
 * explosion damage, cut patrols short and can swallow dropped pickups. When health reaches zero,
 * Die plays the death animation and Destruct removes the animal, sometimes leaving a drop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimalController : MonoBehaviour
{
    public enum ANIMAL_STATE
    {
        SPAWN,
        WAITING,
        PATROL,
        DEATH,
        FLEE
    }

    public enum ANIMAL_TYPE
    {
        KIWI,
    }

    /// <summary>
    /// PV is the maximum health and current_PV the remaining health; damageAnimal keeps current_PV
    /// between 0 and PV.
    /// </summary>
    public int PV = 10;
    public int current_PV = 10;
    public int Level = 1;
    public bool grow_with_level = true;
    public float speed = 1.0f;
    public float WAITING_TIME = 10;
    public float MIN_DISTANCE_TO_CHARACTER = 1.0f;
    /// <summary>
    /// Used as a one-in-N chance through Random.Range(0, N) == 0, so the default 3 gives a 1/3
    /// chance; DROP_ELEMENT_PROBABILITY works the same way.
    /// </summary>
    public int CHANGE_WAIT_TO_PATROL_PROBABILITY = 3;
    public int DROP_ELEMENT_PROBABILITY = 3;
    public int DROP_ELEMENT_QUANTITY = 1;
    public int FIRE_DAMAGE = 15;

    public ANIMAL_TYPE animal_type;
    public bool b_eat_drop_object = false;
    public GameObject animal_model;
    public GameObject animal_mesh;
    public GameObject dest_point;
    private GameObject character;
    public GameObject drop_element;
    public string drop_key;
    public Animation anim;
    public Material[] mat_levels;
    public bool b_can_move = true;
    private float planet_scale;

    public ANIMAL_STATE animal_state;
    /// <summary>
    /// Cleared by Update when the character gets close, which ends an ongoing patrol walk; the flee
    /// branch sets it back to true.
    /// </summary>
    private bool enable_movement = true;
    private bool correct_position = true;

    private void Awake()
    {
        animal_mesh.SetActive(false);
        // The character is cached once here; Update and the flee branch read its position every
        // frame.
        character = MainActivity.getInstance().actions_manager.character_movement.gameObject;
    }

    /// <summary>
    /// Health is multiplied by Level, and speed and size grow by (Level - 1) / 4. For Level 3 with
    /// the defaults, PV 10 becomes 30, speed_percent is 0.5, speed goes from 1.0 to 1.5 and the
    /// scale is multiplied by 1.5.
    /// </summary>
    public void setLevel(int _level)
    {
        Level = _level;
        PV *= Level;
        current_PV = PV;
        float speed_percent = (Level - 1) / 4.0f;
        speed += speed * speed_percent;
        if(grow_with_level)
            transform.localScale *= (1.0f + (speed_percent));
    }

    public void setRandomPosition()
    {
        planet_scale = Params.PLANET_SCALE;
        // Each component is an integer from -100 to 99 divided by 100, so before normalizing the
        // direction can point anywhere around the sphere.
        Vector3 normalized_vector = new Vector3(Random.Range(-100, 100) / 100.0f, Random.Range(-100, 100) / 100.0f, Random.Range(-100, 100) / 100.0f).normalized;
        transform.position = normalized_vector * Params.PLANET_RADIUS * planet_scale;
        transform.up = normalized_vector;
        // Stopping coroutines cancels any pending spawn check, so only the newest placement is
        // verified.
        StopAllCoroutines();
        StartCoroutine(spawnPositionCheck());
        GetComponent<BoxCollider>().enabled = true;
    }

    private void newDestPoint()
    {
        // Turns the model by 0 to 89 degrees of yaw, then aims 1 to 3 units ahead along the new
        // facing; normalizing and scaling by the radius lifts the target back onto the surface.
        animal_model.transform.localRotation *= Quaternion.Euler(new Vector3(0.0f, Random.Range(0, 90), 0.0f));
        Vector3 destiny = transform.position + animal_model.transform.forward.normalized * Random.Range(1, 4);
        destiny = destiny.normalized;
        dest_point.transform.position = (destiny) * Params.PLANET_RADIUS * planet_scale;
        // Re-parenting the target away from the animal keeps it fixed in the world while the
        // animal walks; the state machine parents it back at the start of each loop.
        dest_point.transform.SetParent(transform.parent);
    }

    /// <summary>
    /// Waits 0.2 s for trigger contacts. During SPAWN, OnTriggerEnter clears correct_position and
    /// places the animal again, which restarts this check, so the animal enters WAITING only once a
    /// spot stays clear.
    /// </summary>
    IEnumerator spawnPositionCheck()
    {
        correct_position = true;
        yield return new WaitForSeconds(0.2f);
        if (correct_position)
        {
            changeStateTo(ANIMAL_STATE.WAITING);
        }
        else
        {
            setRandomPosition();
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        // Contacts on layer 10 are ignored both for the spawn overlap test and for blocking a
        // patrol.
        if (animal_state == ANIMAL_STATE.SPAWN && col.gameObject.layer != 10)
        {
            Debug.Log("Spawn collision");
            correct_position = false;
            setRandomPosition();
        }
        if (animal_state == ANIMAL_STATE.PATROL && col.gameObject.layer != 10)
        {
            // Moving the target onto the animal makes the patrol loop's distance test fail on the
            // next frame, ending the walk into the obstacle.
            dest_point.transform.position = transform.position;
        }

        if (col.gameObject.layer == 11)
        {
            GameObject new_fire_impact = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("BurnFlame"));
            new_fire_impact.transform.SetParent(transform);
            new_fire_impact.transform.localPosition = new Vector3(0.0f, 0.72f, 0.0f);
            new_fire_impact.transform.localEulerAngles = new Vector3(90.0f, 0.0f, 0.0f);
            damageAnimal(FIRE_DAMAGE);
            //add exp
            int current_level_exp = Params.calculateExp(MainActivity.getInstance().getNumObject("LEVEL"));
            int next_level_exp = Params.calculateExp(MainActivity.getInstance().getNumObject("LEVEL") + 1);
            int diff_exp = next_level_exp - current_level_exp;
            Params.increaseExp(diff_exp / 10);
        }
        if (col.gameObject.layer == 13) //Explosion
        {
            // Dealing the full remaining health always kills.
            damageAnimal(current_PV);
        }
        // Animals with b_eat_drop_object destroy any Pickable object they touch, except one
        // carrying a FlowerController, and leave a small explosion in its place.
        if (col.gameObject.tag == "Pickable" && b_eat_drop_object)
        {
            if (!col.gameObject.GetComponent<FlowerController>())
            {
                GameObject new_explosion = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("Little_explosion"));
                new_explosion.transform.position = col.transform.position;
                new_explosion.transform.up = new_explosion.transform.position.normalized;
                new_explosion.transform.SetParent(transform.parent);
                Destroy(col.gameObject);
            }
        }
    }

    /// <summary>
    /// Leaving SPAWN is the only point where the mesh is shown and the state machine starts, so the
    /// first transition starts it once.
    /// </summary>
    void changeStateTo(ANIMAL_STATE new_state)
    {
        if (animal_state == ANIMAL_STATE.SPAWN)
        {
            animal_mesh.SetActive(true);
            StartCoroutine(EnemyStateMachine());
        }

        animal_state = new_state;
    }

    IEnumerator EnemyStateMachine()
    {
        while (true)
        {
            // Yielding first in each iteration keeps the outer loop to at most one pass per frame.
            yield return new WaitForEndOfFrame();
            dest_point.transform.SetParent(this.transform);
            if (animal_state == ANIMAL_STATE.WAITING)
            {
                anim.CrossFade("Animal@Idle");
                float ini_time = Time.time;
                // Leaves the idle wait early if another state is set meanwhile, for example FLEE
                // from Update.
                while (Time.time - ini_time < WAITING_TIME && animal_state == ANIMAL_STATE.WAITING)
                {
                    yield return new WaitForEndOfFrame();
                }
                if (b_can_move && animal_state == ANIMAL_STATE.WAITING && Random.Range(0, CHANGE_WAIT_TO_PATROL_PROBABILITY) == 0)
                {
                    changeStateTo(ANIMAL_STATE.PATROL);
                }
            }
            else if (animal_state == ANIMAL_STATE.PATROL)
            {
                anim.CrossFade("Animal@Move");
                newDestPoint();
                // Each frame steps speed * deltaTime toward the target, then re-projects onto the
                // sphere, since a straight step would cut below the curved surface.
                while (enable_movement && Vector3.Distance(this.transform.position, dest_point.transform.position) > 0.5f)
                {
                    yield return new WaitForEndOfFrame();
                    Vector3 prev_pos = this.transform.position;
                    this.transform.position = Vector3.MoveTowards(this.transform.position, dest_point.transform.position, speed * Time.deltaTime);
                    Vector3 normalized_vector = this.transform.position.normalized;
                    this.transform.position = (normalized_vector) * Params.PLANET_RADIUS * planet_scale;
                    this.transform.up = normalized_vector;
                    animal_model.transform.LookAt(dest_point.transform.position);
                    // Keeps only the yaw from LookAt so the model stays upright against the
                    // surface.
                    animal_model.transform.localEulerAngles = new Vector3(0.0f, animal_model.transform.localEulerAngles.y, 0.0f);
                }
                // Only a walk that is still a patrol goes back to WAITING; a FLEE set during the
                // walk is kept.
                if (animal_state == ANIMAL_STATE.PATROL)
                    changeStateTo(ANIMAL_STATE.WAITING);
                anim.CrossFade("Animal@Idle");
            }
            else if (animal_state == ANIMAL_STATE.FLEE)
            {
                while (Vector3.Distance(this.transform.position, character.transform.position) < MIN_DISTANCE_TO_CHARACTER)
                {
                    anim.CrossFade("Animal@Move");
                    dest_point.transform.position = character.transform.position;
                    Vector3 prev_pos = this.transform.position;
                    // A negative max distance makes MoveTowards step directly away from the
                    // target, which here is the character's position.
                    this.transform.position = Vector3.MoveTowards(this.transform.position, dest_point.transform.position, (-speed) * Time.deltaTime);
                    Vector3 normalized_vector = this.transform.position.normalized;
                    this.transform.position = normalized_vector * Params.PLANET_RADIUS * planet_scale;
                    this.transform.up = normalized_vector;
                    animal_model.transform.LookAt(dest_point.transform.position);
                    // The extra 180 degrees turns the model to face away from the character it is
                    // running from.
                    animal_model.transform.localEulerAngles = new Vector3(0.0f, animal_model.transform.localEulerAngles.y + 180.0f, 0.0f);
                }
                enable_movement = true;
                changeStateTo(ANIMAL_STATE.WAITING);
            }
        }
    }

    /// <summary>
    /// Damage is ignored once health is zero, so Die is reached only once from here; negative
    /// damage heals, up to PV.
    /// </summary>
    public void damageAnimal(int damage)
    {
        if (current_PV > 0)
        {
            // With 10 health and FIRE_DAMAGE 15, the result clamps to 0 and the animal dies.
            current_PV = Mathf.Clamp(current_PV - damage, 0, PV);
            anim.CrossFade("Animal@Damage");
            anim.CrossFadeQueued("Animal@Idle");
            if (current_PV == 0)
            {
                Die();
            }
        }
    }

    public void Die(bool direct = false)
    {
        // Stops the state machine and any spawn check so no movement runs during the death
        // animation.
        StopAllCoroutines();
        changeStateTo(ANIMAL_STATE.DEATH);
        anim.Stop();
        anim.CrossFade("Animal@Die");
        StartCoroutine(Destruct());
    }

    IEnumerator Destruct()
    {
       // Disabling the collider at once prevents further trigger hits, damage and experience
       // during the 2 second wait.
       GetComponent<BoxCollider>().enabled = false;
       yield return new WaitForSeconds(2.0f);
        GameObject new_explosion = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("Little_explosion"));
        // Parenting with a zero local position puts the effect at the animal; moving it to the
        // grandparent keeps it in the scene after this object is destroyed.
        new_explosion.transform.SetParent(transform);
        new_explosion.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        new_explosion.transform.up = new_explosion.transform.position.normalized;
        new_explosion.transform.SetParent(transform.parent.parent);
        if (Random.Range(0, DROP_ELEMENT_PROBABILITY) == 0)
        {
            GameObject new_drop_element = Instantiate(drop_element);
            new_drop_element.transform.SetParent(transform);
            // Placed one unit along the animal's local up, then detached the same way as the
            // explosion.
            new_drop_element.transform.localPosition = new Vector3(0.0f, 1.0f, 0.0f);
            new_drop_element.transform.localRotation = Quaternion.identity;
            new_drop_element.transform.SetParent(transform.parent.parent);
            new_drop_element.GetComponent<PickableData>().key = drop_key;
            // With the default quantity, a Level 3 animal drops 3 items.
            new_drop_element.GetComponent<PickableData>().quantity = DROP_ELEMENT_QUANTITY * Level;
            new_drop_element.GetComponent<Rigidbody>().isKinematic = false;
            new_drop_element.GetComponent<enableKinematic>().ActiveKinematics();
            new_drop_element.SetActive(true);
            SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.drop_bag, 0.0f, false, 0.2f);
        }
        Destroy(gameObject);
    }

    private void Update()
    {
        // Fleeing starts only while the mesh is being rendered by some camera and the character is
        // inside MIN_DISTANCE_TO_CHARACTER.
        if (animal_mesh.GetComponent<Renderer>().isVisible && Vector3.Distance(transform.position, character.transform.position) < MIN_DISTANCE_TO_CHARACTER)
        {
            enable_movement = false;
            changeStateTo(ANIMAL_STATE.FLEE);
        }
    }
}
