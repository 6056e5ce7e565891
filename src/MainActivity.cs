/*
 * Acts as the scene's central controller. Awake finds scene objects by fixed hierarchy paths,
 * hides the weather effects and alert panels, seeds starting resources on first launch and works
 * out the time since the last saved session. Start then launches endless coroutines that fire
 * timed random events: meteor, rain, field infection, enemy incursion, merchant ship and a
 * video-reward offer. The meteor, rain, enemy and ship events run only while b_events_locked is
 * false and set it while they play, so they never overlap; infection and the reward offer only
 * read it or ignore it. Resource counts are stored in AppPlayerPrefs as integer strings and pass
 * through getNumObject, setNumObject, addNumObject and removeNumObject, which also refresh the
 * resource display. A full-screen fade overlay and rewarded video ads complete the controller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Advertisements;

public class MainActivity : Activity {

	#region Singleton

	// Singleton do for easy access.
	protected static MainActivity _instance;

    private GameObject meteo;
    private GameObject rain;
    private GameObject snow;

    public SpaceShipController spaceship_controller;
    public GameObject meteo_advice;
    public GameObject rain_advice;
    public GameObject infect_advice;
    public GameObject spaceship_advice;

    public GameObject video_reward_advice;

    public ActionsManager actions_manager;
    public BuildsManager builds_manager;
    public TreesManager trees_manager;
    public EnemiesManager enemies_manager;
    public MainGUI main_GUI;
    public ActionsGUI actions_GUI;
    public SeedsGUI Seeds_GUI;
    public ShopGUI shop_GUI;
    public LevelUpGUI LevelUp_GUI;
    public CraftGUI Craft_GUI;
    public GameObject GravityController;
    public GameObject FadeGUI;
    public MineGUI Mine_GUI;
    public GardenGUI Garden_GUI;
    public PrayerGUI Prayer_GUI;

    private ResourcesManager resources_manager;

    /// <summary>
    /// Holds exactly three fields, filled from Field1..Field3 in Awake; InfectCoroutine's
    /// Random.Range(0, 3) picks an index from 0 to 2 to match this size.
    /// </summary>
    private FieldController[] fields = new FieldController[3];
    /// <summary>
    /// Shared lock among the event coroutines: meteor, rain, enemy and spaceship events check it
    /// before starting and hold it while they play, so only one of these runs at a time.
    /// </summary>
    public bool b_events_locked;
    public bool b_spaceship;
    public bool exist_insects;
    private RecipeNotifyController recipy_notify_controller;
    /// <summary>
    /// Seconds elapsed between the last saved pause or quit and this Awake; it stays 0 when no
    /// previous time was stored.
    /// </summary>
    public int last_ini_seconds;

    public int tool_selected = (int)ToolsGUI.TOOLS.TOOL_SHOVEL;
    public int spell_selected = (int)SPELLS.SPELL_ELECTRO;

    public bool b_christmas;

    // spell_selected es 1..4, en el orden de Character.Spell y de spells_cost.
    public enum SPELLS { SPELL_ELECTRO = 1, SPELL_FIRE, SPELL_FROG, SPELL_ICE }

    public static MainActivity getInstance() {
		if(_instance == null) {
			// Creates a fresh host object only when no instance was assigned; Awake assigns it
			// first, so a call made while Awake runs gets this same instance.
			_instance = new GameObject("MainActivity").gameObject.AddComponent<MainActivity>();
			// These registrations run only when getInstance creates the host object itself; an
			// instance assigned in Awake does not pass through this block.
			ActivityManager.getInstance().register(_instance);
			Activity.moveToActivitiesGroup(_instance);
			ActivityManager.getInstance().addActivityToExceptionList(_instance);
		}
		return _instance;
	}
	#endregion

	#region implemented abstract members of Activity

    /// <summary>
    /// Returns true whether or not the state changes, so repeated calls are harmless and an ERROR
    /// state is left untouched.
    /// </summary>
    public override bool init() {
		if(_state == State.ERROR || _state == State.OPENED) {
			return true;	
		}
		
		setState = State.OPENED;
		
		return true;
	}
	
	/// <summary>
	/// Calling this again while the activity is closed or closing returns true without changing the
	/// state.
	/// </summary>
	public override bool finish() {		
		if(_state == State.CLOSED || _state == State.CLOSING) {
			return true;
		}	
		
		setState = State.CLOSED;
		
		return true;
	}
	#endregion
	
	/// <summary>
	/// Assigning _instance first lets any getInstance call made from here on return this component
	/// instead of building a second host object.
	/// </summary>
	private void Awake() {
        _instance = this;
        //inicializacion de gameobjects
        meteo = GameObject.Find("/Weather/Meteo");
        meteo.SetActive(false);

        rain = GameObject.Find("/Weather/Rain");
        rain.SetActive(false);

        snow = GameObject.Find("/Weather/Snow");
        snow.SetActive(false);

        meteo_advice = GameObject.Find("/Canvas/AlertsGUI/MeteoAdvice");
        meteo_advice.SetActive(false);

        rain_advice = GameObject.Find("/Canvas/AlertsGUI/RainAdvice");
        rain_advice.SetActive(false);

        infect_advice = GameObject.Find("/Canvas/AlertsGUI/InfectAdvice");
        infect_advice.SetActive(false);

        spaceship_advice = GameObject.Find("/Canvas/AlertsGUI/SpaceshipAdvice");
        spaceship_advice.SetActive(false);

        video_reward_advice = GameObject.Find("/Canvas/AlertsGUI/VideoRewardAdvice");
        video_reward_advice.SetActive(false);

        GravityController = GameObject.Find("/Planet/Planet_null/CGF");
        GravityController.SetActive(false);

        recipy_notify_controller = GameObject.Find("/Canvas/MainGUI/RecipesNotify").GetComponent<RecipeNotifyController>();

        // Every lookup below uses an absolute scene path, so renaming or moving any of these
        // objects leaves the field null and breaks later calls.
        actions_manager = GameObject.Find("/Main").GetComponent<ActionsManager>();
        builds_manager = GameObject.Find("/Planet/Planet_null/Builds").GetComponent<BuildsManager>();
        trees_manager = GameObject.Find("/Planet/Planet_null/Trees").GetComponent<TreesManager>();
        enemies_manager = GameObject.Find("/Planet/Planet_null/Enemies").GetComponent<EnemiesManager>();
        main_GUI = GameObject.Find("/Canvas/MainGUI").GetComponent<MainGUI>();
        Seeds_GUI = GameObject.Find("/Canvas/SeedsGUI").GetComponent<SeedsGUI>();
        actions_GUI = GameObject.Find("/Canvas/ActionsGUI").GetComponent<ActionsGUI>();
        shop_GUI = GameObject.Find("/Canvas/ShopGUI").GetComponent<ShopGUI>();
        LevelUp_GUI = GameObject.Find("/Canvas/LevelUpGUI").GetComponent<LevelUpGUI>();
        Craft_GUI = GameObject.Find("/Canvas/CraftGUI").GetComponent<CraftGUI>();
        Mine_GUI = GameObject.Find("/Canvas/MineGUI").GetComponent<MineGUI>();
        Garden_GUI = GameObject.Find("/Canvas/GardenGUI").GetComponent<GardenGUI>();
        Prayer_GUI = GameObject.Find("/Canvas/PrayerGUI").GetComponent<PrayerGUI>();

        fields[0] = GameObject.Find("/Planet/Planet_null/Builds/Field1").GetComponent<FieldController>();
        fields[1] = GameObject.Find("/Planet/Planet_null/Builds/Field2").GetComponent<FieldController>();
        fields[2] = GameObject.Find("/Planet/Planet_null/Builds/Field3").GetComponent<FieldController>();

        spaceship_controller = GameObject.Find("/Planet/Planet_null/Spaceship").GetComponent<SpaceShipController>();

        // resources_manager must be found before the first-launch seeding below, because
        // setNumObject calls resources_manager.UpdateResources on every write.
        resources_manager = GameObject.Find("/Planet/Planet_null/Resources").GetComponent<ResourcesManager>();

        //efecto inicial
        FadeGUI = GameObject.Find("/Canvas/Fade");
        FadeGUI.GetComponent<Image>().color = new Color(0,0,0,1);
        // The id is kept so that a later fade() can cancel this opening tween before starting its
        // own; the screen starts fully black and clears over 2 s after a 0.5 s delay.
        id_fade_2 = LeanTween.value(FadeGUI, alphaAnim, 1f, 0f, 2f).setDelay(0.5f).id;


        // A stored "0" is treated as never initialised; writing "1" first means the starting
        // resources are granted only once per save.
        if (AppPlayerPrefs.getValue("first_init", AppPlayerPrefs.PARAM_TYPE.INT) == "0") {
            AppPlayerPrefs.recordValue("first_init",  "1", AppPlayerPrefs.PARAM_TYPE.INT);

            //inicializaciones de recursos
            setNumObject("Pinion",  3);
            setNumObject("Wheat",  2);
            setNumObject("Carrot",  3);
            setNumObject("Wood",  6);
            setNumObject("Metal",  2);
            setNumObject("Stone",  5);
            setNumObject("FORCE",  1);
            setNumObject("INTELLIGENCE",  1);
            setNumObject("AGILITY",  1);
            setNumObject("RESISTENCE",  1);
            setNumObject("Crystal_Unique_Rock",  100);
            AppPlayerPrefs.recordValue("Hoe_enabled",  "1", AppPlayerPrefs.PARAM_TYPE.INT);
        }

        // enableCraftRecipe does nothing once the recipe's flag is "1", so running this check on
        // every Awake notifies only the first time.
        if (int.Parse(AppPlayerPrefs.getValue("build_0_level", AppPlayerPrefs.PARAM_TYPE.INT)) >= 4) {
            enableCraftRecipe("Marmalade");
        }

        //calculo del tiempo actual
        if(AppPlayerPrefs.getValue("last_ini_time", AppPlayerPrefs.PARAM_TYPE.INT) != "0") {
            // Subtracting the saved Unix seconds from the current ones gives the gap: a save at
            // 1000 and a launch at 1600 yield 600.
            last_ini_seconds = (int)System.DateTime.UtcNow.Subtract( new System.DateTime(1970,1,1) ).TotalSeconds - int.Parse(AppPlayerPrefs.getValue("last_ini_time", AppPlayerPrefs.PARAM_TYPE.INT));
        }

        //calculo de reducciones PMT
        if (getNumObject("Periapt") > 0) {
            // Called once per Awake while at least one Periapt is held.
            Params.reduceTimes();
        }


        // Stored values above these limits are written back at the limit, so later code can rely
        // on EXP_POINTS and LEVEL staying within them.
        if(getNumObject("EXP_POINTS") > 12783410) {
            setNumObject("EXP_POINTS", 12783410);
        }
        if (getNumObject("LEVEL") > 30)
        {
            setNumObject("LEVEL", 30);
        }

        // Because && binds tighter than ||, this reads as two separate month-and-day windows, and
        // either one sets the flag.
        if (System.DateTime.Today.Month == 12 && System.DateTime.Today.Day > 5 || System.DateTime.Today.Month == 1 && System.DateTime.Today.Day < 7) {
            b_christmas = true;
        }
        
    }

    void Start()
    {
        StartCoroutine(MeteoCoroutine());
        StartCoroutine(RainCoroutine());
        StartCoroutine(InfectCoroutine());
        StartCoroutine(SpaceshipCoroutine());
        StartCoroutine(EnemiesCoroutine());
        StartCoroutine(RewardAdviceCoroutine());

        //reactivacion de enemigos
        if (AppPlayerPrefs.getValue("Enemies_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1") {
            actions_GUI.showAction(ActionsGUI.ACTION_TYPE.ENEMIES_LOOT);
            AppPlayerPrefs.recordValue("Enemies_enabled", "0", AppPlayerPrefs.PARAM_TYPE.INT);
        }
    }

    IEnumerator RewardAdviceCoroutine() {
        while (true) {
            // Waits a random time between the Params bounds, then offers the reward only when no
            // locking event is running; the offer is hidden again after REWARD_TIME whether or not
            // it was used.
            yield return new WaitForSeconds(Random.Range(Params.REWARD_TIME_MIN, Params.REWARD_TIME_MAX));
            if (b_events_locked == false) {
                ShowRewardAdvice();
                yield return new WaitForSeconds(Params.REWARD_TIME);
                video_reward_advice.SetActive(false);
            }
        }
    }

	/// <summary>
	/// The meteor event holds the lock for about 6 s: alert for 3 s, then the effect, then 3 s more
	/// before zoom is re-enabled and the bonus condition is updated.
	/// </summary>
	IEnumerator MeteoCoroutine() {
        while (true) {
            yield return new WaitForSeconds(Random.Range(Params.METEO_TIME_MIN, Params.METEO_TIME_MAX));
            if (b_events_locked == false) {
                Visor3DActivity.getInstance().setZoomOut();
                b_events_locked = true;
                meteo_advice.SetActive(true);
                yield return new WaitForSeconds(3f);
                meteo.SetActive(true);
                yield return new WaitForSeconds(3f);
                meteo_advice.SetActive(false);
                b_events_locked = false;
                Visor3DActivity.getInstance().b_zoom_enable = true;
                WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus, 4); //fenomenos del espacio
            }
        }
    }

    IEnumerator RainCoroutine() {
        while (true) {
            yield return new WaitForSeconds(Random.Range(Params.RAIN_TIME_MIN, Params.RAIN_TIME_MAX));
            if (b_events_locked == false) {
                // The first rain ever shows a dialog line; Rain_enabled is then set to 1 so the
                // line never repeats.
                if(getNumObject("Rain_enabled") == 0) {
                    TypeTextMessage(Language.Get("rain_descrip", "Arco_dialog"), 2);
                    setNumObject("Rain_enabled", 1);
                }
                Visor3DActivity.getInstance().setZoomOut();
                rain.GetComponent<ParticleSystem>().Play();
                b_events_locked = true;
                rain_advice.SetActive(true);
                yield return new WaitForSeconds(3f);
                rain.SetActive(true);
                // The effect runs for RAIN_TIME_DURATION, and after particles stop it waits 1 s
                // more before the object is hidden and the lock released.
                yield return new WaitForSeconds(Params.RAIN_TIME_DURATION);
                rain.GetComponent<ParticleSystem>().Stop();
                rain_advice.SetActive(false);
                yield return new WaitForSeconds(1f);
                rain.SetActive(false);
                b_events_locked = false;
                Visor3DActivity.getInstance().b_zoom_enable = true;
            }
        }
    }

    IEnumerator EnemiesCoroutine() {
        while (true) {
            yield return new WaitForSeconds(Random.Range(Params.ENEMIES_TIME_MIN, Params.ENEMIES_TIME_MAX));
            // Enemies start only at LEVEL 3 or higher and only while Params.pray_for_enemies is
            // false, besides the usual lock check.
            if (b_events_locked == false && Params.pray_for_enemies == false && getNumObject("LEVEL") >= 3) {
                //persistencia del evento
                AppPlayerPrefs.recordValue("Enemies_enabled", "1", AppPlayerPrefs.PARAM_TYPE.INT);

                SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.enemy_notify, 0, false, 0.1f);

                SoundManagerActivity.getInstance().PlayMusic(SoundManagerActivity.music_enemies, 2.0f, true, 0.1f);

                getInstance().main_GUI.TypeTextMessage(Language.Get("nearby_enemies", "Arco_dialog"), 1);

                b_events_locked = true;
                enemies_manager.IniEnemiesIncursion();
                // Unlike the other events this coroutine never clears the lock itself; it polls
                // each frame until other code sets b_events_locked back to false, then restores
                // the ambient music.
                while (b_events_locked) {
                    yield return new WaitForEndOfFrame();
                }
                SoundManagerActivity.getInstance().PlayMusic(SoundManagerActivity.music_ambient, 0f, true, 0.1f);
            }
        }
    }

    IEnumerator InfectCoroutine() {
        while (true) {
            yield return new WaitForSeconds(Random.Range(Params.INFECT_TIME_MIN, Params.INFECT_TIME_MAX));
            // Infection ignores b_events_locked and depends only on exist_insects; the advice
            // turns on here and SaneField turns it off once no field is infected.
            if (exist_insects) {
                int i_infect = Random.Range(0, 3);
                fields[i_infect].infectField();
                infect_advice.SetActive(true);
            }
        }
    }

    IEnumerator SpaceshipCoroutine() {
        while (true) {
            yield return new WaitForSeconds(Random.Range(Params.SPACESHIP_TIME_MIN, Params.SPACESHIP_TIME_MAX));
            if (b_events_locked == false) {
                // Ship visits need Merchant_enabled equal to 1; otherwise the wait simply
                // restarts.
                if (getInstance().getNumObject("Merchant_enabled") == 1) {
                    Craft_GUI.updateMerchantFilters();
                    SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.spaceship1, 1f, false, 0.2f);
                    b_events_locked = true;
                    spaceship_advice.SetActive(true);
                    shop_GUI.setRandomMerchant();
                    yield return new WaitForSeconds(3f);
                    // b_spaceship keeps landSpaceShip from being called while the ship is already
                    // down.
                    if(!b_spaceship){
                        b_spaceship = true;
                        spaceship_controller.landSpaceShip();
                    }
                    getInstance().main_GUI.TypeTextMessage(Language.Get("visiting", "Arco_dialog"), 2);
                    var ini_time = Time.time;
                    // The ship stays at least SPACESHIP_MERCHANT_TIME seconds, then also waits
                    // until the shop window is closed, so take-off never happens while the player
                    // is buying.
                    while (Time.time - ini_time < Params.SPACESHIP_MERCHANT_TIME) {
                        yield return new WaitForEndOfFrame();
                    }
                    while (shop_GUI.is_visible) {
                        yield return new WaitForEndOfFrame();
                    }

                    b_spaceship = false;
                    SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.spaceship2, 0f, false, 0.2f);
                    yield return new WaitForSeconds(.5f);
                    spaceship_controller.TakeOffSpaceShip();
                    b_events_locked = false;
                }
            }
            else if (getNumObject("Pinion") < 1) {
                addNumObject("Pinion",  1, true);
            }
        }
    }

    /// <summary>
    /// Recomputes the infection alert from scratch: it is hidden first and shown again if any of
    /// the three fields is still infected.
    /// </summary>
    public void SaneField() {
        infect_advice.SetActive(false);
        for (int i = 0; i < fields.Length; i++) {
            if (fields[i].b_infected) {
                infect_advice.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Counts fields in the EMPTY state; together with GetNumUsedFields the two counts always add
    /// up to the three fields.
    /// </summary>
    public int checkEmptyFields() {
        int i_cnt = 0;
        for (int i = 0; i < fields.Length; i++) {
            if (fields[i].field_state == FieldController.FIELD_STATE.EMPTY) {
                i_cnt += 1;
            }
        }
        return i_cnt;
    }


    /// <summary>
    /// int.Parse throws if the stored string is not a whole number, so every key read here must
    /// have been saved as an integer.
    /// </summary>
    public int getNumObject(string key) {
        return int.Parse(AppPlayerPrefs.getValue(key, AppPlayerPrefs.PARAM_TYPE.INT));
    }

    /// <summary>
    /// Writes the value as is, with no clamping or wish updates, unlike addNumObject.
    /// </summary>
    public void setNumObject(string key, int num) {
        //save
        AppPlayerPrefs.recordValue(key, num.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
        resources_manager.UpdateResources(key);
    }


    /// <summary>
    /// Applies key-specific rules first (crystal cap, wish progress, sheep refresh), shows the
    /// change, then stores the new total and returns it.
    /// </summary>
    public int addNumObject(string key, int num = 1, bool b_show_counter = true) {

        if(key == "Crystal") {
            //comprueba capacidad Altar
            int current_crys = getNumObject("Crystal");
            // Crystal is capped by altar level: with level 2 and PM_PER_ALTAR_LV 150, the cap is
            // 300, so 290 + 20 is trimmed to +10.
            if (current_crys + num > int.Parse(AppPlayerPrefs.getValue("build_4_level", AppPlayerPrefs.PARAM_TYPE.INT))* Params.PM_PER_ALTAR_LV) {
                num = (int.Parse(AppPlayerPrefs.getValue("build_4_level", AppPlayerPrefs.PARAM_TYPE.INT))*Params.PM_PER_ALTAR_LV) - current_crys;
            }
            if(num == 0) { //si el ps está a tope, salgo
                return current_crys;
            }
        }

        else if (key == "Coin") {
            // The coin bonus condition is updated whenever the new total would pass 500.
            if(getNumObject("Coin") + num > 500) {
                WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus, 29); //acumular monedas
            }
        }

        else if (key == "Bat_wings") {
            WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 13, num); //alas de murcielago
        }
        else if (key == "Larva") {
            WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 3, num); //larvas
        }
        else if (key == "Insect_wings") {
            WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 8, num); //alas insecto
        }
        else if (key == "Limucus") {
            WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 6, num); //limo
        }
        else if (key == "Poisonous_liquid") {
            WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 10, num); //liquido venenoso
        }
        else if(key == "Sheep") {
            actions_GUI.barn_controller.updateSheeps();
        }

        // The counter receives the value read before this add, along with the amount added.
        if (b_show_counter) {
            main_GUI.showCounter(key, getNumObject(key), num);
        }
        
        int val = 0;
        // Experience is never clamped; every other key is held between 0 and
        // Params.MAX_NUMBER_UNIQUE_OBJECT, so adding 10 to a value near the maximum stores the
        // maximum.
        if (key == "EXP_POINTS") {
            val = getNumObject(key) + num; //sin limite
        }
        else {
            val = Mathf.Clamp(getNumObject(key) + num, 0, Params.MAX_NUMBER_UNIQUE_OBJECT);
        }
        
        //save
        AppPlayerPrefs.recordValue(key, val.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
        resources_manager.UpdateResources(key);


        if (key == "Crystal") {
            main_GUI.updateCharacterStatus();
        }

        return val;
    }

    /// <summary>
    /// Clamps at 0, so removing 5 from 3 stores 0; the counter still shows -5 because it uses the
    /// requested amount.
    /// </summary>
    public int removeNumObject(string key, int num = 1, bool b_show_counter = true) {

        if (b_show_counter) {
            main_GUI.showCounter(key, getNumObject(key), -num);
        }

        int val = Mathf.Clamp(getNumObject(key) - num, 0, Params.MAX_NUMBER_UNIQUE_OBJECT);
        
        //save
        AppPlayerPrefs.recordValue(key, val.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
        resources_manager.UpdateResources(key);

        if (key == "Crystal") {
            main_GUI.updateCharacterStatus();
        }
        else if (key == "Sheep") {
            actions_GUI.barn_controller.updateSheeps();
        }
        else if (key == "Pinion") {
            // Below level 8 the player is never left with zero Pinion: removing the last one
            // immediately adds one back.
            if (getNumObject("LEVEL")<8 && getNumObject("Pinion") < 1) {
                addNumObject("Pinion", 1);
            }
        }

        return val;
    }

    public void showActionGUI(ActionsGUI.ACTION_TYPE action_type) {
        actions_GUI.showAction(action_type);
    }

    public void TypeTextMessage(string message, int emotion = 0, int character = 0) {
        main_GUI.TypeTextMessage(message, emotion, character);
    }

    /// <summary>
    /// Each call shows the gravity object and starts a timer coroutine that hides it again.
    /// </summary>
    public void enableGravity() {
        GravityController.SetActive(true);
        StartCoroutine(disableGravity());
    }

    int gravity_cnt;
    bool b_disabling_gravity;
    /// <summary>
    /// Only the first running coroutine does the countdown; later calls just add 1 to gravity_cnt,
    /// so two calls close together keep gravity on for about 3 s instead of 1.5 s.
    /// </summary>
    IEnumerator disableGravity() {
       
        if(b_disabling_gravity == false) {
            gravity_cnt = 1;
            b_disabling_gravity = true;
            while(gravity_cnt != 0) {
                yield return new WaitForSeconds(1.5f);
                gravity_cnt -= 1;
            }
            GravityController.SetActive(false);
            b_disabling_gravity = false;
        }
        else {
            gravity_cnt += 1;
        }
    }

    public void showLevelUp() {
        main_GUI.updateCharacterStatus();
        LevelUp_GUI.show();
        // Max PV is recalculated before the cure so the large heal fills up to the new maximum.
        actions_manager.character_movement.calculateMaxPV();
        actions_manager.character_movement.cureCharacter(10000); //full cura
    }

    public void updateExpBar() {
        main_GUI.updateExp();
    }

    int id_fade_1;
    int id_fade_2;
 
	/// <summary>
	/// Both tweens are cancelled first so that an unfinished fade-out cannot fight the new fade-in;
	/// the overlay then blocks input until Unblock runs.
	/// </summary>
	public void fade(float delay = 0f) {
        LeanTween.cancel(id_fade_1);
        LeanTween.cancel(id_fade_2);
        id_fade_1 = LeanTween.value(FadeGUI, alphaAnim, 0f, 1f, 0.5f).id;
        FadeGUI.GetComponent<Image>().enabled = true;
        FadeGUI.GetComponent<CanvasGroup>().interactable = true;
        FadeGUI.GetComponent<CanvasGroup>().blocksRaycasts = true;
        StartCoroutine(Unblock(0.7f));
    }

    IEnumerator Unblock(float delay) {
        // With the 0.7 s passed by fade this waits 1.2 s, then fades the overlay out over 0.5 s
        // and lets clicks through again.
        yield return new WaitForSeconds(delay+0.5f);
        id_fade_2 = LeanTween.value(FadeGUI, alphaAnim, 1f, 0f, 0.5f).id;
        FadeGUI.GetComponent<CanvasGroup>().interactable = false;
        FadeGUI.GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    /// <summary>
    /// LeanTween callback that changes only the alpha and keeps the image's current RGB.
    /// </summary>
    void alphaAnim(float val) {
        FadeGUI.GetComponent<Image>().color = new Color(FadeGUI.GetComponent<Image>().color.r, FadeGUI.GetComponent<Image>().color.g, FadeGUI.GetComponent<Image>().color.b, val);
    }

    /// <summary>
    /// Saves the current Unix seconds so the next Awake can compute last_ini_seconds;
    /// OnApplicationPause below saves the same value when the app is paused.
    /// </summary>
    void OnApplicationQuit() {
        //save tiempo de ultima conexion
        int i_sec_time = (int)System.DateTime.UtcNow.Subtract( new System.DateTime(1970,1,1) ).TotalSeconds;
        AppPlayerPrefs.recordValue("last_ini_time", i_sec_time.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
    }

    void OnApplicationPause(bool b_pause) {
        if (b_pause) {
            //save tiempo de ultima conexion
            int i_sec_time = (int)System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1)).TotalSeconds;
            AppPlayerPrefs.recordValue("last_ini_time", i_sec_time.ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
        }
    }
    IEnumerator waitForResetScene() {
        yield return new WaitForEndOfFrame();
        if(GameObject.Find("/CanvasTitle")) Destroy(GameObject.Find("/CanvasTitle"));
        Application.LoadLevel("LoadingScene");
    }

    public int GetNumUsedFields() {
        int i_cnt = 0;
        for (int i = 0; i < fields.Length; i++) {
            if (fields[i].field_state != FieldController.FIELD_STATE.EMPTY) {
                i_cnt += 1;
            }
        }
        return i_cnt;
    }

    /// <summary>
    /// Only the first enable of a recipe stores the flag, shows the notification and sends the
    /// analytics event; later calls do nothing.
    /// </summary>
    public void enableCraftRecipe(string key) {
        if (AppPlayerPrefs.getValue(key + "_enabled", AppPlayerPrefs.PARAM_TYPE.INT) != "1") {
            AppPlayerPrefs.recordValue(key + "_enabled", "1", AppPlayerPrefs.PARAM_TYPE.INT);
            recipy_notify_controller.showNotify(key);
            Analytics.GetInstance().SendEvent("New recipe", key);
        }
    }

    public bool checkCraftRecipe(string key) {
        if(int.Parse(AppPlayerPrefs.getValue(key + "_enabled", AppPlayerPrefs.PARAM_TYPE.INT)) == 1) {
            return true;
        }
        return false;
    }

    public void showFieldFirstAdvice() {
        // Marks field 0 with the tool sprite at index 2 of main_GUI.tool_sprites and a coloured
        // border.
        fields[0].icon.sprite = main_GUI.tool_sprites[2];
        fields[0].icon.gameObject.SetActive(true);
        fields[0].border.color = new Color32(51,233,180,255);
        fields[0].border.GetComponent<Image>().enabled = true;
    }

    /// <summary>
    /// Only type 1 registers HandleShowResult, so only that call can grant the reward shown in the
    /// advice panel.
    /// </summary>
    public void ShowRewardedAd(int type = 0){
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions();
            if (type == 1) {
                options = new ShowOptions { resultCallback = HandleShowResult };
            }
            Advertisement.Show("rewardedVideo", options);
            Analytics.GetInstance().SendEvent("Monetization", "show_video");
        }
    }

    public void ShowRewardAdvice() {
        // The offer is built only when the panel is not already shown and an ad is ready, so a
        // visible offer keeps its reward.
        if (video_reward_advice.activeSelf == false && Advertisement.IsReady("rewardedVideo")) {
            int i_reward = 0;
            string res = string.Empty;

            // Random.Range with ints excludes the upper bound, giving 0..9: 9 gives Gold_Stone x2,
            // 8 Silver_Stone x2, 6-7 Metal x5, 3-5 Wood x10 and 0-2 Stone x15; with no Wood, rand
            // is forced to 3, so the offer is Wood.
            var rand = Random.Range(0, 10);
            if(getNumObject("Wood") == 0) {
                rand = 3;
            }
            if (rand > 8) {
                res = "Gold_Stone";
                i_reward = 2;
            }
            else if (rand > 7) {
                res = "Silver_Stone";
                i_reward = 2;
            }
            else if (rand > 5) {
                res = "Metal";
                i_reward = 5;
            }
            else if (rand > 2) {
                res = "Wood";
                i_reward = 10;
            }
            else {
                res = "Stone";
                i_reward = 15;

                // When more than 100 Stone is already held, the stone offer turns into 3
                // Silver_Stone or Gold_Stone, each with equal chance.
                if(getNumObject("Stone")>100) {
                    if(Random.Range(0, 2) == 0) {
                        res = "Silver_Stone";
                    }
                    else {
                        res = "Gold_Stone";
                    }
                    i_reward = 3;
                }
            }

            // The panel itself stores the reward: child 1 holds the icon and child 3 holds the
            // "+N" amount, which HandleShowResult reads back later.
            video_reward_advice.transform.GetChild(1).GetComponent<Image>().sprite = main_GUI.getIcon(res);
            video_reward_advice.transform.GetChild(3).GetComponent<Text>().text = "+" + i_reward.ToString();
            video_reward_advice.transform.GetChild(4).GetChild(1).GetComponent<Text>().text = Language.Get("free", "General");
            video_reward_advice.SetActive(true);
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                // The icon sprite's name is used as the resource key and the "+N" text is parsed
                // as the amount, so getIcon must return a sprite named exactly like the key.
                addNumObject(video_reward_advice.transform.GetChild(1).GetComponent<Image>().sprite.name, int.Parse(video_reward_advice.transform.GetChild(3).GetComponent<Text>().text.Replace("+", string.Empty)));
                video_reward_advice.SetActive(false);
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
