// The start's title scene ("LoadingScene"): the title canvas with MainLoadScene, its menus, intro texts and alerts.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Every object is reached by path through one Kit, and Kit.Fill on its roots runs last, once
	/// all the fields below are set.
	/// </summary>
	public static void BuildTitle()
	{
		Kit k = new Kit();
		const string R = "/CanvasTitle", T = R + "/MainTitle", A = R + "/AlertsGUI";
		GameObject root = k.P(R, typeof(Canvas), typeof(MainLoadScene));
		MainLoadScene m = root.GetComponent<MainLoadScene>();
		// MainTitle_GO is the canvas root itself, not the MainTitle child at T.
		m.MainTitle_GO = root;
		k.P(R + "/Degradado", typeof(Image));

		// Everything under MainTitle and FirstInit is destroyed once the game starts.
		m.main_title_canvas_group = Group(k, T, 1, true);
		// Title starts visible but takes no clicks; the bar is visible and interactive; Menu,
		// Options, Credits and FirstInit start at alpha 0 and non-interactive until shown.
		m.title_canvas_group = Group(k, T + "/Title", 1, false);
		k.P(T + "/Title/Logo", typeof(Image));
		m.bar_canvas_group = Group(k, T + "/Bar", 1, true);
		m.loading_bar = k.P(T + "/Bar/LoadingBar", typeof(Image)).GetComponent<RectTransform>();
		m.loading_image = k.P(T + "/Bar/LoadingImage", typeof(Image)).GetComponent<RectTransform>();

		m.menu_canvas_group = Group(k, T + "/Menu", 0, false);
		m.start_text = Label(k, T + "/Menu/StartButton");
		m.options_text = Label(k, T + "/Menu/OptionsButton");
		m.credits_text = Label(k, T + "/Menu/CreditsButton");

		m.options_canvas_group = Group(k, T + "/Options", 0, false);
		m.optionsTitle_text = k.C<Text>(T + "/Options/Title");
		m.language_text = k.C<Text>(T + "/Options/Language");
		// flag1..flag8 in the order setLanguage reads them.
		RectTransform[] flags = new[] { "EN", "ES", "CA", "FR", "PT", "DE", "PL", "RU" }.Select((lang, i) =>
		{
			RectTransform f = Button(k, T + "/Options/Flags/" + lang).GetComponent<RectTransform>();
			// Flags sit 50 apart around x 0: the first at -175, the eighth at -175 + 50 * 7 = 175.
			f.anchoredPosition = new Vector2(-175 + 50 * i, 0);
			return f;
		}).ToArray();
		// The array keeps the list order, so reordering the language codes changes which flag
		// field each button lands in.
		m.flag1 = flags[0]; m.flag2 = flags[1]; m.flag3 = flags[2]; m.flag4 = flags[3];
		m.flag5 = flags[4]; m.flag6 = flags[5]; m.flag7 = flags[6]; m.flag8 = flags[7];
		m.selected_flag = k.P(T + "/Options/Flags/Selected", typeof(Image)).GetComponent<RectTransform>();
		m.quality_text = Label(k, T + "/Options/QualityButton");
		m.quality_icon = k.C<Image>(T + "/Options/QualityButton/Icon");
		m.reset_text = Label(k, T + "/Options/ResetButton");
		Button(k, T + "/Options/BackButton");

		m.credits_canvas_group = Group(k, T + "/Credits", 0, false);
		m.creditsTitle_text = k.C<Text>(T + "/Credits/Title");
		Button(k, T + "/Credits/BackButton");
		// The link buttons (goToFacebook, goToGallezo, goToAnkora on the canvas).
		foreach (string n in new[] { "SocialButton", "StudioButton", "StoreButton" }) Button(k, T + "/Credits/" + n);

		m.first_init_canvas_group = Group(k, R + "/FirstInit", 0, false);
		m.new_game_text = k.C<Text>(R + "/FirstInit/NewGame");
		m.initext_canvas_group = Group(k, R + "/FirstInit/IniText", 0, true);
		m.ini_text = k.C<Text>(R + "/FirstInit/IniText/Text");
		// The Christmas layer starts fully visible (alpha 1) but neither interactive nor blocking
		// clicks.
		m.crhistmas_canvas_group = Group(k, R + "/Christmas", 1, false);
		k.C<Image>(R + "/Christmas/Snowflakes").sprite = Kit.Spr("Christmas");

		m.ps4_Banner = Button(k, R + "/Banner");
		m.ps4_Banner.GetComponent<Image>().sprite = Kit.Spr("Banner");
		Button(k, R + "/Banner/CloseButton");
		// The banner is wired and then switched off, so it only appears when code enables it
		// again.
		m.ps4_Banner.SetActive(false);

		// The alert panel outlives the title canvases (MainLoadScene uses it after the load).
		AlertsGUI a = k.C<AlertsGUI>(A);
		a.quit_panel = k.P(A + "/QuitPanel", typeof(ScaleOnEnable));
		a.quit_text = k.C<Text>(A + "/QuitPanel/Text");
		Button(k, A + "/QuitPanel/YesButton");
		Button(k, A + "/QuitPanel/NoButton");
		a.reset_panel = k.P(A + "/ResetPanel", typeof(ScaleOnEnable));
		a.reset_text = k.C<Text>(A + "/ResetPanel/Text");
		Button(k, A + "/ResetPanel/YesButton");
		Button(k, A + "/ResetPanel/NoButton");
		a.review_panel = k.P(A + "/ReviewPanel", typeof(ScaleOnEnable));
		a.review_text = k.C<Text>(A + "/ReviewPanel/Text");
		a.never_text = Label(k, A + "/ReviewPanel/NeverButton");
		Button(k, A + "/ReviewPanel/RateButton");
		Button(k, A + "/ReviewPanel/LaterButton");
		m.alert_GUI = a;
		// The alert panel exists only from here on, so the ResetButton made earlier through Label
		// gets its Listener target to the alerts in this second call on the same path.
		Button(k, T + "/Options/ResetButton", a);

		Kit.Fill(k.Roots);
	}

	// ---- small UI helpers shared by both scenes ----

	static CanvasGroup Group(Kit k, string path, float alpha, bool interactable)
	{
		// blocksRaycasts follows interactable, so a group that takes no input also lets clicks
		// through to what lies behind it.
		CanvasGroup g = k.C<CanvasGroup>(path);
		g.alpha = alpha;
		g.interactable = interactable;
		g.blocksRaycasts = interactable;
		return g;
	}

	/// <summary>A button (Image + Button); target stands for a persistent listener on another object.</summary>
	static GameObject Button(Kit k, string path, MonoBehaviour target = null)
	{
		GameObject b = k.P(path, typeof(Image), typeof(Button));
		// With no target no Listener is requested; with one, the button's Listener is pointed at
		// that object.
		if (target != null) k.C<Listener>(path).target = target;
		return b;
	}

	/// <summary>A button with a label as child 0; returns the label.</summary>
	static Text Label(Kit k, string path, MonoBehaviour target = null)
	{
		Button(k, path, target);
		// The label is the child named Text under the button; the optional target is passed on to
		// Button unchanged.
		return k.C<Text>(path + "/Text");
	}
}
