/*
 * Shows one alert panel with three sub-panels: quit, reset and review. Each show method shows the
 * panel, turns off the other two sub-panels and fills in its localized text. Rate and NeverRate
 * both set Num_inits to -1, send an analytics event and close the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertsGUI : Gui
{
	public GameObject reset_panel;
	public GameObject quit_panel;
	public GameObject review_panel;
	public Text reset_text;
	public Text quit_text;
	public Text review_text;
	public Text never_text;

	public void showExitAlert()
	{
		SoundManagerActivity.getInstance().PlaySound (SoundManagerActivity.click, 0f, false, 1f);

		show ();

		reset_panel.SetActive(false);
		review_panel.SetActive(false);

		quit_text.text = Language.Get("quit_confirmation", "General");
	}

	public void showResetAlert()
	{
		SoundManagerActivity.getInstance().PlaySound (SoundManagerActivity.click, 0f, false, 1f);

		show ();

		quit_panel.SetActive(false);
		review_panel.SetActive(false);

		reset_text.text = Language.Get("reset_confirmation", "General");
	}


	/// <summary>
	/// Unlike the other two alerts, this one plays no click sound when it opens.
	/// </summary>
	public void showReviewAlert()
	{
		show ();

		reset_panel.SetActive(false);
		quit_panel.SetActive(false);

		review_text.text = Language.Get("rate_app", "General");
		never_text.text = Language.Get("never", "General").ToUpper();
	}

	public void NeverRate()
	{
		// Records -1 as an INT value under Num_inits, the same value that Rate records.
		AppPlayerPrefs.recordValue("Num_inits", "-1", AppPlayerPrefs.PARAM_TYPE.INT);
		Analytics.GetInstance().SendEvent("Rate","Never");
		hide ();
	}

	public void Rate()
	{
		// Opens a fixed store URL before recording the choice.
		Application.OpenURL("market://details?id=com.Milaza.Prince");

		AppPlayerPrefs.recordValue("Num_inits", "-1", AppPlayerPrefs.PARAM_TYPE.INT);
		Analytics.GetInstance().SendEvent("Rate","Rate");
		hide();
	}

	/// <summary>
	/// Plays the click sound and then hides the panel through the base class.
	/// </summary>
	public void hide()
	{
		SoundManagerActivity.getInstance().PlaySound (SoundManagerActivity.click, 0f, false, 1f);

		base.hide();
	}


	void Awake()
	{
		// Calls this class's hide rather than the base one, so the click sound also plays on
		// Awake.
		hide ();
	}
}
