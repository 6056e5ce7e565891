/*
 * Shows a four-day daily reward streak when the scene starts. The last visit date is kept in
 * player prefs as year, month and day; evaluateDay compares it with today, highlights the day the
 * streak has reached, advances or resets count_day, then stores today as the last visit. getReward
 * reads the updated count_day to choose the items and closes the panel. A visit on the same day
 * hides the panel with no reward offered.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardsGUI : Gui 
{  
    public Text title;
    public Text day1;
    public Text day2;
    public Text day3;
    public Text day4;
    public Text get1;
    public Text get2;
    public Text get3;
    public Text get4;

    public Image day1_panel;
    public Image day2_panel;
    public Image day3_panel;
    public Image day4_panel;

    public Image bar1;
    public Image bar2;
    public Image bar3;

    public GameObject btn1;
    public GameObject btn2;
    public GameObject btn3;
    public GameObject btn4;

    int reward_coins;
    int count_day;
    private Color32 disabled_color = new Color32(100, 100, 100, 255);

    public RewardsGUI()
    { 

    }

    override public void show()
    {
        base.show();

        LocalizateText(); 

        // All buttons and panels are reset first so only the day chosen by evaluateDay ends up
        // active.
        btn1.SetActive(false);
        btn2.SetActive(false);
        btn3.SetActive(false);
        btn4.SetActive(false);

        day1_panel.color = disabled_color;
        day2_panel.color = disabled_color;
        day3_panel.color = disabled_color;
        day4_panel.color = disabled_color;

        // With a stored day of "0", today is saved as the last visit first, so evaluateDay finds a
        // zero-day gap and hides the panel without a reward.
        if(AppPlayerPrefs.getValue("day_" ,AppPlayerPrefs.PARAM_TYPE.INT) == "0")
        {
            AppPlayerPrefs.recordValue("year_", System.DateTime.Today.Year.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
            AppPlayerPrefs.recordValue("month_", System.DateTime.Today.Month.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
            AppPlayerPrefs.recordValue("day_", System.DateTime.Today.Day.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
        }
        
        evaluateDay();
    }

    override public void hide()
    {    
        
        base.hide();
    }

    /// <summary>
    /// The streak check runs from Start, once each time this object starts.
    /// </summary>
    void Start()
    {        
        show();      
    }

    public void LocalizateText()
    {  
        title.text = Language.Get("daily_reward","General").ToUpper();
        day1.text =  Language.Get("day","General").ToUpper() +" 1";
        day2.text =  Language.Get("day","General").ToUpper() +" 2";
        day3.text =  Language.Get("day","General").ToUpper() +" 3";
        day4.text =  Language.Get("day","General").ToUpper() +" 4";

        get1.text =  Language.Get("get_it","General").ToUpper();
        get2.text =  Language.Get("get_it","General").ToUpper();
        get3.text =  Language.Get("get_it","General").ToUpper();
        get4.text =  Language.Get("get_it","General").ToUpper();
    }
    
    /// <summary>
    /// Each setDay call gives the bars before its day the same colour as the day title and the rest
    /// the other colour, then shows that day's button and brightens its panel.
    /// </summary>
    private void setDay1()
    { 
        bar1.color = new Color32 (97, 77, 54, 255);
        bar2.color = new Color32 (97, 77, 54, 255);
        bar3.color = new Color32 (97, 77, 54, 255);

        day1.color = new Color32(74, 251, 214, 255);
        btn1.SetActive(true);
        day1_panel.color = new Color32 (255, 255, 255, 255);
    }

    private void setDay2()
    {
        bar1.color = new Color32 (74, 251, 214, 255);
        bar2.color = new Color32 (97, 77, 54, 255);
        bar3.color = new Color32 (97, 77, 54, 255);

        day2.color = new Color32(74, 251, 214, 255);
        btn2.SetActive(true);
        day2_panel.color = new Color32 (255, 255, 255, 255);
    }

    private void setDay3()
    {
        bar1.color = new Color32 (74, 251, 214, 255);
        bar2.color = new Color32 (74, 251, 214, 255);
        bar3.color = new Color32 (97, 77, 54, 255);

        day3.color = new Color32(74, 251, 214, 255);
        btn3.SetActive(true);
        day3_panel.color = new Color32 (255, 255, 255, 255);
    }

    private void setDay4()
    {        
        bar1.color = new Color32 (74, 251, 214, 255);
        bar2.color = new Color32 (74, 251, 214, 255);
        bar3.color = new Color32 (74, 251, 214, 255);

        day4.color = new Color32(74, 251, 214, 255);
        day4_panel.color = new Color32 (255, 255, 255, 255);
        btn4.SetActive(true);
    }

    public void evaluateDay()
    {
        count_day = int.Parse(AppPlayerPrefs.getValue("count_day", AppPlayerPrefs.PARAM_TYPE.INT));

        int year = int.Parse(AppPlayerPrefs.getValue("year_", AppPlayerPrefs.PARAM_TYPE.INT));
        int month = int.Parse(AppPlayerPrefs.getValue("month_", AppPlayerPrefs.PARAM_TYPE.INT));
        int day = int.Parse(AppPlayerPrefs.getValue("day_", AppPlayerPrefs.PARAM_TYPE.INT));

        // The DateTime constructor rejects year 0, so a year of 0 is replaced by a fixed fallback
        // date before last_visit is built.
        if(year == 0)
        {
            year = 2015;
            month = 10;
            day = 19;           
        }
     
        System.DateTime last_visit = new System.DateTime(
            year,
            month,
            day);  

        // Both dates sit at midnight, so Days is the exact count of calendar days, also across
        // month and year ends.
        System.DateTime today = new System.DateTime(
            System.DateTime.Today.Year,
            System.DateTime.Today.Month,
            System.DateTime.Today.Day);
          
       
        System.TimeSpan diff = today.Subtract(last_visit);
        int num_days = diff.Days;

        // On a consecutive day count_day picks the panel before it is incremented, so 0 shows day
        // 1 and becomes 1, which getReward pays as Wood and Stone; from 3 on, day 4 repeats while
        // the count keeps growing.
        if(num_days == 1)
        { 
            if(count_day == 0)
            {
            setDay1();
            }
            if(count_day == 1)
            {
            setDay2();
            }
            if(count_day == 2)
            {
            setDay3();
            }
            if(count_day >= 3)
            {
            setDay4();
            }

            Analytics.GetInstance().SendScreen("Daily_reward" + count_day.ToString());

            count_day ++;   
            AppPlayerPrefs.recordValue("count_day", count_day.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
            SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.alert, 0f, false);
                
        }else if(num_days > 1)
        {
            // A gap of two or more days restarts the streak at day 1 with count_day set to 1.
            setDay1();
            count_day = 1;
            AppPlayerPrefs.recordValue("count_day", count_day.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);

            SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.alert, 0f, false);
            Analytics.GetInstance().SendScreen("Daily_reward 1");
        }else if(num_days <= 0)
        {
            // The same day, or a last visit dated later (a clock set back), shows nothing.
            hide();
        }

        // Today is stored on every path, the same-day one included, so the gap is measured from
        // the latest visit.
        AppPlayerPrefs.recordValue("year_", System.DateTime.Today.Year.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
        AppPlayerPrefs.recordValue("month_", System.DateTime.Today.Month.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
        AppPlayerPrefs.recordValue("day_", System.DateTime.Today.Day.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
    }

    public void getReward()
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.bell, 0f, false);
        // count_day was already advanced by evaluateDay, so 1 to 3 map to days 1 to 3 and any
        // higher count gets the day 4 prize.
        if(count_day == 1)
        {
            MainActivity.getInstance().addNumObject("Wood", 10, true);
            MainActivity.getInstance().addNumObject("Stone", 5, true);
        }
        else if(count_day == 2)
        {
            MainActivity.getInstance().addNumObject("Metal", 5, true);
            MainActivity.getInstance().addNumObject("Silver", 1, true);
        }
        else if(count_day == 3)
        {
            MainActivity.getInstance().addNumObject("Coin", 50, true);
            MainActivity.getInstance().addNumObject("Crystal", 5, true);
        }
        else
        {
            MainActivity.getInstance().addNumObject("Coin", 100, true);
            MainActivity.getInstance().addNumObject("Crystal", 10, true);
        }

        hide();
    }
}
