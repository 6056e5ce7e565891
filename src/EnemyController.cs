/*
 * Runs one enemy on a spherical planet. setRandomPosition puts it at a random point on the
 * surface, and it moves again for as long as its trigger touches anything outside layer 10 while
 * spawning. Once it settles, one coroutine loop moves it between waiting, patrolling and
 * attacking, and Update switches it into attack when the player comes near. Trigger hits and
 * outside callers lower current_PV through damageEnemy, which also drives a status UI object. At
 * zero it dies, tells the EnemiesManager on its parent, and may drop an item and give experience.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyController : MonoBehaviour {
    public enum ENEMY_TYPE {
        LYME,
        BAT,
        CARNIVOROUS_PLANT,
        POISON_FLOWER,
        JAGGY_MUSHROOM,
        BUG,
        GIANT_BEE,
        VENOM_SPIDER,
        FIRE_DEMON,
        LOOTER_TROLL,
        SNOW_MONSTER
    };

    /// <summary>
    /// Enum order matters: SPAWN is the default value, and changeStateTo starts the state machine
    /// only when leaving SPAWN.
    /// </summary>
    public enum ENEMY_STATE {
        SPAWN,
        WAITING,
        PATROL,
        ATACK,
        FROZEN,
        DEATH
    };

    /// <summary>
    /// Filled in Awake, it maps each type to the PickableData key of its drop. POISON_FLOWER and
    /// VENOM_SPIDER share one key.
    /// </summary>
    public Dictionary<ENEMY_TYPE, string> drop_elements = new Dictionary<ENEMY_TYPE, string>();

    public ENEMY_TYPE enemy_type;
    /// <summary>
    /// Zero turns poison off. Otherwise the chance is one in (10 - POISON_ATTACK_PROB - Level) per
    /// landed hit.
    /// </summary>
    public int POISON_ATTACK_PROB;
    public int PV = 100;
    /// <summary>
    /// Maximum and remaining health. damageEnemy clamps current_PV into 0..PV, and the life bar
    /// width is current_PV/PV * 50.
    /// </summary>
    public int current_PV = 100;
    public int Level = 1;
    public bool grow_with_level  = true;
    public float speed = 1.0f;
    public float WAITING_TIME = 10.0f;
    public float ATTACK_WAITING_TIME = 1.0f;

    public float MIN_ATTACK_MODE_DISTANCE = 3.0f;
    public float MAX_ATTACK_DISTANCE = 1.0f;

    /// <summary>
    /// Wait-to-patrol test: Random.Range(0, N) must equal N - 2. With N = 3 it draws 0, 1 or 2 and
    /// patrols on 1, a one in three chance.
    /// </summary>
    public int CHANGE_WAIT_TO_PATROL_PROBABILITY = 3;

    /// <summary>
    /// The item drops when Random.Range(0, N) is 0, so 3 means one in three deaths.
    /// </summary>
    public int DROP_ELEMENT_PROBABILITY = 3;
    public int DROP_ELEMENT_QUANTITY = 1;

    public int DEFEAT_ENEMY_EXP = 25;

    public int FIRE_DAMAGE = 15;

    /// <summary>
    /// An attack number from 1 to NUM_ATACKS picks the animation "Enemy@AttackN" and the entry
    /// ATTACKS_DAMAGE[N-1]. The array needs at least NUM_ATACKS entries.
    /// </summary>
    public int NUM_ATACKS = 2;
    public int[] ATTACKS_DAMAGE = new int[] {10, 20};

    public bool b_can_move = true;
    /// <summary>
    /// Update sets this false when an attack starts, which ends the patrol walk loop. It is set
    /// true again when the attack branch ends.
    /// </summary>
    private bool enable_movement = true;
    /// <summary>
    /// Cleared by a spawn-time collision during the 0.2 s check in spawnPositionCheck.
    /// </summary>
    private bool correct_position = true;
    public GameObject enemy_model;
    public GameObject enemy_mesh;

    public GameObject Hit_effect;
    /// <summary>
    /// The point the enemy walks toward. newDestPoint moves it under the enemy's parent so it stays
    /// put while the enemy moves. Each state machine pass puts it back under the enemy.
    /// </summary>
    public GameObject dest_point;
    private GameObject character;
    private GameObject enemy_status;
    private GameObject CombatGUI;
    public GameObject drop_element;

    public Animation anim;

    public Material angry_mat;
    public Material normal_mat;
    /// <summary>
    /// Indexed by Level - 1 in setLevel, so it needs one material per possible level.
    /// </summary>
    public Material[] mat_levels;

    /// <summary>
    /// Copied from Params in setRandomPosition. Every surface projection uses PLANET_RADIUS *
    /// planet_scale.
    /// </summary>
    private float planet_scale;
    public ENEMY_STATE enemy_state;

    void Awake () {
        drop_elements.Add(ENEMY_TYPE.LYME, "Limucus");
        drop_elements.Add(ENEMY_TYPE.BAT, "Bat_wings");
        drop_elements.Add(ENEMY_TYPE.CARNIVOROUS_PLANT, "Berry");
        drop_elements.Add(ENEMY_TYPE.POISON_FLOWER, "Poisonous_liquid");
        drop_elements.Add(ENEMY_TYPE.JAGGY_MUSHROOM, "Toadstool");
        drop_elements.Add(ENEMY_TYPE.BUG, "Larva");
        drop_elements.Add(ENEMY_TYPE.GIANT_BEE, "Insect_wings");
        drop_elements.Add(ENEMY_TYPE.VENOM_SPIDER, "Poisonous_liquid");
        drop_elements.Add(ENEMY_TYPE.FIRE_DEMON, "Crystal");
        drop_elements.Add(ENEMY_TYPE.LOOTER_TROLL, "Coin");
        drop_elements.Add(ENEMY_TYPE.SNOW_MONSTER, "Carrot");

        // Stays hidden until changeStateTo first leaves SPAWN.
        enemy_mesh.SetActive(false);
        character = MainActivity.getInstance().actions_manager.character_movement.gameObject;
        CombatGUI = GameObject.Find("/Canvas/CombatGUI");
    }

    /// <summary>
    /// Scales stats by multiplying their current values. Example for level 3: PV 100 becomes 300,
    /// grow_factor is (3-1)/4 = 0.5, speed 1 becomes 1.5, damages {10,20} become {30,60}, and the
    /// scale is multiplied by 1.5.
    /// </summary>
    public void setLevel (int _level) {
        Level = _level;

        PV = PV * Level;
        current_PV = PV;

        float grow_factor = (Level - 1) / 4.0f;
        speed = speed + speed * grow_factor;
        for(uint i = 0; i < ATTACKS_DAMAGE.Length; i++) {
            ATTACKS_DAMAGE[i] *= Level;
        }

        normal_mat = mat_levels[Level - 1];

        if(grow_with_level) {
            this.transform.localScale *= (1.0f + grow_factor);
        }
    }

    public void setRandomPosition () {
        planet_scale = Params.PLANET_SCALE;
        // Each axis is an integer from -100 to 99 divided by 100. Normalising gives a direction,
        // and the enemy sits at that direction times the planet radius.
        Vector3 random_point = new Vector3(Random.Range(-100, 100) / 100.0f, Random.Range(-100, 100) / 100.0f, Random.Range(-100, 100) / 100.0f).normalized;
        this.transform.position = random_point * Params.PLANET_RADIUS * planet_scale;
        // Aligning up with the outward direction keeps the enemy standing on the sphere.
        this.transform.up = random_point;

        // Stops any earlier spawn check, so only the check for the newest spot can move the enemy
        // to WAITING.
        StopAllCoroutines();

        StartCoroutine(spawnPositionCheck());
        this.GetComponent<BoxCollider>().enabled = true;
    }

    private void newDestPoint() {
        // The enemy model will look to a random point forward
        this.enemy_model.transform.localRotation *= Quaternion.Euler(new Vector3(0.0f, Random.Range(0, 90), 0.0f));

        // Steps 1 to 3 units forward, then normalises and rescales so the target lies on the
        // planet surface.
        Vector3 new_point = (this.transform.position + this.enemy_model.transform.forward.normalized * Random.Range(1, 4));
        new_point = new_point.normalized;
        this.dest_point.transform.position = new_point * Params.PLANET_RADIUS * planet_scale;
        this.dest_point.transform.SetParent(this.transform.parent);
    }

    /// <summary>
    /// Waits 0.2 s for trigger contacts at the new spot. If OnTriggerEnter cleared correct_position
    /// meanwhile, it picks a new spot; otherwise the enemy leaves SPAWN.
    /// </summary>
    IEnumerator spawnPositionCheck() {
        correct_position = true;

        yield return new WaitForSeconds(0.2f);

        if(correct_position) {
            changeStateTo(ENEMY_STATE.WAITING);
        } else {
            setRandomPosition();
        }
    }

    private void OnTriggerEnter (Collider col) {
        if(enemy_state == ENEMY_STATE.SPAWN && col.gameObject.layer != 10) {
            Debug.Log("Spawn collision");
            // Set before setRandomPosition, whose fresh check sets it again for the new spot.
            correct_position = false;
            setRandomPosition();
        }

        // Something blocks the patrol path, so the target becomes the current position and the
        // walk loop ends at once.
        if(enemy_state == ENEMY_STATE.PATROL && col.gameObject.layer != 10) {
            dest_point.transform.position = this.transform.position;
        }

        // Layer 11 contact burns every type except FIRE_DEMON: it attaches a flame above the enemy
        // and applies FIRE_DAMAGE.
        if(col.gameObject.layer == 11 && enemy_type != ENEMY_TYPE.FIRE_DEMON) {
            GameObject fire = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("BurnFlame"));
            fire.transform.SetParent(this.transform);
            fire.transform.localPosition = new Vector3(0.0f, 0.72f, 0.0f);
            fire.transform.localEulerAngles = new Vector3(90.0f, 0.0f, 0.0f);
            damageEnemy(FIRE_DAMAGE);

            if(enemy_type == ENEMY_TYPE.POISON_FLOWER || enemy_type == ENEMY_TYPE.CARNIVOROUS_PLANT) {
                WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 7, 1);
                WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 12, 1);
            }
        }

        if(enemy_type == ENEMY_TYPE.FIRE_DEMON && col.gameObject.layer == 4) {
            // One third of max health, rounded up, per layer 4 contact. With PV 100 that is 34 per
            // hit, so three hits take it to the 0 clamp.
            damageEnemy((int)Mathf.Ceil(PV/3f));
            WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 18, 1);
        }

    }

    /// <summary>
    /// Leaving SPAWN shows the mesh and starts the only EnemyStateMachine coroutine. Later calls
    /// just change the state, and that loop and Update respond to it.
    /// </summary>
    private void changeStateTo (ENEMY_STATE new_state) {
        if(enemy_state == ENEMY_STATE.SPAWN) {
            enemy_mesh.SetActive(true);
            StartCoroutine(EnemyStateMachine());
        }
        enemy_state = new_state;
    }

    /// <summary>
    /// Each pass removes the status UI, waits a frame, restores the normal material, then runs one
    /// branch for the current state. Every waiting loop also checks the state, so a change from
    /// outside (Update, iceWait) ends the branch early.
    /// </summary>
    IEnumerator EnemyStateMachine () {

        while(true) {

            if(enemy_status != null) Destroy(enemy_status);
            yield return new WaitForEndOfFrame();

            dest_point.transform.SetParent(this.transform);
            enemy_mesh.GetComponent<Renderer>().material = normal_mat;

            if(enemy_state == ENEMY_STATE.WAITING) {
                anim.CrossFade("Enemy@Idle");
                float ini_time = Time.time;
                // Idles for WAITING_TIME seconds, or less if another state takes over.
                while(Time.time-ini_time < WAITING_TIME && enemy_state == ENEMY_STATE.WAITING) {
                    yield return new WaitForEndOfFrame();
                }

                if(b_can_move && enemy_state != ENEMY_STATE.ATACK && Random.Range(0, CHANGE_WAIT_TO_PATROL_PROBABILITY) == CHANGE_WAIT_TO_PATROL_PROBABILITY - 2)  {
                    changeStateTo(ENEMY_STATE.PATROL);
                }
            } else if(enemy_state == ENEMY_STATE.PATROL) {
                anim.CrossFade("Enemy@Move");
                newDestPoint();
                // Walks until within 0.5 units of the target, until frozen, or until Update clears
                // enable_movement to start an attack.
                while(enable_movement && (Vector3.Distance(this.transform.position, dest_point.transform.position) > 0.5f && enemy_state != ENEMY_STATE.FROZEN)) {
                    yield return new WaitForEndOfFrame();

                    Vector3 prev_pos = this.transform.position;
                    // MoveTowards moves in a straight line. Normalising and rescaling afterwards
                    // pulls the enemy back onto the sphere, and resetting up keeps it upright.
                    this.transform.position = Vector3.MoveTowards(this.transform.position, dest_point.transform.position, speed * Time.deltaTime);
                    Vector3 normalized_vector = this.transform.position.normalized;
                    this.transform.position = normalized_vector * Params.PLANET_RADIUS * planet_scale;
                    this.transform.up = normalized_vector;
                    enemy_model.transform.LookAt(dest_point.transform.position);
                    // Keeps only the yaw from LookAt so the model doesn't tilt toward a target on
                    // the curved surface.
                    enemy_model.transform.localEulerAngles = new Vector3(0.0f, enemy_model.transform.localEulerAngles.y, 0.0f);
                }

                if(enemy_state != ENEMY_STATE.ATACK) {
                    changeStateTo(ENEMY_STATE.WAITING);
                    anim.CrossFade("Enemy@Idle");
                }
            } else if(enemy_state == ENEMY_STATE.ATACK) {

                if(enemy_status == null) {
                    showEnemyStatus();
                }

                // Attack lasts while the player stays within MIN_ATTACK_MODE_DISTANCE, is alive
                // and the enemy isn't frozen. An invisible player ends it through the break.
                while(Vector3.Distance(this.transform.position, character.transform.position) < MIN_ATTACK_MODE_DISTANCE && character.GetComponent<Character>().current_PV > 0 && enemy_state != ENEMY_STATE.FROZEN) {
                    if(!character.GetComponent<Character>().isInvisible()) {

                        enemy_model.transform.LookAt(character.transform.position);
                        enemy_model.transform.localEulerAngles = new Vector3(0.0f, enemy_model.transform.localEulerAngles.y, 0.0f);
                        yield return new WaitForEndOfFrame();

                        if(Vector3.Distance(this.transform.position, character.transform.position) < MAX_ATTACK_DISTANCE) {
                            int id_attack = Random.Range(0, NUM_ATACKS) + 1;
                            anim.CrossFade("Enemy@Attack" + id_attack);
                            // Damage lands a quarter of the way through the attack animation. The
                            // rest plays out afterwards, then ATTACK_WAITING_TIME passes as a
                            // cooldown before the next check.
                            yield return new WaitForSeconds(anim["Enemy@Attack" + id_attack].length * 0.25f);
                            character.GetComponent<Character>().damageCharacter(ATTACKS_DAMAGE[id_attack - 1], false);
                            SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.impact, 0.0f, false, 0.2f);
                            // Example: POISON_ATTACK_PROB 3 and Level 2 give Random.Range(0, 5), a
                            // one in five poison chance.
                            if(POISON_ATTACK_PROB != 0 && Random.Range(0, (10 - (POISON_ATTACK_PROB + Level))) == 0) {
                                character.GetComponent<Character>().character_special_states.setSpecialState(CharacterSpecialStates.SPECIAL_STATE.POISONED);
                            }
                            yield return new WaitForSeconds(anim["Enemy@Attack" + id_attack].length * 0.75f);
                            anim.CrossFade("Enemy@Idle");
                            yield return new WaitForSeconds(ATTACK_WAITING_TIME);
                        } else {
                            enemy_mesh.GetComponent<Renderer>().material = normal_mat;

                            anim.CrossFade("Enemy@Move");

                            // Out of reach, so it steps toward the player this frame and is
                            // projected back onto the surface like a patrol step.
                            dest_point.transform.position = character.transform.position;
                            Vector3 prev_pos = this.transform.position;
                            this.transform.position = Vector3.MoveTowards(this.transform.position, dest_point.transform.position, speed * Time.deltaTime);
                            Vector3 normalized_vector = this.transform.position.normalized;
                            this.transform.position = normalized_vector * Params.PLANET_RADIUS * planet_scale;
                            this.transform.up = normalized_vector;

                        }
                    } else break;
                }
                // Re-enables patrol walking for the next time the state machine reaches PATROL.
                enable_movement = true;
                changeStateTo(ENEMY_STATE.WAITING);
            }

        }
    }

    private void showEnemyStatus() {
        enemy_status = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("EnemyStatus"));
        enemy_status.transform.SetParent(CombatGUI.transform);
        enemy_status.GetComponent<EnemyStatusController>().enemy_controller = this;
        // Width is the health fraction of 50 units, e.g. 150 of 300 PV gives 25.
        enemy_status.GetComponent<EnemyStatusController>().lifeBar.sizeDelta = new Vector2((float)current_PV/(float)PV * 50, 5.0f);
    }

    public void damageEnemy(int damage) {
        // A dead enemy ignores further damage, so Die runs only once from here.
        if(current_PV > 0) {
            // Turning the effect off and on restarts it even if it is still showing.
            Hit_effect.SetActive(false);
            Hit_effect.SetActive(true);
            current_PV = Mathf.Clamp(current_PV - damage, 0, PV);
            anim.CrossFade("Enemy@Damage");
            anim.CrossFadeQueued("Enemy@Idle");
            if(enemy_status != null) {
                enemy_status.GetComponent<EnemyStatusController>().lifeBar.sizeDelta = new Vector2((float)current_PV/(float)PV * 50, 5.0f);
                enemy_status.GetComponent<EnemyStatusController>().Damage(damage);
            } else {
                // When the UI is created here, it shows the bar at the new health but not the
                // damage number.
                showEnemyStatus();
            }

            if(current_PV == 0) {
                Die();
            }
        }
    }

    /// <summary>
    /// direct removes the enemy at once, with no drop or experience. Otherwise Destruct waits for
    /// the death animation and then grants both.
    /// </summary>
    public void Die(bool direct = false) {
        if(enemy_status != null) {
            Destroy(enemy_status);
        }
        // Stops the state machine and any ice or spawn coroutine before the death state is set.
        StopAllCoroutines();
        changeStateTo(ENEMY_STATE.DEATH);
        anim.Stop();
        anim.CrossFade("Enemy@Die");

        Analytics.GetInstance().SendEvent("Enemy", "defeat " + enemy_type.ToString() + " " + Level);

        if(direct) {
            transform.parent.GetComponent<EnemiesManager>().EnemyDestroyed(this);
            Destroy(gameObject);
        } else {
            StartCoroutine(Destruct());
        }
    }

    IEnumerator Destruct () {
        // With the collider off, no more triggers or hits reach the dying enemy during the 2 s
        // wait.
        GetComponent<BoxCollider>().enabled = false;
        yield return new WaitForSeconds(2.0f);
        transform.parent.GetComponent<EnemiesManager>().EnemyDestroyed(this);

        GameObject new_explosion = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("Little_explosion"));
        new_explosion.transform.SetParent(this.transform);
        new_explosion.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        new_explosion.transform.up = new_explosion.transform.position.normalized;
        // Reparents effects to the grandparent so they survive the enemy's Destroy.
        new_explosion.transform.SetParent(this.transform.parent.parent);

        if(Random.Range(0, DROP_ELEMENT_PROBABILITY) == 0) {
            GameObject new_element = Instantiate(drop_element);
            new_element.transform.SetParent(this.transform);
            new_element.transform.localPosition = new Vector3(0,1.0f,0);
            new_element.transform.localRotation = Quaternion.identity;

            new_element.transform.SetParent(this.transform.parent.parent);
            new_element.GetComponent<PickableData>().key = drop_elements[enemy_type];
            // Quantity grows with level, e.g. 1 * 3 = 3 at level 3.
            new_element.GetComponent<PickableData>().quantity = DROP_ELEMENT_QUANTITY * Level;

            // Lets the item fall physically. enableKinematic then handles making it kinematic
            // again.
            new_element.GetComponent<Rigidbody>().isKinematic = false;
            new_element.GetComponent<enableKinematic>().ActiveKinematics();

            new_element.SetActive(true);

            SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.drop_bag, 0.0f, false, 0.2f);
        }

        // Experience grows with the square of the level: 25 * 3 * 3 = 225 at level 3.
        Params.increaseExp(DEFEAT_ENEMY_EXP * Level * Level);

        Destroy(this.gameObject);
    }

    /// <summary>
    /// Replaces the enemy at once with a frog set 0.45 above the surface, with no drop, experience
    /// or death animation.
    /// </summary>
    public void toFrog () {
        if(enemy_status != null) {
            Destroy(enemy_status);
        }
        transform.parent.GetComponent<EnemiesManager>().EnemyDestroyed(this);

        GameObject new_explosion = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("Little_explosion"));
        new_explosion.transform.SetParent(this.transform);
        new_explosion.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        new_explosion.transform.up = new_explosion.transform.position.normalized;
        new_explosion.transform.SetParent(transform.parent.parent);

        GameObject new_frog = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("Frog"));
        new_frog.transform.SetParent(this.transform);
        new_frog.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        new_frog.transform.up = new_frog.transform.position.normalized;
        new_frog.transform.position = new_frog.transform.position.normalized * (Params.PLANET_RADIUS + 0.45f) * planet_scale;
        new_frog.GetComponent<enableKinematic>().ActiveKinematics();
        new_frog.transform.SetParent(transform.parent.parent);
        new_frog.SetActive(true);

        Destroy(this.gameObject);
    }

    public void toIce(float ice_time) {
        GameObject new_ice = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("IceBlock"));
        new_ice.transform.SetParent(this.transform);
        new_ice.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        new_ice.transform.up = new_ice.transform.position.normalized;
        // Adds Level to each axis of the block's scale so it covers larger enemies.
        new_ice.transform.localScale += new Vector3(1.0f, 1.0f, 1.0f) * Level;
        new_ice.SetActive(true);

        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.frog, 0.5f, false, 1.0f);

        StartCoroutine(iceWait(ice_time, new_ice));
    }

    IEnumerator iceWait(float ice_time, GameObject ice_block) {
        float ini_time = Time.time;

        // Forces FROZEN and stops animation every frame for ice_time seconds. This overrides any
        // state the state machine or Update sets meanwhile.
        while(Time.time-ini_time < ice_time) {
            anim.Stop();
            changeStateTo(ENEMY_STATE.FROZEN);

            yield return new WaitForEndOfFrame();
        }

        // Thawing always goes back to WAITING, whatever the state was before freezing.
        changeStateTo(ENEMY_STATE.WAITING);
        Destroy(ice_block);
    }

    /// <summary>
    /// Starts an attack only for an enemy the camera can see and the player is close to, and never
    /// while it is spawning, frozen or already attacking, nor while the player is dead or
    /// invisible.
    /// </summary>
    void Update () {
        // The renderer check means only enemies a camera draws start attacks. Excluding ATACK
        // stops a re-trigger every frame.
        if(enemy_mesh.GetComponent<Renderer>().isVisible && Vector3.Distance(this.transform.position, character.transform.position) < MIN_ATTACK_MODE_DISTANCE && enemy_state != ENEMY_STATE.FROZEN && enemy_state != ENEMY_STATE.ATACK && enemy_state != ENEMY_STATE.SPAWN
            && character.GetComponent<Character>().current_PV > 0 && !character.GetComponent<Character>().isInvisible()) {
            enable_movement = false;
            changeStateTo(ENEMY_STATE.ATACK);
            // The target is set to the player; the attack loop keeps updating it while chasing.
            dest_point.transform.position = character.transform.position;
        }
    }
}
