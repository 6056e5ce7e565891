/*
 * Drives the title screen: it keeps the title objects alive while the Planet scene loads
 * asynchronously and fills a progress bar, then fades in either a one-time intro text sequence or
 * the main menu. Menu, options and credits panels are swapped by paired LeanTween tweens whose
 * setter callbacks write CanvasGroup alpha, with interactable and blocksRaycasts flipped so only
 * the visible panel takes input. Quality, first launch, presentation done and launch count are
 * read from and written to AppPlayerPrefs as strings. StartButton fades the title out, unlocks
 * game events, restarts planet rotation and, two seconds later, destroys the title and intro
 * canvases.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MainLoadScene : MonoBehaviour
{
    /// <summary>
    /// Load progress as a whole percentage, 0 to 100.
    /// </summary>
    int progress = 0;

    public GameObject MainTitle_GO;
    public RectTransform loading_bar;
    public RectTransform loading_image;
    public CanvasGroup title_canvas_group;
    public CanvasGroup bar_canvas_group;
    public CanvasGroup menu_canvas_group;
    public CanvasGroup main_title_canvas_group;
    public CanvasGroup options_canvas_group;
    public CanvasGroup credits_canvas_group;

    public CanvasGroup first_init_canvas_group;
    public CanvasGroup initext_canvas_group;
    public CanvasGroup crhistmas_canvas_group;
    
    public Text start_text;
    public Text options_text;
    public Text credits_text;
    public Text ini_text;
    public Text new_game_text;

    public Text optionsTitle_text;
    public Text creditsTitle_text;
    public Text language_text;
    public Text quality_text;
    public Text reset_text;
    public RectTransform selected_flag;

	public RectTransform flag1;
    public RectTransform flag2;
    public RectTransform flag3;
    public RectTransform flag4;
    public RectTransform flag5;
    public RectTransform flag6;
    public RectTransform flag7;
    public RectTransform flag8;

    public Sprite quality_on;
    public Sprite quality_off;
    public Image quality_icon;

    public AlertsGUI alert_GUI;

    public GameObject ps4_Banner;

    void Awake()
    {
        // Keeps the screen from dimming while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        setResolution(1200);
    }

    void Start()
    {
        // The title must outlive the scene load started just below, or it would go when Planet
        // replaces the current scene.
        DontDestroyOnLoad(MainTitle_GO);

        StartCoroutine(LoadScene());

        // Within the season window checked by month and day, the seasonal group fades from 1 to 0
        // over 1.5 s after a 5 s delay; otherwise it is hidden at once.
        if ((DateTime.Today.Month == 12 && DateTime.Today.Day > 5) || (DateTime.Today.Month == 1 && DateTime.Today.Day < 7))
        {
            LeanTween.value(this.gameObject, setCrhistmasAlpha, 1, 0, 1.5f).setDelay(5);
        }
        else
        {
            crhistmas_canvas_group.alpha = 0;
        }

        // Reapplies a saved low-quality choice at launch; otherwise the current quality level is
        // kept.
        if (AppPlayerPrefs.getValue("Quality_low", AppPlayerPrefs.PARAM_TYPE.INT) == "1")
        {
            QualitySettings.SetQualityLevel(0);
        }
    }

    private void setResolution(float val)
    {
        // Shrinks wider screens to val pixels wide, keeping the aspect; e.g. 1920x1080 becomes
        // 1200x675 full screen. An 800-wide screen with val 1200 is also set to 1200 wide; any
        // other width up to val is left unchanged.
        if (Screen.currentResolution.width > val ||  (Screen.currentResolution.width==800 && val == 1200))
        {
            float ratio = (float)Screen.currentResolution.height / (float)Screen.currentResolution.width;

            Screen.SetResolution((int)val, (int)(val * ratio), true);

            Debug.Log("Resolution: " + Screen.currentResolution.width);
        }
    }

    void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
            alert_GUI.showExitAlert();
    }

    IEnumerator LoadScene()
    {
        yield return new WaitForEndOfFrame();
        AsyncOperation async = Application.LoadLevelAsync("Planet");

        while (!(async.isDone))
        {
            yield return new WaitForEndOfFrame();
            // Progress is clamped to 0..100, and the bar's width is that fraction of 1.01 times
            // the screen width; e.g. 50 on a 1000-pixel screen gives 505 by 10.
            progress = Mathf.Clamp((int)(async.progress * 100), 0, 100);
            loading_bar.sizeDelta = new Vector2(((progress) / 100f) * Screen.width*1.01f, 10);
        }

        UpdateTexts();
        LeanTween.value(this.gameObject, setTitleAlpha, 1, 0, 1.5f);
        LeanTween.value(this.gameObject, setBarAlpha, 1, 0, 1.5f);
        LeanTween.move(loading_image, new Vector2(-120, 0), 15).setDelay(1);
        // The menu stays non-interactive until setMenuAlpha reaches 1 at the end of its fade-in.
        menu_canvas_group.interactable = false;

        // A stored First_ini of "0" means the intro has not been shown; IniTextCoroutine records
        // "1" when it ends.
        if (AppPlayerPrefs.getValue("First_ini",AppPlayerPrefs.PARAM_TYPE.INT) == "0")
        {
            LeanTween.value(this.gameObject,setIniAlpha , 0, 1, 1.5f).setDelay(1.5f);
            StartCoroutine(IniTextCoroutine());
        }
        else
            LeanTween.value(this.gameObject, setMenuAlpha, 0, 1, 1.5f).setDelay(1.5f);

        // Runs before destroyCoroutine increments Num_inits, so it sees the count from earlier
        // launches.
        showBanner();

        // Events stay locked and the planet stays still until StartButton undoes both.
        MainActivity.getInstance().b_events_locked = true;
        GameObject.Find("/Planet/Planet_null").GetComponent<PlanetRotation>().enabled=false;
    }

    void setTitleAlpha(float val)
    {
        title_canvas_group.alpha = val;
    }

    void setCrhistmasAlpha(float val)
    {
        crhistmas_canvas_group.alpha = val;
    }
    
    void setBarAlpha(float val)
    {
        bar_canvas_group.alpha = val;
    }

    void setMenuAlpha(float val)
    {
        menu_canvas_group.alpha = val;
        // Exact comparison: interaction returns only when a tween lands on exactly 1, which is
        // where the fade-ins end.
        if(val==1)
            menu_canvas_group.interactable = true;
    }

    void setIniAlpha(float val)
    {
        first_init_canvas_group.alpha = val;
    }

    void setIniTextAlpha(float val)
    {
        initext_canvas_group.alpha = val;
    }

    void setMainTitleAlpha(float val)
    {
        main_title_canvas_group.alpha = val;
    }

    void setOptionsAlpha(float val)
    {
        options_canvas_group.alpha = val;
    }

    void setCreditsAlpha(float val)
    {
        credits_canvas_group.alpha = val;
    }

    public void showOptions()
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click);

        menu_canvas_group.interactable = false;
        menu_canvas_group.blocksRaycasts = false;
        // Moves the flag marker to the current language before the panel fades in.
        setLanguage();
        LeanTween.value(this.gameObject, setMenuAlpha, 1, 0, 0.5f);
        LeanTween.value(this.gameObject, setOptionsAlpha, 0, 1, 0.5f).setDelay(0.5f);
        options_canvas_group.interactable = true;
        options_canvas_group.blocksRaycasts = true;

        // The icon reflects the stored setting, not QualitySettings itself.
        if (AppPlayerPrefs.getValue("Quality_low", AppPlayerPrefs.PARAM_TYPE.INT) == "0")
            quality_icon.sprite = quality_on;
        else
            quality_icon.sprite = quality_off;
    }

    public void toggleQuality()
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click);

        StartCoroutine(toggleQualityWait());
    }

    IEnumerator toggleQualityWait()
    {
        // Uses the panel's interactable flag as a lock, so a second press while a toggle is in
        // progress is ignored.
        if(options_canvas_group.interactable)
        {
            options_canvas_group.interactable = false;
            yield return new WaitForEndOfFrame();
            // Flips between quality level 0 (Quality_low "1") and level 1 (Quality_low "0") and
            // saves the choice.
            if (AppPlayerPrefs.getValue("Quality_low", AppPlayerPrefs.PARAM_TYPE.INT) == "0")
            {
                quality_icon.sprite = quality_off;
                AppPlayerPrefs.recordValue("Quality_low", "1", AppPlayerPrefs.PARAM_TYPE.INT);
                QualitySettings.SetQualityLevel(0);
            }
            else
            {
                quality_icon.sprite = quality_on;
                AppPlayerPrefs.recordValue("Quality_low", "0", AppPlayerPrefs.PARAM_TYPE.INT);
                QualitySettings.SetQualityLevel(1);
            }

            // Input is re-enabled one frame after the switch.
            yield return new WaitForEndOfFrame();
            options_canvas_group.interactable = true;
        }       
    }

    public void showCredits()
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click);

        menu_canvas_group.interactable = false;
        menu_canvas_group.blocksRaycasts = false;
        LeanTween.value(this.gameObject, setMenuAlpha, 1, 0, 0.5f);
        LeanTween.value(this.gameObject, setCreditsAlpha, 0, 1, 0.5f).setDelay(0.5f);
        credits_canvas_group.interactable = true;
        credits_canvas_group.blocksRaycasts = true;
    }

    public void backMainMenu()
    {
        // Acts only once the options panel has fully faded in, so presses during a fade are
        // ignored.
        if (options_canvas_group.alpha == 1)
        {
            SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click);

            options_canvas_group.interactable = false;
            options_canvas_group.blocksRaycasts = false;
            LeanTween.value(this.gameObject, setOptionsAlpha, 1, 0, 0.5f);
            LeanTween.value(this.gameObject, setMenuAlpha, 0, 1, 0.5f).setDelay(0.5f);
            // setMenuAlpha turns interaction back on at the end of the fade-in.
            menu_canvas_group.interactable = false;
            menu_canvas_group.blocksRaycasts = true;
        }
    }

    public void backFromCredits()
    {
        // Same guard as backMainMenu, here for the credits panel.
        if (credits_canvas_group.alpha == 1)
        {
            SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click);

            credits_canvas_group.interactable = false;
            credits_canvas_group.blocksRaycasts = false;
            LeanTween.value(this.gameObject, setCreditsAlpha, 1, 0, 0.5f);
            LeanTween.value(this.gameObject, setMenuAlpha, 0, 1, 0.5f).setDelay(0.5f);
            // setMenuAlpha turns interaction back on at the end of the fade-in.
            menu_canvas_group.interactable = false;
            menu_canvas_group.blocksRaycasts = true;
        }
    }

    public void StartButton()
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.alert,0,false,0.1f);
        LeanTween.value(this.gameObject, setMainTitleAlpha, 1, 0, 1.5f);
        main_title_canvas_group.interactable = false;
        main_title_canvas_group.blocksRaycasts = false;

        GetComponent<Canvas>().sortingOrder = 1;

        MainActivity.getInstance().b_events_locked = false;
        GameObject.Find("/Planet/Planet_null").GetComponent<PlanetRotation>().enabled = true;

        // Cleanup waits two seconds, which leaves the 1.5 s fade time to finish before the
        // canvases are destroyed.
        StartCoroutine(destroyCoroutine());
    }

    void UpdateTexts()
    {
        // Every label but new_game_text gets a leading "." prefix; the start label and the two
        // titles are also upper-cased.
        start_text.text = "." + Language.Get("start","General").ToUpper();
        options_text.text = "." + Language.Get("options", "General");
        credits_text.text = "." + Language.Get("credits", "General");
        optionsTitle_text.text = "." + Language.Get("options", "General").ToUpper();
        language_text.text = "." + Language.Get("languages", "General");
        quality_text.text = "." + Language.Get("quality", "General");
        reset_text.text = "." + Language.Get("reset", "General");
        creditsTitle_text.text = "." + Language.Get("credits", "General").ToUpper();
        new_game_text.text = Language.Get("new_game", "General");
    }

    public void changeLanguage(string lang)
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click);

        // Sets the language, then refreshes the marker, the other GUIs and these labels, in that
        // order.
        AppPlayerPrefs.language = lang;
        setLanguage();
        UpdateTexts();
    }

    void setLanguage()
    {
        // A language code with no flag here leaves the marker where it was.
        if (AppPlayerPrefs.language == "ES")
            selected_flag.anchoredPosition = flag2.anchoredPosition;
        else if (AppPlayerPrefs.language == "EN")
            selected_flag.anchoredPosition = flag1.anchoredPosition;
        else if (AppPlayerPrefs.language == "CA")
            selected_flag.anchoredPosition = flag3.anchoredPosition;
        else if (AppPlayerPrefs.language == "FR")
            selected_flag.anchoredPosition = flag4.anchoredPosition;
        else if (AppPlayerPrefs.language == "PT")
            selected_flag.anchoredPosition = flag5.anchoredPosition;
        else if (AppPlayerPrefs.language == "DE")
            selected_flag.anchoredPosition = flag6.anchoredPosition;
        else if (AppPlayerPrefs.language == "PL")
            selected_flag.anchoredPosition = flag7.anchoredPosition;
        else if (AppPlayerPrefs.language == "RU")
            selected_flag.anchoredPosition = flag8.anchoredPosition;

        MainActivity.getInstance().main_GUI.LocalizateTexts();

        // Looks up RewardGUI by scene path, so it must exist at that path whenever options open or
        // the language changes.
        GameObject.Find("/Canvas/RewardGUI").GetComponent<RewardsGUI>().LocalizateText();
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void Reset()
    {
        // Erases every stored PlayerPrefs key, not only this screen's, then quits.
        PlayerPrefs.DeleteAll();
        Application.Quit();
    }

    IEnumerator IniTextCoroutine()
    {
        // Shows intro1 to intro4, each faded in over 0.5 s and held 8 s, with a 0.75 s pause
        // between texts but none after the last: about 34 s in all.
        for(int i=1; i<=4;i++)
        {
            ini_text.text = Language.Get("intro" + i, "General");
            LeanTween.value(this.gameObject, setIniTextAlpha, 0, 1, 0.5f);

            yield return new WaitForSeconds(8);
            LeanTween.value(this.gameObject, setIniTextAlpha, 1, 0, 0.5f);
            if (i != 4)
                yield return new WaitForSeconds(0.75f);
        }

        LeanTween.value(this.gameObject, setIniAlpha, 1, 0, 0.5f);
        LeanTween.value(this.gameObject, setMenuAlpha, 0, 1, 1.5f).setDelay(1);
      
       // Recorded only after the sequence ends, so quitting partway shows the intro again on the
       // next launch.
       AppPlayerPrefs.recordValue("First_ini","1",AppPlayerPrefs.PARAM_TYPE.INT);
    }

    IEnumerator destroyCoroutine()
    {
        yield return new WaitForSeconds(2);
        // The presentation message is typed only on the first start, then marked done.
        if (AppPlayerPrefs.getValue("Presentation_done",AppPlayerPrefs.PARAM_TYPE.INT) == "0")
        {
            AppPlayerPrefs.recordValue("Presentation_done", "1", AppPlayerPrefs.PARAM_TYPE.INT);
            MainActivity.getInstance().TypeTextMessage(Language.Get("presentation","Arco_dialog"), 2, 0);
        }
        
        int num_inits = int.Parse(AppPlayerPrefs.getValue("Num_inits",AppPlayerPrefs.PARAM_TYPE.INT));
      
        // Once the stored count reaches 5, the review alert shows on every start.
        if(num_inits >= 5)
        {
            alert_GUI.showReviewAlert();
        }

        // A stored -1 is left unchanged, so counting stops and the review alert, which needs 5 or
        // more, no longer shows.
        if(num_inits != -1)
        {
            num_inits++;
            AppPlayerPrefs.recordValue("Num_inits", num_inits.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
        }
            
        // Removes the intro and main title canvases now that the fade-out has run.
        Destroy(first_init_canvas_group.gameObject);
        Destroy(main_title_canvas_group.gameObject);
    }
    
    public void goToFacebook()
    {
        Application.OpenURL("http://social.example/studio/");
    }

    public void goToGallezo()
    {
        Application.OpenURL("https://play.google.com/store/apps/dev?id=DEVELOPER_ID");
    }

    public void goToAnkora()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=APP_ID");
    }

    public void goToPS4()
    {   
        Analytics.GetInstance().SendEvent("Banner click", "KS");
        Application.OpenURL("http://game.example/buy/");
        hideBanner();
    }

    public void showBanner()
    {
        int num_inits = int.Parse(AppPlayerPrefs.getValue("Num_inits", AppPlayerPrefs.PARAM_TYPE.INT));
        // The banner shows only when the stored count is 2, 5, 7 or 10.
        if (num_inits != 0)
        {
            if(num_inits == 2 || num_inits == 5 || num_inits == 7 || num_inits == 10)
                ps4_Banner.SetActive(true);
        }
    }

    public void hideBanner()
    {
        ps4_Banner.SetActive(false);
    }
}
