/*
 * Shows the statue's prayer menu. With no prayer running, each prayer's button is enabled only
 * when one unit of both its materials is owned, and picking one starts it on the statue controller
 * and consumes both. With a prayer running, that prayer's entry stays visible but disabled, beside
 * a button that ends it. The menu refuses to open once the building limit is reached.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrayerGUI : Gui
{
    public Text[] prayers_mat1;
    public Text[] prayers_mat2;

    public Text Title;
    public Text prayer_btn_text;
    public Image[] prayers_icons;
    public Text[] prayers_title;
    public string[] keys_mat1;
    public string[] keys_mat2;
    public StatueController statue_controller;

    public GameObject end_prayer_btn;
    public RectTransform background;


    private Color32 icon_color_enable = new Color32(255, 255, 255, 255);
    private Color32 icon_color_disable = new Color32(255, 109,109,255);


    public PrayerGUI()
    { 

    }

	public void show()
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click, 0f, false);
        // The limit check comes before base.show, so the panel closes with a message instead of
        // opening.
        if (MainActivity.getInstance().builds_manager.getNumTotalBuilds() >= Params.MAX_NUMBER_BUILDS)
        {
            MainActivity.getInstance().TypeTextMessage(Language.Get("buildings_limit", "Arco_dialog"), 0, 0);
            hide();
            return;
        }

        base.show();
        end_prayer_btn.SetActive(false);
        Title.text = Language.Get("Prayers", "Arco_dialog").ToUpper();
        prayer_btn_text.text = Language.Get("end", "General").ToUpper();


		// Prayers are numbered from 1, so i - 1 indexes the arrays; current_prayer uses the same
		// numbering, with -1 for none.
		for (int i = 1; i <= prayers_title.Length; i++)
		{
			prayers_title[i-1].text = Language.Get("prayer"+i, "Arco_dialog");


			if (statue_controller.current_prayer != -1 && statue_controller.current_prayer != i)
			{
			
				prayers_icons[i-1].transform.parent.gameObject.SetActive(false);
			}
		}
        

		// Any value outside 1 to the prayer count is treated as no prayer running, and the wider
		// background holds the full list.
		if (statue_controller.current_prayer < 0 || statue_controller.current_prayer > prayers_title.Length)
		{
        	Evaluate();
			background.sizeDelta = new Vector2(530, 250);
		}
		else
		{
			end_prayer_btn.SetActive(true);
			prayers_icons[statue_controller.current_prayer - 1].transform.parent.GetComponent<Button>().interactable = false;

			background.sizeDelta = new Vector2(300, 250);
		}
    }

	public void hide()
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click, 0f, false);
        base.hide();
    }


	void Awake()
	{
		base.hide();
	}

	void Start ()
	{

	}

    void Evaluate()
    {
		// keys_mat1, keys_mat2, prayers_mat1, prayers_mat2 and prayers_icons must each be at least
		// as long as prayers_title.
		for (int i = 0; i < prayers_title.Length; i++)
		{
			bool enough = true;

			if (MainActivity.getInstance().getNumObject(keys_mat1[i]) < 1)
			{
				prayers_mat1[i].text = "0/1";
				prayers_mat1[i].color = Params.color_disable;
				enough = false;
			}
			else
			{
				prayers_mat1[i].text = "1";
				prayers_mat1[i].color = Params.color_enable;
			}


			if (MainActivity.getInstance().getNumObject(keys_mat2[i]) < 1)
			{
				prayers_mat2[i].text = "0/1";
				prayers_mat2[i].color = Params.color_disable;
				enough = false;
			}
			else
			{
				prayers_mat2[i].text = "1";
				prayers_mat2[i].color = Params.color_enable;
			}

			if (enough)
			{
				prayers_icons[i].color = icon_color_enable;
				prayers_icons[i].transform.parent.GetComponent<Button>().interactable = true;
			}
			else
			{
				prayers_icons[i].color = icon_color_disable;
				prayers_icons[i].transform.parent.GetComponent<Button>().interactable = false;
			}
		}
    }
		
	/// <summary>
	/// id_prayer is 1-based, matching the numbering in show; one of each material for that prayer
	/// is removed after the statue starts praying.
	/// </summary>
	public void prayerFor(int id_prayer)
	{
		statue_controller.iniPray(id_prayer);
		MainActivity.getInstance().TypeTextMessage(Language.Get("prayer"+id_prayer+"_dialog", "Arco_dialog"), 0, 0);
		MainActivity.getInstance().removeNumObject(keys_mat1[id_prayer - 1], 1, true);
		MainActivity.getInstance().removeNumObject(keys_mat2[id_prayer - 1], 1, true);

		Analytics.GetInstance().SendEvent("Prayer", "Prayer " + id_prayer.ToString());
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.bell, 0f, false, 0.2f);

		hide();
	}

	public void endPrayer ()
	{
		statue_controller.endPray();
		hide();
	}


       
}
