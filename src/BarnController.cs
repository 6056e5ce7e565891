/*
 * Runs the sheep barn. Once straw is added, a timer counts down Params.BARN_TIME seconds, after
 * which the barn is ready and the character collects milk equal to the sheep count. The straw flag
 * and the elapsed barn_time are kept in AppPlayerPrefs and saved on quit and pause. On start the
 * timer resumes, with MainActivity.last_ini_seconds added. Touching the barn while it is the
 * selected target collects milk, shows the countdown or offers a refill, depending on its state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class BarnController : MonoBehaviour
{
    bool b_straw;
    bool b_ready;
    public GameObject straw;
    public GameObject alert;
    public GameObject border;
    public GameObject[] sheeps = new GameObject[3];
    GameObject CombatGUI;
    public GameObject barn_status;
    float barn_time;
    float change_state_time;

    void Start()
    {
        alert.SetActive(false);
        updateSheeps();
        // An empty stored value leaves b_straw false; otherwise the "True" or "False" text written
        // by updateStraw is parsed.
        if (AppPlayerPrefs.getValue("barn_straw", AppPlayerPrefs.PARAM_TYPE.STRING) != string.Empty)
        {
            b_straw = bool.Parse(AppPlayerPrefs.getValue("barn_straw", AppPlayerPrefs.PARAM_TYPE.STRING));
        }
        updateStraw(b_straw);

        if (AppPlayerPrefs.getValue("Barn_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1")
        {
            if (b_straw)
            {
                barn_time = int.Parse(AppPlayerPrefs.getValue("barn_time", AppPlayerPrefs.PARAM_TYPE.INT));
                barn_time += MainActivity.getInstance().last_ini_seconds;
                // The remaining time is clamped to between 0 and BARN_TIME. With BARN_TIME 600,
                // 200 stored seconds and last_ini_seconds 300, the wait resumes with 100 s; any
                // total of 600 or more gives 0, and the barn becomes ready at once.
                StartCoroutine(waitToReady(Mathf.Clamp(Params.BARN_TIME - barn_time, 0.0f, Params.BARN_TIME)));
            }
        }
        else
            gameObject.SetActive(false);
    }

    private void OnApplicationQuit()
    {
        // Stored as whole seconds; the fraction is dropped.
        AppPlayerPrefs.recordValue("barn_time", ((int)barn_time).ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
    }

    void OnApplicationPause(bool b_pause)
    {
        if (b_pause)
        {
            AppPlayerPrefs.recordValue("barn_time", ((int)barn_time).ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
        }
    }

    public void startWait()
    {
        updateStraw(true);
        // Resets both the in-memory and the stored elapsed time, so a restart does not resume an
        // older count.
        barn_time = 0;
        AppPlayerPrefs.recordValue("barn_time", "0", AppPlayerPrefs.PARAM_TYPE.INT);
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.sheep, 0.0f, false, 0.2f);
        StartCoroutine(waitToReady(Params.BARN_TIME));
    }

    IEnumerator waitToReady(float time_to_ready)
    {
        float ini_time = Time.time;
        while (Time.time - ini_time < time_to_ready)
        {
            // change_state_time is the remaining time, written to the timer label each frame only
            // while the status widget exists.
            change_state_time = time_to_ready - (Time.time - ini_time);
            if (barn_status != null)
                barn_status.GetComponent<TimeStatusController>().counter_txt.text = Params.getTime(change_state_time);
            float frame_time = Time.time;
            yield return new WaitForEndOfFrame();
            // barn_time accumulates the real frame durations, so the value saved on pause or quit
            // reflects the progress made.
            barn_time += (Time.time - frame_time);
        }
        alert.SetActive(true);
        b_ready = true;
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.alert, 0.0f, false, 0.2f);
        // The straw is eaten; it stays saved until the milk is taken, so a barn left ready is ready
        // again after a restart.
        straw.SetActive(false);
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.name == "Character")
        {
            // Reacts only when the character reaches the barn it was sent to.
            if (MainActivity.getInstance().actions_manager.selected_GO == gameObject)
            {
                col.gameObject.GetComponent<Character>().stopCharacter();
                if (b_ready)
                {
                    b_ready = false;
                    updateStraw(false);
                    // The milk added equals the current sheep count, so with two sheep one
                    // collection gives 2.
                    MainActivity.getInstance().addNumObject("Milk", MainActivity.getInstance().getNumObject("Sheep"), true);
                    alert.SetActive(false);
                    SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.sheep, 0.0f, false, 0.2f);
                    //show reward video
                    MainActivity.getInstance().actions_GUI.reward_crop_type = "Milk";
                    // The video reward offers at least 3 milk, even with one sheep. The offer
                    // appears with a 1-in-4 chance and only when the rewarded video placement is
                    // ready.
                    MainActivity.getInstance().actions_GUI.reward_crop_num = Mathf.Max(MainActivity.getInstance().getNumObject("Sheep"),3);
                    if (Advertisement.IsReady("rewardedVideo") && Random.Range(0, 4) == 0)
                        MainActivity.getInstance().actions_GUI.showAction(ActionsGUI.ACTION_TYPE.CROP_REWARD);
                }
                else if (b_straw)
                {
                    // Straw placed but not ready means the timer is running, so the countdown
                    // widget is shown.
                    TouchAction();
                }
                else
                {
                    MainActivity.getInstance().actions_GUI.showAction(ActionsGUI.ACTION_TYPE.BARN_REFILL);
                }
            }
        }
    }
    public void TouchAction()
    {
        // The widget is created once and reused; waitToReady writes its label while it exists.
        if (barn_status == null)
        {
            if (CombatGUI == null)
                CombatGUI = GameObject.Find("/Canvas/CombatGUI");
            barn_status = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("TimeStatus"));
            barn_status.transform.SetParent(CombatGUI.transform);
            barn_status.GetComponent<TimeStatusController>().parent_GO = border.gameObject;
            barn_status.GetComponent<TimeStatusController>().offset = new Vector3(0.0f, 20.0f, 0.0f);
        }
    }

    public void updateSheeps()
    {
        // Shows the first min(Sheep, 3) models: with 2 sheep, indices 0 and 1 are active and index
        // 2 is hidden.
        for (int i = 0; i < 3; i++)
        {
            if (i < MainActivity.getInstance().getNumObject("Sheep"))
            {
                sheeps[i].SetActive(true);
            }
            else
            {
                sheeps[i].SetActive(false);
            }
        }
    }

    void updateStraw(bool _b_straw)
    {
        b_straw = _b_straw;
        // Every change is stored at once as the bool's text.
        AppPlayerPrefs.recordValue("barn_straw", b_straw.ToString(), AppPlayerPrefs.PARAM_TYPE.STRING);
        if (b_straw)
        {
            straw.SetActive(true);
        }
        else
        {
            straw.SetActive(false);
        }
    }

    public void enableBarn()
    {
        gameObject.SetActive(true);
        AppPlayerPrefs.recordValue("Barn_enabled", "1", AppPlayerPrefs.PARAM_TYPE.INT);
        MainActivity.getInstance().enableCraftRecipe("Straw");
        MainActivity.getInstance().addNumObject("Sheep", 1,false);
        alert.SetActive(false);
        // Refreshed after the sheep is added so the new count is shown.
        updateSheeps();
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.alert, 0.0f, false, 0.2f);
    }
}
