/*
 * Runs a prize wheel: show fills the prize labels and sets a random start angle, and the spin
 * button starts a coroutine that slows the wheel, maps its final angle to one of eight 45-degree
 * sectors, eases it to that sector's centre, then grants the prize, restarts the mine's wait and
 * hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MineGUI : Gui {

	public GameObject wheel;
	public Button wheel_button;
	public MineController mine_controller;
    public Text[] cnt;
    /// <summary>
    /// Written into cnt by index, so cnt must not be longer than this array.
    /// </summary>
    int[] values = { 2, 2, 5, 10, 4, 4, 5, 4 };



    public MineGUI()
    { 

    }

	public void show()
	{
		base.show();
        wheel_button.interactable = true;
        for (int i = 0; i < cnt.Length; i++)
        {
            cnt[i].text = values[i].ToString();
        }
        Analytics.GetInstance().SendScreen("Mine GUI");
        wheel.transform.localEulerAngles = new Vector3(0, 0, Random.Range(0, 360));
    }

	public void hide()
	{
		base.hide();
	}

	void Awake()
	{
		hide();
	}

	public void iniWheel ()
	{
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click, 0f, false);
        StartCoroutine(rotateWheel());
		// The button stays off for the whole spin so it cannot start a second one; show turns it
		// back on.
		wheel_button.interactable = false;
	}

	IEnumerator rotateWheel ()
	{
		// Int overload, so 200 to 499 degrees per second, dropping by 100 each second; a start of
		// 300 spins for about 2.9 seconds.
		float speed = Random.Range(200, 500);
		int quantity = 0;
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.create_tool, 0f, true, 0.5f);

        while (speed > 10)
		{
			speed -= Time.deltaTime*100;
			wheel.transform.Rotate(0,0, speed * Time.deltaTime);
			yield return new WaitForEndOfFrame();
		}
        SoundManagerActivity.getInstance().StopSound(SoundManagerActivity.create_tool, true);

        float angle = wheel.transform.localEulerAngles.z;

		float dest = 0;
		string key = "";


		// Sectors are 45 degrees wide around dest: an angle of 100 lies in 67.5 to 112.5, giving
		// Silver_Stone, dest 90 and 4. Above 337.5 the target is 360, not 0, so the wheel turns
		// forward to it.
		if (angle < 22.5f) {
			key = "Gold";
			dest = 0;
			quantity = 2;
		} else if (angle >= 22.5f && angle < 67.5f) {
			key = "Silver";
			dest = 45;
			quantity = 2;
		} else if (angle >= 67.5f && angle < 112.5f) {
			key = "Silver_Stone";
			dest = 90;
			quantity = 4;
		} else if (angle >= 112.5f && angle < 157.5f) {
			key = "Gold_Stone";
			dest = 135;
			quantity = 5;
		} else if (angle >= 157.5f && angle < 202.5f) {
			key = "Metal";
			dest = 180;
			quantity = 4;
		} else if (angle >= 202.5f && angle < 247.5f) {
			key = "Gold_Stone";
			dest = 225;
			quantity = 4;
		} else if (angle >= 247.5f && angle < 292.5f) {
			key = "Metal";
			dest = 270;
			quantity = 10;
		} else if (angle >= 292.5f && angle < 337.5f) {
			key = "Silver_Stone";
			dest = 315;
			quantity = 5;
		} else if (angle >= 337.5f) {
			key = "Gold";
			dest = 360;
			quantity = 2;
		}

		Debug.Log (key +" "+ quantity);

		// At 100 against 90 the sign is -1, so the wheel turns back at 10 degrees per second until
		// it is within 5 degrees.
		int sign = 1;
		if (angle - dest > 0) {
			sign = -1;
		} 

		while (Mathf.Abs(angle - dest) > 5)
		{
			angle = wheel.transform.localEulerAngles.z;
			wheel.transform.Rotate(0,0, sign * 10 * Time.deltaTime);
			yield return new WaitForEndOfFrame();
		}

        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.alert, 0f, false);
        yield return new WaitForSeconds(1);

        // One chance in five also shows the reward action; the items are added either way.
        if (Random.Range(0, 5) == 0)
        {
            MainActivity.getInstance().actions_GUI.mine_reward_type = key;
            MainActivity.getInstance().actions_GUI.mine_reward_num = quantity;

            MainActivity.getInstance().actions_GUI.showAction(ActionsGUI.ACTION_TYPE.MINE_REWARD);
        }
        MainActivity.getInstance().addNumObject(key, quantity, true);


        mine_controller.startWait();


        hide();

    }
}
