using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Clase que se encarga del panel de edificios del juego.
/// </summary>
public class BuildingsGUI : Gui
{

    // Atributos

    // Ids que los botones pasan a Build(int), decodificados en Character.waitBuild.
    public enum BUILDS { CAMPFIRE, WELL, BRIDGE }

    // Costes de materiales
    public Text campfire_mat0;
    public Text well_mat0, well_mat1;
    public Text bridge_mat0, bridge_mat1;
    public Text mine_mat0, mine_mat1;
    public Text barn_mat0, barn_mat1;
    public Text oven_mat0, oven_mat1;
    public Text garden_mat0, garden_mat1;
    public Text capsule_mat0, capsule_mat1;
    public Text statue_mat0, statue_mat1;

    // Iconos
    public Image campfire_icon;
    public Image well_icon;
    public Image bridge_icon;
    public Image mine_icon;
    public Image barn_icon;
    public Image oven_icon;
    public Image garden_icon;
    public Image capsule_icon;
    public Image statue_icon;

    // Textos de título
    public Text Title;
    public Text campfire_title;
    public Text well_title;
    public Text mine_title;
    public Text barn_title;
    public Text oven_tittle;
    public Text garden_title;
    public Text capsule_title;
    public Text statue_title;

    // Controllers
    public MineController mine_controller;
    public BarnController barn_controller;
    public GardenController garden_controller;
    public CapsuleController capsule_controller;
    public StatueController statue_controller;

    // Rect Transform
    public RectTransform background;

    // Iconos candados
    public GameObject lock_mine;
    public GameObject lock_barn;
    public GameObject lock_oven;
    public GameObject lock_garden;
    public GameObject lock_capsule;
    public GameObject lock_statue;

    // Color de iconos
    private Color32 icon_color_enable = new Color32(255, 255, 255, 255);
    /// <summary>
    /// The disable tint keeps full red and lowers green and blue to 109, giving the reddish look of
    /// unaffordable icons.
    /// </summary>
    private Color32 icon_color_disable = new Color32(255, 109, 109, 255);

    // Métodos

    /// <summary>
    /// Método que se encarga de mostrar el panel.
    /// </summary>
    public void show()
    {
        // The click sound plays before the limit check, so it plays whether or not the panel
        // opens.
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click, 0, false, 1f);

