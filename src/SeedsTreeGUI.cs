/*
 * Shows a seed-planting panel with the player's seed counts, closes it again with a message when a
 * tree limit or an empty seed stock blocks planting, and hands the chosen seed id to the
 * character's planting action. Awake caches the slot objects and their counter texts from the
 * panel's second child. show refreshes those slots through UpdateLayoutObjects before it tests the
 * limits, so num_active_elements is current when checked. Buttons call plantTree with a TREES or
 * FLOWERS id, and plantTree then hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;



public class SeedsTreeGUI : Gui {


    private GameObject[] layout_objects;
    private Text[] objects_counter;//Conteo de objetos


    public RectTransform background_panel;
    public GridLayoutGroup layout;
    public Text Title;
    public Text[] seeds_names;

    private int num_active_elements;//Número de los elementos activos

    // Ids que los botones pasan a plantTree, en el orden de objects_keys: árboles < 10, flores >= 10
    // (Character.waitPlantTree los decodifica así).
    public enum TREES { PINE, ENCINE, BUSH, CHERRY }
    public enum FLOWERS { DAISY = 10, ROSE, BLUE_TEAR }

    /*
     * Mantenga este orden
     * 
     */
    private string[] objects_keys = new string[]   
    {
        "Pinion",
        "Acorn",
        "Berry",
        "Cherry",
        "Daisy",
        "Rose",
        "Blue_tear"
    };

    private float padding = 20f;

    void Awake()
    {
        //Creates layout objects
        layout_objects = new GameObject[transform.GetChild(1).childCount-1];
        objects_counter = new Text[layout_objects.Length];
        for (int  i = 0; i < layout_objects.Length; i++)
        {
            layout_objects[i] = transform.GetChild(1).GetChild(i + 1).gameObject;
            // Each slot's counter Text is the first child of the slot's third child.
            objects_counter[i] = transform.GetChild(1).GetChild(i + 1).GetChild(2).GetChild(0).GetComponent<Text>();


        }
        // Uses base.hide rather than hide so that no click sound plays at startup.
        base.hide();
    }

    public void show()
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click);
        MainActivity.getInstance().main_GUI.tuto_plant_hand.SetActive(false);
        base.show();


        // This must run before the num_active_elements test below, because that count is only set
        // here.
        UpdateLayoutObjects();
        if (MainActivity.getInstance().trees_manager.getNumTotalTrees() >= Params.MAX_NUMBER_TREES)
        {
            MainActivity.getInstance().TypeTextMessage(Language.Get("trees_limit", "Arco_dialog"));
            hide();
            return;
        }
        if (num_active_elements == 0)
        {
            MainActivity.getInstance().TypeTextMessage(Language.Get("no_seeds", "Arco_dialog"));
            hide();
            return;
        }
        // Each well allows TREES_WELL_RELATION more trees. With no well, planting stops at
        // TREES_WELL_RELATION trees, and with one well it stops at twice that.
        if (MainActivity.getInstance().trees_manager.getNumTotalTrees() >= (MainActivity.getInstance().builds_manager.num_Well + 1) * Params.TREES_WELL_RELATION)
        {
            MainActivity.getInstance().TypeTextMessage(Language.Get("another_well2", "Arco_dialog"));
            hide();
            return;
        }

        Title.text = Language.Get("Seeds", "Products").ToUpper();

        // Loops over objects_keys, so seeds_names needs at least seven entries in the same order.
        for (int i = 0; i < objects_keys.Length; i++)
        {
            seeds_names[i].text = Language.Get(objects_keys[i], "Products");
        }

    }

    public void hide()
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click);
        base.hide();
    }

    //Actualiza los objetos del diseño a mostrar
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

        // Fewer than five visible seed slots fit the short panel height. Five or more need the
        // taller one, e.g. 4 slots give 188 and 6 give 308.
        if (num_active_elements < 5)
        {
            background_panel.sizeDelta = new Vector2(500, 188);
        }
        else
        {
            background_panel.sizeDelta = new Vector2(500, 308);
        }

    }

    public void plantTree(int id_tree)
    {
        // Runs only on the first planting. The pref is set to "1" here, so the field hint and
        // advice are shown once.
        if (AppPlayerPrefs.getValue("First_field", AppPlayerPrefs.PARAM_TYPE.INT) == "0")
        {
            MainActivity.getInstance().TypeTextMessage(Language.Get("plant_field", "Arco_dialog"));
            AppPlayerPrefs.recordValue("First_field", "1", AppPlayerPrefs.PARAM_TYPE.INT);
            MainActivity.getInstance().showFieldFirstAdvice();
        }

        MainActivity.getInstance().actions_manager.character_movement.plantTree(id_tree);
        hide();
    }



}
