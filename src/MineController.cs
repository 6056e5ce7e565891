/*
 * Runs a mine that becomes usable after a timed wait and stays disabled until unlocked. Its state,
 * Mine_enabled and the accumulated mine_time in seconds, is kept in AppPlayerPrefs, restored in
 * Start with last_ini_seconds added, and saved on pause or quit. waitToReady advances mine_time
 * each frame; when the wait ends it shows the advice, border and wagon and marks the mine ready,
 * while a touch before then opens a countdown display. Reaching the ready mine with the character
 * opens the mine GUI and clears the ready state, and startWait begins the next full wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MineController : MonoBehaviour, ITouchableObject
{
    public GameObject MineAdvice ;
    public GameObject wagon;

    GameObject CombatGUI;
    GameObject mine_status;

    bool b_ready;
    public Image border;

    float mine_time;
    /// <summary>
    /// Seconds left in the current wait, refreshed each frame by waitToReady for the countdown.
    /// </summary>
    float change_state_time;

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.name == "Character")
        {
            if (MainActivity.getInstance().actions_manager.selected_GO == this.gameObject)
            {
                // Using a ready mine clears the selection and the ready flag, so later touches get
                // the wait message until a wait completes again.
                if (b_ready)
                {
                    col.gameObject.GetComponent<Character>().stopCharacter();
                    MainActivity.getInstance().Mine_GUI.show();
                    MainActivity.getInstance().actions_manager.selected_GO = null;
                    border.gameObject.SetActive(false);
                    MineAdvice.SetActive(false);
                    b_ready = false;
                    wagon.SetActive(false);
                }
                else
                {
                    MainActivity.getInstance().TypeTextMessage(Language.Get("mine_wait", "Arco_dialog"), 0, 0);
                    TouchAction();
                }
            }
        }
    }

    void Start()
    {
        MineAdvice.SetActive(false);

        if (AppPlayerPrefs.getValue("Mine_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1")
        {
            border.gameObject.SetActive(false);
            wagon.SetActive(false);

            mine_time = int.Parse(AppPlayerPrefs.getValue("mine_time", AppPlayerPrefs.PARAM_TYPE.INT));
            mine_time += MainActivity.getInstance().last_ini_seconds;
            // Resumes with the remaining time, clamped to 0..MINE_TIME; a result of 0 makes the
            // mine ready at once.
            StartCoroutine(waitToReady(Mathf.Clamp(Params.MINE_TIME - mine_time, 0, Params.MINE_TIME)));
        }
        else
            this.gameObject.SetActive(false);
    }

    public void enableMine()
    {
        this.gameObject.SetActive(true);
        AppPlayerPrefs.recordValue("Mine_enabled", "1", AppPlayerPrefs.PARAM_TYPE.INT);
        // A wait of 0 makes a newly unlocked mine ready immediately.
        StartCoroutine(waitToReady(0));

        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.alert);
    }

    void OnApplicationQuit()
    {
        AppPlayerPrefs.recordValue("mine_time", ((int)mine_time).ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
    }

    void OnApplicationPause(bool b_pause)
    {
        if (b_pause)
            AppPlayerPrefs.recordValue("mine_time", ((int)mine_time).ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
    }

    public void startWait()
    {
        mine_time = 0;
        AppPlayerPrefs.recordValue("mine_time", "0", AppPlayerPrefs.PARAM_TYPE.INT);
        StartCoroutine(waitToReady(Params.MINE_TIME));
    }

    public void TouchAction()
    {
        Debug.Log("Touch Mine");
        // Creates at most one countdown object, and none once the mine is ready.
        if (mine_status == null && !b_ready)
        {
            if (CombatGUI == null)
                CombatGUI = GameObject.Find("/Canvas/CombatGUI");
            mine_status = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName("TimeStatus"));
            mine_status.transform.SetParent(CombatGUI.transform);
            mine_status.GetComponent<TimeStatusController>().parent_GO = border.gameObject;
            mine_status.GetComponent<TimeStatusController>().offset = new Vector3(0, 20, 0);
        }
    }

    public void BurnObject()
    {

    }

    IEnumerator waitToReady(float time_to_ready)
    {
        float ini_time = Time.time;
        while (Time.time - ini_time < time_to_ready)
        {
            // E.g. a 60 s wait checked 15 s in shows 45 s left, formatted by Params.getTime.
            change_state_time = time_to_ready - (Time.time - ini_time);
            if (mine_status != null)
            {
                mine_status.GetComponent<TimeStatusController>().counter_txt.text = Params.getTime(change_state_time);
            }

            float frame_time = Time.time;

            yield return new WaitForEndOfFrame();

            mine_time += (Time.time - frame_time);
        }
        MineAdvice.SetActive(true);
        // Relies on the advice's fourth child holding a Text on its first child.
        MineAdvice.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = Language.Get("to_mine", "General");
        border.gameObject.SetActive(true);
        b_ready = true;
        wagon.SetActive(true);
    }
}
