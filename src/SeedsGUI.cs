/*
 * Lets the player pick a seed for a field: loadSeeds records the field id and opens the panel,
 * which shows only the crops in stock and sizes itself to the visible count. selectSeed sets the
 * field's crop and icon, sends the character to that field and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeedsGUI : Gui 
{
	public FieldController[] fields;
	public int id_field = 0;

	public Sprite[] icons;
	GameObject[] layout_objects;
	Text[] objects_counter;
	public string[] objects_keys = { "Wheat", "Gabbage", "Carrot", "Watermelon", "Corn", "Pumpkin", "Sunflower",  "Cotton" };

	private float padding = 20;
	public RectTransform background_panel;
	public GridLayoutGroup layout;
    public Text Title;
    public Text[] seeds_names;
	int num_active_elements = 0;

	public SeedsGUI()
	{ 

	}

	public void show()
	{
		base.show();
		UpdateLayoutObjects();

		// With no seeds the height is left as it was; more than four visible items take the taller
		// height.
		if (num_active_elements == 0)
		{
			Debug.Log ("NO TENGO SEMILLAS");
		}
		else if (num_active_elements > 4)
		{
			background_panel.sizeDelta = new Vector2(background_panel.sizeDelta.x, 308);
		}
		else
		{
			background_panel.sizeDelta = new Vector2(background_panel.sizeDelta.x, 188);
		}

        Title.text = Language.Get("Crops", "Products").ToUpper(); 

        for (int i = 0; i < objects_keys.Length; i++)
        {
            seeds_names[i].text = Language.Get(objects_keys[i], "Products");
        }
	}

	void UpdateLayoutObjects()
	{
		num_active_elements = 0;

		for (int i = 0; i < layout_objects.Length; i++)
		{
			int num_object = MainActivity.getInstance().getNumObject(objects_keys[i]);

			if (num_object == 0)
			{
				layout_objects[i].SetActive(false);
			}
			else
			{
				layout_objects[i].SetActive(true);
				objects_counter[i].text = num_object.ToString();
				num_active_elements++;
			}
		}
	}

	public void loadSeeds(int _id_field)
	{
		id_field = _id_field;

		show();
	}

	public void hide()
	{
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click, 0f, false);
        base.hide();

	}

	void Awake()
	{
		// The first child of the second child is skipped; each later child is one seed entry, read
		// in the same order as objects_keys, with its count text two levels down.
		layout_objects = new GameObject[transform.GetChild(1).childCount - 1];
		objects_counter = new Text[layout_objects.Length];

		for (int i = 0; i < layout_objects.Length; i++)
		{
			layout_objects[i] = transform.GetChild(1).GetChild(i+1).gameObject;
			objects_counter[i] = transform.GetChild(1).GetChild(i+1).GetChild(2).GetChild(0).GetComponent<Text>();
		}

		base.hide();
	}

	public void selectSeed (string crop_type)
	{

		// id_field is 1-based and set by loadSeeds; a crop_type missing from objects_keys leaves
		// the icon unchanged.
		fields[id_field - 1].changeCropType(crop_type);
		for (int i = 0; i < objects_keys.Length; i++)
		{
			if (crop_type == objects_keys[i])
			{
				fields[id_field - 1].icon.sprite = icons[i];
				break;
			}
		}
		MainActivity.getInstance().actions_manager.character_movement.crop(fields[id_field - 1].gameObject);
		hide();
	}

}
