/*
 * Tracks timed status effects on the character as entries in special_states, each driven by its
 * own coroutine that adds the entry, shows its alert and visual change, waits out its duration,
 * then reverts and removes the entry. setSpecialState is the entry point and ignores a state
 * already present, so effects don't stack or restart. Durations come from Params constants
 * adjusted by MainActivity.getNumObject counts. Poison alone can be ended early, through
 * removePoisonedState, which uses the coroutine handle stored when it started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterSpecialStates : MonoBehaviour
{
    public enum SPECIAL_STATE
    {
        POISONED, GIANT, INVISIBLE
    }
    /// <summary>
    /// An entry is added at the start of its coroutine and removed at its end, or by
    /// removePoisonedState for poison, so membership means the effect is running.
    /// </summary>
    public List<SPECIAL_STATE> special_states = new List<SPECIAL_STATE>();

    public GameObject Poisoned_alert;
    public GameObject Giant_alert;
    public GameObject Invisible_alert;
    public GameObject character_mesh;

    public GameObject poison_cloud;

    public Material normal_mat;
    public Material invisible_mat;

    /// <summary>
    /// Handle kept so removePoisonedState can stop the running poison coroutine.
    /// </summary>
    Coroutine poisoned_coroutine;

    private void Start()
    {
        // Alerts start hidden; only the state coroutines show them.
        Poisoned_alert.SetActive(false);
        Giant_alert.SetActive(false);
        Invisible_alert.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.I)) //temporal
        {
            setSpecialState(SPECIAL_STATE.INVISIBLE);
        }
        if (Input.GetKeyDown(KeyCode.G)) //temporal
        {
            setSpecialState(SPECIAL_STATE.GIANT);
        }
    }

    /// <summary>
    /// Only hides alerts whose state is no longer listed; it never shows one.
    /// </summary>
    public void checkStates()
    {
        if (!FindState(SPECIAL_STATE.POISONED))
        {
            Poisoned_alert.SetActive(false);
        }
        if (!FindState(SPECIAL_STATE.GIANT))
        {
            Giant_alert.SetActive(false);
        }
        if (!FindState(SPECIAL_STATE.INVISIBLE))
        {
            Invisible_alert.SetActive(false);
        }
    }

    public void setSpecialState(SPECIAL_STATE special_state)
    {
        
        // Duplicate guard: a request for a state already active does nothing, so its timer is
        // neither restarted nor extended.
        if (!FindState(special_state))
        {
            switch (special_state)
            {
                case SPECIAL_STATE.POISONED:
                    poisoned_coroutine = StartCoroutine(PoisonedState());
                    break;
                case SPECIAL_STATE.GIANT:
                    StartCoroutine(GiantState());
                    break;
                case SPECIAL_STATE.INVISIBLE:
                    StartCoroutine(InvisibleState());
                    break;
                default:
                    break;
            }
        }
        
    }

    /// <summary>
    /// Stops only the poison coroutine; a giant or invisible state runs on to its end.
    /// </summary>
    public void removePoisonedState()
    {
        // Does the same cleanup as the end of PoisonedState, but at once, without the one-second
        // delay before the alert hides.
        StopCoroutine(poisoned_coroutine);
        Poisoned_alert.SetActive(false);
        special_states.Remove(SPECIAL_STATE.POISONED);
        poison_cloud.GetComponent<ParticleSystem>().Stop();
        poison_cloud.SetActive(false);
    }
    
    IEnumerator PoisonedState()
    {
        special_states.Add(SPECIAL_STATE.POISONED);
        poison_cloud.SetActive(true);
        Poisoned_alert.SetActive(true);
        float ini_time = Time.time;
        // Poison lasts POISONED_STATE_TIME minus 2 seconds per RESISTENCE object. The check runs
        // before each 5-second wait, so the number of ticks is the limit divided by 5 rounded up:
        // a 20-second limit gives ticks at 5, 10, 15 and 20, while a 22-second limit adds a fifth
        // at 25.
        while(Time.time -ini_time < Params.POISONED_STATE_TIME - (MainActivity.getInstance().getNumObject("RESISTENCE") * 2)) //bonus
        {
            yield return new WaitForSeconds(5f);
            // Each tick deals a twentieth of MAX_PV by integer division, for example 5 for 100 PV.
            GetComponent<Character>().damageCharacter(GetComponent<Character>().MAX_PV / 20,false);

            // About one tick in three stops the pain sound and plays a cough instead.
            if (Random.Range(0,3) == 0)
            {
                SoundManagerActivity.getInstance().StopSound(SoundManagerActivity.character_au,true);
                SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.character_cough, 0, false, 0.2f);
            }

            
        }
        
        poison_cloud.GetComponent<ParticleSystem>().Stop();
        poison_cloud.SetActive(false);
        // The cloud stops first and the alert stays visible one more second before the entry is
        // removed.
        yield return new WaitForSeconds(1f);
        Poisoned_alert.SetActive(false);
        special_states.Remove(SPECIAL_STATE.POISONED);
    }

    IEnumerator GiantState()
    {
        special_states.Add(SPECIAL_STATE.GIANT);
        Giant_alert.SetActive(true);
        // Grows to 2, 2, 1.8 over one second; the tween at the end of this coroutine returns to 1,
        // 1, 0.9, which is taken as the resting scale.
        LeanTween.scale(this.gameObject,new Vector3(2f,2f,1.8f),1f).setEase(LeanTweenType.easeInBounce);
        
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.giant_potion, 1, false, 0.2f);
        // Lasts GIANT_STATE_TIME plus 2 seconds per INTELLIGENCE object.
        yield return new WaitForSeconds(Params.GIANT_STATE_TIME + MainActivity.getInstance().getNumObject("INTELLIGENCE") * 2); //bonus
        LeanTween.scale(this.gameObject,new Vector3(1f,1f,0.9f),1f).setEase(LeanTweenType.easeInBounce);
        Giant_alert.SetActive(false);
        special_states.Remove(SPECIAL_STATE.GIANT);
    }

    IEnumerator InvisibleState()
    {
        special_states.Add(SPECIAL_STATE.INVISIBLE);
        Invisible_alert.SetActive(true);
        // Swaps the mesh material directly; afterwards normal_mat is restored, whatever material
        // was set before.
        character_mesh.GetComponent<Renderer>().material = invisible_mat;
        yield return new WaitForSeconds(Params.INVISIBLE_STATE_TIME + MainActivity.getInstance().getNumObject("INTELLIGENCE") * 2); //bonus
        character_mesh.GetComponent<Renderer>().material = normal_mat;
        Invisible_alert.SetActive(false);
        special_states.Remove(SPECIAL_STATE.INVISIBLE);
    }
    
    /// <summary>
    /// Linear scan of the small state list, equivalent to a Contains check.
    /// </summary>
    public bool FindState(SPECIAL_STATE special_state)
    {

        for (int i = 0; i < special_states.Count; i++)
        {
            if(special_states[i] == special_state)
            {
                return true;
            }
        }
        return false;
    }
}