        // At the build limit the panel is not opened. hide is called instead, so the limit message
        // appears along with a second click sound.
        if (MainActivity.getInstance().builds_manager.getNumTotalBuilds() >= Params.MAX_NUMBER_BUILDS)
        {
            // Se muestra un mensaje indicando que no se pueden construir más edificios.
            MainActivity.getInstance().TypeTextMessage(Language.Get("buildings_limit", "Arco_dialog"));

            this.hide();
        }
        else
        {

            // base.show is called only after the limit check passes, so the panel never appears
            // when the limit is reached.
            base.show();

            // Se asignan los valores a los títulos.
            Title.text = Language.Get("Buildings", "Products").ToUpper();
            campfire_title.text = Language.Get("Campfire", "Products");
            well_title.text = Language.Get("Well", "Products");
            mine_title.text = Language.Get("Mine", "Products");
            barn_title.text = Language.Get("Barn", "Products");
            oven_tittle.text = Language.Get("Oven", "Products");
            garden_title.text = Language.Get("Garden", "Products");
            capsule_title.text = Language.Get("Capsule", "Products");
            statue_title.text = Language.Get("Father_statue", "Products");

            // Se limitan el número de edificios disponibles.
            int num_builds = 8;

            // Each building hidden here reduces num_builds by one. Six checks follow the starting
            // value of 8, so num_builds ends between 2 and 8.
            if (AppPlayerPrefs.getValue("Mine_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1")
            {
                mine_icon.transform.parent.gameObject.SetActive(false);
                num_builds--;
            }

            if (AppPlayerPrefs.getValue("Barn_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1")
            {
                barn_icon.transform.parent.gameObject.SetActive(false);
                num_builds--;
            }

            // The oven is hidden once built, and also while the player level is under 10. It needs
            // both the level and the home level check further down before it can be pressed.
            if (AppPlayerPrefs.getValue("Oven_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1" || MainActivity.getInstance().getNumObject("LEVEL") < 10)
            {
                oven_icon.transform.parent.gameObject.SetActive(false);
                num_builds--;
            }

            if (AppPlayerPrefs.getValue("Garden_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1" || MainActivity.getInstance().getNumObject("LEVEL") < 10)
            {
                garden_icon.transform.parent.gameObject.SetActive(false);
                num_builds--;
            }

            if (AppPlayerPrefs.getValue("Capsule_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1" || MainActivity.getInstance().getNumObject("LEVEL") < 10)
            {
                capsule_icon.transform.parent.gameObject.SetActive(false);
                num_builds--;
            }

            // The statue needs level 15, not 10 like the other late buildings.
            if (AppPlayerPrefs.getValue("Statue_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1" || MainActivity.getInstance().getNumObject("LEVEL") < 15)
            {
                statue_icon.transform.parent.gameObject.SetActive(false);
                num_builds--;
            }

            // With four or fewer entries left, the panel shrinks to 240 high; otherwise it is 410.
            // For example, if the mine and barn are built and the level is below 10, six entries
            // are hidden and 8 - 6 = 2, which gives the short panel.
            if (num_builds <= 4)
            {
                // Si solo hay dos líneas de edificios, estrechamos el panel.
                background.sizeDelta = new Vector2(640.0f, 240.0f);
            }
            else { background.sizeDelta = new Vector2(640.0f, 410.0f); }

            // Activo o desactivo los edificios según el deseo acumulado.
            if (MainActivity.getInstance().getNumObject("Wish") >= 20)
            {
                mine_icon.transform.parent.GetComponent<Button>().enabled = true;
                lock_mine.SetActive(false);
            }

            if (MainActivity.getInstance().getNumObject("Wish") >= 30)
            {
                barn_icon.transform.parent.GetComponent<Button>().enabled = true;
                lock_barn.SetActive(false);
            }

            if (MainActivity.getInstance().getNumObject("Wish") >= 40)
            {
                capsule_icon.transform.parent.GetComponent<Button>().enabled = true;
                lock_capsule.SetActive(false);
            }

            if (MainActivity.getInstance().getNumObject("Wish") >= 70)
            {
                statue_icon.transform.parent.GetComponent<Button>().enabled = true;
                lock_statue.SetActive(false);
            }

            // Oven and garden are unlocked by the level of build 0 rather than by wish. The stored
            // value must parse as an integer, otherwise int.Parse throws and the rest of show,
            // including Evaluate, does not run.
            if (int.Parse(AppPlayerPrefs.getValue("build_0_level", AppPlayerPrefs.PARAM_TYPE.INT)) >= 4)
            {
                oven_icon.transform.parent.GetComponent<Button>().enabled = true;
                lock_oven.SetActive(false);

                garden_icon.transform.parent.GetComponent<Button>().enabled = true;
                lock_garden.SetActive(false);
            }

            // Evaluate runs after the visibility and lock steps, so the cost labels and tints
            // reflect the player's current stock every time the panel opens.
            this.Evaluate();

        }

    }

    /// <summary>
    /// Método que se encarga de ocultar el panel.
    /// </summary>
    public void hide()
    {
        // hide always plays a click, so every path that closes the panel through it is audible.
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click, 0, false, 1f);

        base.hide();
    }

    /// <summary>
    /// Método utilizado para inicializar valores.
    /// </summary>
    void Awake()
    {
        // Awake calls base.hide directly rather than hide, so no click sound plays when the scene
        // loads.
        base.hide();
    }

    /// <summary>
    /// Método utilizado para ejecutarse cuando se inicia el actor.
    /// </summary>
    private void Start()
    {
        // Only campfire and well take their costs from builds_manager. materials[0] is treated as
        // the list of costs, and index 0 or 1 picks which material. The other buildings use fixed
        // numbers in Evaluate and in their build methods.
        campfire_mat0.text = MainActivity.getInstance().builds_manager.Campfire.materials[0][0].number.ToString();
        well_mat0.text = MainActivity.getInstance().builds_manager.Well.materials[0][0].number.ToString();
        well_mat1.text = MainActivity.getInstance().builds_manager.Well.materials[0][1].number.ToString();
    }

    /// <summary>
    /// Método que se encarga de lanzar la acción de construir un edificio.
    /// </summary>
    /// <param name="id_build">Id del edificio que se quiere construir.</param>
    public void Build(int id_build)
    {
        // Building is handed to the character's movement with the id; the panel closes right away
        // rather than waiting for the build to finish.
        MainActivity.getInstance().actions_manager.character_movement.Build(id_build);

        this.hide();
    }

    /// <summary>
    /// Método utilizado para evaluar qué edificios se pueden construir con los recursos del jugador.
    /// </summary>
    private void Evaluate()
    {

        // Stock is read once at the start, so every entry in this pass is judged against the same
        // amounts.
        int woods = MainActivity.getInstance().getNumObject("Wood");
        int stone = MainActivity.getInstance().getNumObject("Stone");
        int metal = MainActivity.getInstance().getNumObject("Metal");
        int crystal = MainActivity.getInstance().getNumObject("Crystal");

        // Campamento
        bool available = true;
        if (stone < MainActivity.getInstance().builds_manager.Campfire.materials[0][0].number)
        {
            // When short, the label shows "have/need" in the disable colour; for example, 3 stone
            // against a cost of 5 reads "3/5". When enough, only the cost is shown.
            campfire_mat0.text = stone.ToString() + "/" +
                MainActivity.getInstance().builds_manager.Campfire.materials[0][0].number.ToString();
            campfire_mat0.color = Params.color_disable;
            available = false;
        }
        else
        {
            campfire_mat0.color = Params.color_enable;
            campfire_mat0.text = MainActivity.getInstance().builds_manager.Campfire.materials[0][0].number.ToString();
        }

        if (!available)
        {
            // The red tint from icon_color_disable plus interactable false marks an entry the
            // player cannot afford; it stays visible but cannot be clicked.
            this.campfire_icon.color = icon_color_disable;
            this.campfire_icon.transform.parent.GetComponent<Button>().interactable = false;
        }
        else
        {
            this.campfire_icon.color = icon_color_enable;
            this.campfire_icon.transform.parent.GetComponent<Button>().interactable = true;
        }

        // Pozo
        available = true;
        if (woods < MainActivity.getInstance().builds_manager.Well.materials[0][0].number)
        {
            well_mat0.text = woods.ToString() + "/" +
                MainActivity.getInstance().builds_manager.Well.materials[0][0].number.ToString();
            well_mat0.color = Params.color_disable;
            available = false;
        }
        else
        {
            well_mat0.color = Params.color_enable;
            well_mat0.text = MainActivity.getInstance().builds_manager.Well.materials[0][0].number.ToString();
        }

        if (stone < MainActivity.getInstance().builds_manager.Well.materials[0][1].number)
        {
            well_mat1.text = stone.ToString() + "/" +
                MainActivity.getInstance().builds_manager.Well.materials[0][1].number.ToString();
            well_mat1.color = Params.color_disable;
            available = false;
        }
        else
        {
            well_mat1.color = Params.color_enable;
            well_mat1.text = MainActivity.getInstance().builds_manager.Well.materials[0][1].number.ToString();
        }

        if (!available)
        {
            this.well_icon.color = icon_color_disable;
            this.well_icon.transform.parent.GetComponent<Button>().interactable = false;
        }
        else
        {
            this.well_icon.color = icon_color_enable;
            this.well_icon.transform.parent.GetComponent<Button>().interactable = true;
        }

        // Mina
        available = true;
        // These fixed costs must match the amounts removed in buildMine, buildBarn, buildOven,
        // buildGarden, buildCapsule and buildStatue. If they differ, the panel would allow a build
        // whose removal does not match what was shown.
        if (woods < 20)
        {
            mine_mat0.text = woods.ToString() + "/" + 20;
            mine_mat0.color = Params.color_disable;
            available = false;
        }
        else
        {
            mine_mat0.color = Params.color_enable;
            mine_mat0.text = "20";
        }

        if (metal < 10)
        {
            mine_mat1.text = metal.ToString() + "/" + 10;
            mine_mat1.color = Params.color_disable;
            available = false;
        }
        else
        {
            mine_mat1.text = "10";
            mine_mat1.color = Params.color_enable;
        }

        if (!available)
        {
            this.mine_icon.color = icon_color_disable;
            this.mine_icon.transform.parent.GetComponent<Button>().interactable = false;
        }
        else
        {
            this.mine_icon.color = icon_color_enable;
            this.mine_icon.transform.parent.GetComponent<Button>().interactable = true;
        }

        // Granero
        available = true;
        if (woods < 40)
        {
            barn_mat0.text = woods.ToString() + "/" + 40;
            barn_mat0.color = Params.color_disable;
            available = false;
        }
        else
        {
            barn_mat0.text = "40";
            barn_mat0.color = Params.color_enable;
        }

        if (metal < 15)
        {
            barn_mat1.text = metal.ToString() + "/" + 15;
            barn_mat1.color = Params.color_disable;
            available = false;
        }
        else
        {
            barn_mat1.text = "15";
            barn_mat1.color = Params.color_enable;
        }

        if (!available)
        {
            this.barn_icon.color = icon_color_disable;
            this.barn_icon.transform.parent.GetComponent<Button>().interactable = false;
        }
        else
        {
            this.barn_icon.color = icon_color_enable;
            this.barn_icon.transform.parent.GetComponent<Button>().interactable = true;
        }

        // Horno
        available = true;
        if (stone < 60)
        {
            oven_mat0.text = stone.ToString() + "/" + 60;
            oven_mat0.color = Params.color_disable;
            available = false;
        }
        else
        {
            oven_mat0.text = "60";
            oven_mat0.color = Params.color_enable;
        }

        if (metal < 25)
        {
            oven_mat1.text = metal.ToString() + "/" + 25;
            oven_mat1.color = Params.color_disable;
            available = false;
        }
        else
        {
            oven_mat1.text = "25";
            oven_mat1.color = Params.color_enable;
        }

        if (!available)
        {
            this.oven_icon.color = icon_color_disable;
            this.oven_icon.transform.parent.GetComponent<Button>().interactable = false;
        }
        else
        {
            this.oven_icon.color = icon_color_enable;
            this.oven_icon.transform.parent.GetComponent<Button>().interactable = true;
        }

        // Jardín
        available = true;
        if (woods < 35)
        {
            garden_mat0.text = woods.ToString() + "/" + 35;
            garden_mat0.color = Params.color_disable;
            available = false;
        }
        else
        {
            garden_mat0.text = "35";
            garden_mat0.color = Params.color_enable;
        }

        // The garden's second cost is counted in Pot items, which buildOven unlocks as a recipe.
        if (MainActivity.getInstance().getNumObject("Pot") < 2)
        {
            garden_mat1.text = MainActivity.getInstance().getNumObject("Pot").ToString() + "/" + 2;
            garden_mat1.color = Params.color_disable;
            available = false;
        }
        else
        {
            garden_mat1.text = "2";
            garden_mat1.color = Params.color_enable;
        }

        if (!available)
        {
            this.garden_icon.color = icon_color_disable;
            this.garden_icon.transform.parent.GetComponent<Button>().interactable = false;
        }
        else
        {
            this.garden_icon.color = icon_color_enable;
            this.garden_icon.transform.parent.GetComponent<Button>().interactable = true;
        }

        // Cápsula
        available = true;
        if (stone < 15)
        {
            capsule_mat0.text = stone.ToString() + "/" + 15;
            capsule_mat0.color = Params.color_disable;
            available = false;
        }
        else
        {
            capsule_mat0.color = Params.color_enable;
            capsule_mat0.text = "15";
        }

        if (metal < 20)
        {
            capsule_mat1.text = metal.ToString() + "/" + 20;
            capsule_mat1.color = Params.color_disable;
            available = false;
        }
        else
        {
            capsule_mat1.color = Params.color_enable;
            capsule_mat1.text = "20";
        }

        if (!available)
        {
            this.capsule_icon.color = icon_color_disable;
            this.capsule_icon.transform.parent.GetComponent<Button>().interactable = false;
        }
        else
        {
            this.capsule_icon.color = icon_color_enable;
            this.capsule_icon.transform.parent.GetComponent<Button>().interactable = true;
        }

        // Estatua del Padre
        available = true;
        if (stone < 40)
        {
            statue_mat0.text = stone.ToString() + "/" + 40;
            statue_mat0.color = Params.color_disable;
            available = false;
        }
        else
        {
            statue_mat0.color = Params.color_enable;
            statue_mat0.text = "40";
        }

        if (crystal < 30)
        {
            statue_mat1.text = crystal.ToString() + "/" + 30;
            statue_mat1.color = Params.color_disable;
            available = false;
        }
        else
        {
            statue_mat1.text = "30";
            statue_mat1.color = Params.color_enable;
        }

        if (!available)
        {
            this.statue_icon.color = icon_color_disable;
            this.statue_icon.transform.parent.GetComponent<Button>().interactable = false;
        }
        else
        {
            this.statue_icon.color = icon_color_enable;
            this.statue_icon.transform.parent.GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Método que se encarga de construir la mina (asiguarse de que se puede construir antes de ejecutarlo).
    /// </summary>
    public void buildMine()
    {
        // Se guarda en preferencias.
        mine_controller.enableMine();

        // Se muestra un mensaje de construcción.
        MainActivity.getInstance().TypeTextMessage(Language.Get("mine_enable", "Arco_dialog"), 2);

        // Se quitan los materiales
        MainActivity.getInstance().removeNumObject("Wood", 20, true);
        // Materials are removed without checking the stock here; callers depend on Evaluate having
        // made the button non-interactable when stock is short. Wood 20 and Metal 10 match the
        // mine costs in Evaluate.
        MainActivity.getInstance().removeNumObject("Metal", 10, true);

        // Mandamos estadística a Analytics
        Analytics.GetInstance().SendEvent("Build", "Mine");

        // Se oculta el panel.
        this.hide();
    }

    /// <summary>
    /// Método que se encarga de construir el granero (asiguarse de que se puede construir antes de ejecutarlo).
    /// </summary>
    public void buildBarn()
    {
        // Se guarda en preferencias.
        barn_controller.enableBarn();

        // Se muestra un mensaje de construcción.
        MainActivity.getInstance().TypeTextMessage(Language.Get("barn_enable", "Arco_dialog"), 2);

        // Se quitan los materiales.
        MainActivity.getInstance().removeNumObject("Wood", 40, true);
        // Wood 40 and Metal 15 match the barn costs shown in Evaluate.
        MainActivity.getInstance().removeNumObject("Metal", 15, true);

        // Mandamos estadística a Analytics
        Analytics.GetInstance().SendEvent("Build", "Barn");

        // Se oculta el panel.
        this.hide();
    }

    /// <summary>
    /// Método que se encarga de construir el horno (asegurarse de que se puede construir antes de ejecutarlo).
    /// </summary>
    public void buildOven()
    {
        // Se guarda en preferencias.
        MainActivity.getInstance().actions_GUI.house_controller.enableOven();

        // Se reproduce el sonido de alerta.
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.alert, 0, false, 0.2f);

        // Se desbloquean las recetas.
        MainActivity.getInstance().enableCraftRecipe("Lollypop");
        // The oven unlocks four recipes, including Pot, which the garden later consumes.
        MainActivity.getInstance().enableCraftRecipe("Croissant");
        MainActivity.getInstance().enableCraftRecipe("Stew");
        MainActivity.getInstance().enableCraftRecipe("Pot");

        // Se quitan los materiales.
        MainActivity.getInstance().removeNumObject("Stone", 60, true);
        // Stone 60 and Metal 25 match the oven costs in Evaluate.
        MainActivity.getInstance().removeNumObject("Metal", 25, true);

        // Mandamos estadística a Analytics
        Analytics.GetInstance().SendEvent("Build", "Oven");

        // Se oculta el panel.
        this.hide();
    }

    /// <summary>
    /// Método que se encarga de construir el jardín (asiguarse de que se puede construir antes de ejecutarlo).
    /// </summary>
    public void buildGarden()
    {
        // Se guarda en preferencias.
        garden_controller.enableGarden();

        // Se quitan los materiales.
        MainActivity.getInstance().removeNumObject("Wood", 35, true);
        // Two Pot items are taken, matching the garden's second cost in Evaluate.
        MainActivity.getInstance().removeNumObject("Pot", 2, true);

        // Se desbloquean las recetas correspondientes.
        MainActivity.getInstance().enableCraftRecipe("Jelly");

        // Se añade una semilla de margarita.
        MainActivity.getInstance().addNumObject("Daisy_seed", 1, true);

        // Mandamos estadística a Analytics
        Analytics.GetInstance().SendEvent("Build", "Garden");

        // Se oculta el panel.
        this.hide();
    }

    /// <summary>
    /// Método que se encarga de construir la cápsula del tiempo (asiguarse de que se puede construir antes de ejecutarlo).
    /// </summary>
    public void buildCapsule()
    {
        // Se guarda en preferencias.
        capsule_controller.enableCapsule();

        // Se muestra un mensaje de construcción.
        MainActivity.getInstance().TypeTextMessage(Language.Get("capsule_enable", "Arco_dialog"), 2);

        // Se quitan los materiales.
        MainActivity.getInstance().removeNumObject("Stone", 15, true);
        // Stone 15 and Metal 20 match the capsule costs in Evaluate.
        MainActivity.getInstance().removeNumObject("Metal", 20, true);

        // Mandamos estadística a Analytics
        Analytics.GetInstance().SendEvent("Build", "Capsule");

        // Se oculta el panel.
        this.hide();
    }

    /// <summary>
    /// Método que se encarga de construir la estatua del padre (asiguarse de que se puede construir antes de ejecutarlo).
    /// </summary>
    public void buildStatue()
    {
        // Se guarda en preferencias.
        statue_controller.enableStatue();

        // Se muestra un mensaje de construcción.
        MainActivity.getInstance().TypeTextMessage(Language.Get("statue_enable", "Arco_dialog"), 2);

        // Se quitan los materiales.
        MainActivity.getInstance().removeNumObject("Stone", 40, true);
        // Stone 40 and Crystal 30 match the statue costs in Evaluate; Crystal is used only by this
        // building.
        MainActivity.getInstance().removeNumObject("Crystal", 30, true);

        // Mandamos estadística a Analytics
        Analytics.GetInstance().SendEvent("Build", "Statue");

        // Se oculta el panel.
        this.hide();
    }
}
