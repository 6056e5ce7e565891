/*
 * Runs a lake spot where the character can fish or grow a single water lily. Touching the lake
 * with the character selected picks a ready flower, or else starts fishing if a rod is owned and
 * no enemies remain. StartFishing and EndFishing each run a coroutine timed to a fade, which swaps
 * between the fishing scene and the normal view and locks or unlocks events. Lily growth is
 * tracked in lily_time, which waitToReady advances each frame; it is saved on pause or quit and
 * restored in Start, so growth carries on across sessions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LakeController : MonoBehaviour
{
    public GameObject Fishing_scene;
    public GameObject canvas_gradient;
    public GameObject water_lily_GO;

    public FishingGUI fishing_GUI;

    public bool b_lily_seeds;
    public bool b_ready_lily_flower;
    /// <summary>
    /// Seconds the current lily has grown; reset to 0 on planting and advanced each frame by
    /// waitToReady.
    /// </summary>
    float lily_time;

	void Start ()
    {
        canvas_gradient = GameObject.Find("/CanvasTitle/Degradado");

        water_lily_GO.SetActive(false);

        if (AppPlayerPrefs.getValue("b_lily_seeds", AppPlayerPrefs.PARAM_TYPE.INT) == "1")
        {
             b_lily_seeds = true;
             // Restores saved growth and adds last_ini_seconds; e.g. 200 saved plus 100 gives 300,
             // so with a FIELD_GROWING_TIME2 of 600 the wait left is 300 s.
             lily_time = int.Parse(AppPlayerPrefs.getValue("lily_time", AppPlayerPrefs.PARAM_TYPE.INT));
            lily_time += MainActivity.getInstance().last_ini_seconds;
            StartCoroutine(waitToReady(lilyTimeLeft()));
        }       
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.name == "Character")
        {
            // Acts only when this lake is the chosen target and the character is selected, so
            // merely touching it does nothing.
            if (MainActivity.getInstance().actions_manager.selected_GO == this.gameObject && MainActivity.getInstance().actions_manager.b_character_selected)
            {                
                // A ready flower is picked first; fishing is offered only if no flower is waiting.
                if (b_ready_lily_flower)
                    pickLilyFlower();
                else if (int.Parse(AppPlayerPrefs.getValue("Fishing_Rod_level", AppPlayerPrefs.PARAM_TYPE.INT)) > 0)
                {
                    // Fishing is refused while any enemy controller is still listed.
                    if (MainActivity.getInstance().enemies_manager.enemies_controllers.Count > 0)
                        MainActivity.getInstance().TypeTextMessage(Language.Get("no_fishing", "Arco_dialog"), 1, 0);
                    else
                        MainActivity.getInstance().showActionGUI(ActionsGUI.ACTION_TYPE.FISH);
                }
                else
                    MainActivity.getInstance().TypeTextMessage(Language.Get("need_fishing_rod", "Arco_dialog"), 0, 0);
            }
        }
    }

    public void StartFishing()
    {
        // Stops the growth coroutine too; a lily still growing goes on growing from the time it
        // has.
        StopAllCoroutines();
        if (b_lily_seeds && !b_ready_lily_flower)
            StartCoroutine(waitToReady(lilyTimeLeft()));
        StartCoroutine(waitForFishing());
    }

    IEnumerator waitForFishing()
    {
        // The fade lasts 0.5 s, so the scene is swapped only once the screen has gone dark; the
        // whole sequence takes 5.5 s before the fishing GUI appears.
        MainActivity.getInstance().fade(0.5f);
        yield return new WaitForSeconds(0.5f);

        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.fishing, 0, false);
        MainActivity.getInstance().actions_manager.character_movement.UnSelectCharacter();
        MainActivity.getInstance().actions_manager.character_movement.character_GO.gameObject.SetActive(false);
        // Events stay locked until waitForEndFishing clears this flag.
        MainActivity.getInstance().b_events_locked = true;
        Fishing_scene.SetActive(true);
        canvas_gradient.SetActive(false);
        MainActivity.getInstance().main_GUI.hide();
        Visor3DActivity.getInstance().enableRot(false);
        Visor3DActivity.getInstance().enableZoom(false);

        yield return new WaitForSeconds(1);

        // One Larva is used up per fishing attempt, a second after the scene opens.
        MainActivity.getInstance().removeNumObject("Larva");
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.bubbles, 0, false, 0.1f);

        yield return new WaitForSeconds(4);
        
        fishing_GUI.show();
    }

    public void EndFishing(bool b_fish = false)
    {
        StartCoroutine(waitForEndFishing(b_fish));
    }

    IEnumerator waitForEndFishing(bool b_fish)
    {
        MainActivity.getInstance().fade(0.5f);
        yield return new WaitForSeconds(0.5f);

        fishing_GUI.hide();
        MainActivity.getInstance().actions_manager.character_movement.character_GO.gameObject.SetActive(true);
        Fishing_scene.SetActive(false);
        canvas_gradient.SetActive(true);
        MainActivity.getInstance().main_GUI.show();
        // Re-checks the character's special states now that it is active again.
        MainActivity.getInstance().actions_manager.character_movement.character_special_states.checkStates();
        MainActivity.getInstance().b_events_locked = false;
        Visor3DActivity.getInstance().enableRot(true);
        Visor3DActivity.getInstance().enableZoom(true);

        yield return new WaitForSeconds(1);

        if (b_fish)
        {
            // Rod level 4 yields two fish per catch, any other level one.
            if (int.Parse(AppPlayerPrefs.getValue("Fishing_Rod_level", AppPlayerPrefs.PARAM_TYPE.INT)) == 4)
                MainActivity.getInstance().addNumObject("Fish", 2);
            else
                MainActivity.getInstance().addNumObject("Fish", 1);
            Params.increaseExp(Params.CRAFTING_ACTION_EXP);
        }
        else
            MainActivity.getInstance().TypeTextMessage(Language.Get("no_fish", "Arco_dialog"), 0, 0);

        // Reselects the character last, after the reward or the failure message.
        MainActivity.getInstance().actions_manager.character_movement.SelectCharacter();
    }

    void OnApplicationQuit()
    {
        // Stored as whole seconds, so any fraction of a second is dropped at each save.
        AppPlayerPrefs.recordValue("lily_time", ((int)lily_time).ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
    }

    void OnApplicationPause(bool b_pause)
    {
        if (b_pause)
            AppPlayerPrefs.recordValue("lily_time", ((int)lily_time).ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
    }

    public void plantLilySeeds()
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.alert,0,false,0.2f);
        b_lily_seeds = true;
        MainActivity.getInstance().removeNumObject("Water_lily_seed");
        // Persisted at once so Start resumes growth on the next launch.
        AppPlayerPrefs.recordValue("b_lily_seeds", "1", AppPlayerPrefs.PARAM_TYPE.INT);
        lily_time = 0;
        // Starts the full growth wait, since lily_time was just reset.
        StartCoroutine(waitToReady(Params.FIELD_GROWING_TIME2));
    }

    public void pickLilyFlower()
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.pick, 0, false, 0.2f);
        // Both flags go down and the saved flag is cleared, so the next Start does not restart
        // growth.
        b_lily_seeds = false;
        b_ready_lily_flower = false;
        AppPlayerPrefs.recordValue("b_lily_seeds", "0", AppPlayerPrefs.PARAM_TYPE.INT);
        MainActivity.getInstance().addNumObject("Water_lily");
        MainActivity.getInstance().addNumObject("Alga");
        water_lily_GO.SetActive(false);
    }

    /// <summary>
    /// The growth wait still left after lily_time seconds, clamped to 0..FIELD_GROWING_TIME2.
    /// </summary>
    float lilyTimeLeft()
    {
        return Mathf.Clamp(Params.FIELD_GROWING_TIME2 - lily_time, 0, Params.FIELD_GROWING_TIME2);
    }

    IEnumerator waitToReady(float time_to_ready)
    {
        float ini_time = Time.time;
        // Ends time_to_ready seconds after the coroutine starts; with 0 the loop body never runs
        // and the flower becomes ready within the StartCoroutine call.
        while (Time.time - ini_time < time_to_ready)
        {
            float frame_time = Time.time;

            yield return new WaitForEndOfFrame();

            // Adds the time that passed over this frame, so lily_time grows with real play time
            // and is current whenever it is saved.
            lily_time += (Time.time - frame_time);
        }
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.tree_grow,0,false,0.3f);

        b_ready_lily_flower = true;
        water_lily_GO.SetActive(true);
    }
}
