/*
 * Keeps four persistent wish sequences, one list per type, each with a current index and a
 * progress counter saved under "type{i}_current_wish" and "type{i}_current_wish_counter".
 * getInstance creates the single component, whose Awake builds the lists, reloads both saved
 * values per type and runs checkPreviousWishes to credit conditions already met. updateCondition
 * counts only toward the current wish of a type and calls WishAccomplish once the counter reaches
 * that wish's n_objective. Completing a wish only signals it; nextWish must be called to advance
 * the index and reset the counter.
 */
using System.Collections.Generic;
using UnityEngine;

public class WishActivity : Activity
{
    /// <summary>
    /// Shared instance; it stays null until the first getInstance call.
    /// </summary>
    protected static WishActivity _instance;

    /// <summary>
    /// Indexed by type 0 to 3. Each list holds that type's wishes in the order they are worked
    /// through.
    /// </summary>
    public List<Wish>[] wishes = new List<Wish>[4];
    /// <summary>
    /// Per type, the index into wishes[type] of the wish being worked on.
    /// </summary>
    public int[] types_current_wish = new int[4];
    /// <summary>
    /// Per type, the progress toward the current wish; nextWish resets it to 0.
    /// </summary>
    public int[] types_current_wish_counter = new int[4];

    //----------------------------------------
    // Singleton
    //----------------------------------------
    public static WishActivity getInstance()
    {
        if (_instance == null)
        {
            // AddComponent runs Awake before returning, so the lists are built, saved progress is
            // loaded and checkPreviousWishes has run before _instance is set and the activity is
            // registered.
            _instance = new GameObject("WishActivity").AddComponent<WishActivity>();
            // Registration and addActivityToExceptionList run only on first creation, since later
            // calls find _instance set.
            ActivityManager.getInstance().register(_instance);
            moveToActivitiesGroup(_instance);
            ActivityManager.getInstance().addActivityToExceptionList(_instance);
        }

        return _instance;
    }

    //----------------------------------------
    // Methods from Activity
    //----------------------------------------

    public override bool init()
    {
        // Already open or opening counts as success, so repeat calls return true without changing
        // state.
        if (_state == State.OPENED || _state == State.OPENING)
            return true;

        setState = State.OPENED;
        return true;
    }

    public override bool finish()
    {
        // Already closed or closing returns true without changing state.
        if (_state == State.CLOSED || _state == State.CLOSING)
        {
            return true;
        }

        setState = State.CLOSED;
        return true;
    }

    /// <summary>
    /// The wish lists must exist before the saved progress is read, because checkPreviousWishes
    /// ends up indexing wishes[type][current]. Built on creation, since the first updateCondition
    /// can come in the same frame as getInstance().
    /// </summary>
    void Awake()
    {
        defineWishes();

        //RECORDS DE TODOS LOS WISHES
        for (int i = 0; i < 4; i++)
        {
            // int.Parse requires the stored text to be an integer string; any other value throws
            // here and stops the load for this type and the later ones.
            types_current_wish[i] = int.Parse(AppPlayerPrefs.getValue("type" + i + "_current_wish", AppPlayerPrefs.PARAM_TYPE.INT));
            types_current_wish_counter[i] = int.Parse(AppPlayerPrefs.getValue("type" + i + "_current_wish_counter", AppPlayerPrefs.PARAM_TYPE.INT));
            // Runs only after both values are restored, because its checks branch on the restored
            // index and add to the restored counter.
            checkPreviousWishes(i);
        }
    }

    /// <summary>
    /// Builds the four fixed lists in memory only. Nothing here is saved, so entry order alone
    /// gives the stored indices their meaning.
    /// </summary>
    void defineWishes()
    {

        wishes[0] = new List<Wish>();

            // Count is read before Add, so each entry's first argument equals its list position:
            // this "Hammer" gets 0, "Torch" gets 1. Inserting or removing an entry shifts every
            // later index, moving saved progress onto a different wish and misaligning the
            // index-based branches in checkPreviousWishes.
            Wish wish = new Wish(wishes[0].Count, "Hammer", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Torch", 1, "Crystal"); wishes[0].Add(wish);

            wish = new Wish(wishes[0].Count, "Axe", 1, "Crystal"); wishes[0].Add(wish);

            wish = new Wish(wishes[0].Count, "Hammer", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Hammer", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Fishing_Rod", 1, "Crystal"); wishes[0].Add(wish);

            wish = new Wish(wishes[0].Count, "Hoe", 1, "Crystal"); wishes[0].Add(wish);

            wish = new Wish(wishes[0].Count, "Hammer", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Hammer", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Hammer", 1, "Crystal"); wishes[0].Add(wish);

            wish = new Wish(wishes[0].Count, "Staff", 1, "Crystal"); wishes[0].Add(wish);

            wish = new Wish(wishes[0].Count, "Axe", 1, "Crystal"); wishes[0].Add(wish);

            wish = new Wish(wishes[0].Count, "Hammer", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Torch", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Hammer", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Fishing_Rod", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Crystal_bottle", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Staff", 1, "Crystal"); wishes[0].Add(wish);

            wish = new Wish(wishes[0].Count, "Oil", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Bread", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Fabric", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Hammer", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Cheese", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Axe", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Dessert", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Hammer", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Hoe", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Health_potion", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Soup", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Silver", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Sandwitch", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Poisonous_potion", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Fishing_Rod", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Cake", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Invisibility_potion", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Gold", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Dish", 1, "Crystal"); wishes[0].Add(wish);
            wish = new Wish(wishes[0].Count, "Gulliver_potion", 1, "Crystal"); wishes[0].Add(wish);

        //---------------

        wishes[1] = new List<Wish>();

            // Indices 5, 10, 17, 22, 25, 29 and 33 of this type-1 list have saved-state checks in
            // checkPreviousWishes, so their positions must stay fixed.
            wish = new Wish(wishes[1].Count, "Hoe", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Wood", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Arco", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Silver_Stone", 5, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Crystal", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Arco", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Hoe", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Berry", 10, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Carrot", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "electro", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Arco", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Bucket", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Fish", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Arco", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Gold_Stone", 5, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Bread", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Merchant2_little", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Arco", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "fire", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Cheese", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Merchant3_little", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Milk", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Arco", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Stone", 30, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Sandwitch", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Desserts", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Hoe", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Merchant1_little", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Cake", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Coin", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Soup", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Gulliver_potion", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Coin", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Health", 1, "Crystal"); wishes[1].Add(wish);
            wish = new Wish(wishes[1].Count, "Invisibility_potion", 1, "Crystal"); wishes[1].Add(wish);

        //---------------

        wishes[2] = new List<Wish>();

            // checkPreviousWishes has no branch for type 2, so progress here comes only from
            // updateCondition calls.
            wish = new Wish(wishes[2].Count, "Wheat", 1, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Pinion", 5, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Carrot", 1, "Crystal"); wishes[2].Add(wish);

            wish = new Wish(wishes[2].Count, "Wood", 20, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Champignon", 1, "Crystal"); wishes[2].Add(wish);

            wish = new Wish(wishes[2].Count, "Stone", 20, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Pinion", 10, "Crystal"); wishes[2].Add(wish);

            wish = new Wish(wishes[2].Count, "Crystal", 1, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Acorn", 5, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Wheat", 3, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Wood", 30, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Berry", 5, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Gabbage", 1, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Berry", 5, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Corn", 1, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Stone", 30, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Mushroom", 3, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Pinion", 30, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Cotton", 1, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Crystal", 10, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Gabbage", 3, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Acorn", 10, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Stone", 50, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Sunflower", 1, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Watermelon", 1, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Wood", 50, "Crystal"); wishes[2].Add(wish);
            wish = new Wish(wishes[2].Count, "Pumpkin", 1, "Crystal"); wishes[2].Add(wish);

        //---------------

        wishes[3] = new List<Wish>();

            // Type 3 likewise has no saved-state check in checkPreviousWishes.
            wish = new Wish(wishes[3].Count, "Limucus", 1, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "Sword", 10, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "Bat_wings", 1, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "Larva", 5, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "Sword", 15, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "Larva", 1, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "Limucus", 5, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "fire", 1, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "Insect_wings", 5, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "Sword", 1, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "Poisonous_liquid", 5, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "Sword", 20, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "fire", 1, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "Bat_wings", 5, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "Sword", 1, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "Frog", 3, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "Sword", 1, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "Sword", 30, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "Bucket", 1, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "ice", 1, "Crystal"); wishes[3].Add(wish);
            wish = new Wish(wishes[3].Count, "Sword", 1, "Crystal"); wishes[3].Add(wish);
    }

    /// <summary>
    /// Calls for any wish other than the current one of _type are ignored. With
    /// types_current_wish[1] at 23 and counter 0, three calls of updateCondition(1, 23, 10) raise
    /// the counter to 10, 20 and 30, saving each and running checkWish after each. The counter has
    /// no cap.
    /// </summary>
    public void updateCondition(int _type, int _id_wish, int num_elements = 1)
    {
        if (types_current_wish[_type] == _id_wish)
        {
            types_current_wish_counter[_type] += num_elements;
            // Saved on every call so progress survives a restart; the index itself is saved only
            // by nextWish.
            AppPlayerPrefs.recordValue("type" + _type + "_current_wish_counter", types_current_wish_counter[_type].ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
            if (checkWish(_type))
            {
                // Also runs again on every further qualifying call once the counter is at or past
                // the objective, until nextWish moves on.
                WishAccomplish(_type);
            }
        }
    }

    bool checkWish(int _type)
    {
        // Reads the current entry, so types_current_wish[_type] must be below wishes[_type].Count
        // when this runs.
        if (types_current_wish_counter[_type] >= wishes[_type][types_current_wish[_type]].n_objective)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only signals completion: shows the wish star, plays the bell and, while getNumObject("Wish")
    /// is 5 or less, shows the tutorial hand. The index and counter are left unchanged.
    /// </summary>
    void WishAccomplish(int _type)
    {
        Debug.Log("Deseo cumplido");
        MainActivity.getInstance().main_GUI.wish_star.SetActive(true);
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.bell);

        if(MainActivity.getInstance().getNumObject("Wish") <= 5) 
        {
            MainActivity.getInstance().main_GUI.tuto_wish_hand.SetActive(true);
        }
        
    }

    /// <summary>
    /// Moves the type to its next wish, saves the new index and a zero counter, then rechecks saved
    /// state so a wish already met is credited at once. For example, type 0 at index 3 moves to 4,
    /// and the build_0_level branch below runs.
    /// </summary>
    public void nextWish(int _type)
    {
        types_current_wish[_type] += 1;
        // Reset before saving so a restart does not carry the finished wish's progress into the
        // new one.
        types_current_wish_counter[_type] = 0;
        AppPlayerPrefs.recordValue("type" + _type + "_current_wish", types_current_wish[_type].ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
        AppPlayerPrefs.recordValue("type" + _type + "_current_wish_counter", "0", AppPlayerPrefs.PARAM_TYPE.INT);

        // The index is still stored when it passes the end of the list (39 entries for type 0, 35
        // for type 1, 27 for type 2, 21 for type 3); only a log line marks it.
        if (types_current_wish[_type] >= wishes[_type].Count)
        {
            Debug.Log("TODOS LOS RETOS DE " + _type + " SUPERADOS");
        }
        // Its updateCondition may complete the new wish in this same call.
        checkPreviousWishes(_type);
    }

    /// <summary>
    /// Credits conditions already met in saved values, for the current wish of _type only. Each hit
    /// calls updateCondition with the default count of 1, which can complete the wish. Indices
    /// without a branch do nothing, as do types 2 and 3.
    /// </summary>
    void checkPreviousWishes(int _type)
    {
        if (_type == 0) //Customers wishes
        {
            if (types_current_wish[_type] == 0)
            {
                // Two kinds of test follow. A string compare against "0" passes for any stored
                // text other than exactly that, while the int.Parse tests need an integer string
                // and pass only above the given level.
                if (AppPlayerPrefs.getValue("Hammer_level", AppPlayerPrefs.PARAM_TYPE.INT) != "0")
                {
                    // Passes the current index as _id_wish, so the match test inside
                    // updateCondition always holds here.
                    updateCondition(_type, types_current_wish[_type]);
                }
            } else if (types_current_wish[_type] == 1)
            {
                if (AppPlayerPrefs.getValue("Torch_level", AppPlayerPrefs.PARAM_TYPE.INT) != "0")
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }
            else if (types_current_wish[_type] == 2)
            {
                if (AppPlayerPrefs.getValue("Axe_level", AppPlayerPrefs.PARAM_TYPE.INT) != "0")
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }
            else if (types_current_wish[_type] == 4)
            {
                // Index 4 passes when build_0_level is 2 or more; index 14 needs 3 or more and
                // index 25 needs 4 or more.
                if (int.Parse(AppPlayerPrefs.getValue("build_0_level", AppPlayerPrefs.PARAM_TYPE.INT)) > 1)
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }
            else if (types_current_wish[_type] == 5)
            {
                if (AppPlayerPrefs.getValue("Fishing_Rod_level", AppPlayerPrefs.PARAM_TYPE.INT) != "0")
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }
            else if (types_current_wish[_type] == 6)
            {
                // Index 6 passes at Hoe_level 2 or more; index 26 needs 4 or more.
                if (int.Parse(AppPlayerPrefs.getValue("Hoe_level", AppPlayerPrefs.PARAM_TYPE.INT)) > 1)
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }
            else if (types_current_wish[_type] == 8)
            {
                // Later indices re-check tools already checked earlier, at higher levels: Hammer
                // above 1 here, Axe above 1 at 11 and above 2 at 23, Torch, Fishing_Rod and Staff
                // above 1 at 13, 15 and 17, and Fishing_Rod above 2 at 32.
                if (int.Parse(AppPlayerPrefs.getValue("Hammer_level", AppPlayerPrefs.PARAM_TYPE.INT)) > 1)
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }
            else if (types_current_wish[_type] == 9)
            {
                // All three building levels must be exactly 4; any other value, higher ones
                // included, leaves index 9 uncredited.
                if ((int.Parse(AppPlayerPrefs.getValue("build_1_level", AppPlayerPrefs.PARAM_TYPE.INT)) == 4)
                    && (int.Parse(AppPlayerPrefs.getValue("build_2_level", AppPlayerPrefs.PARAM_TYPE.INT)) == 4)
                    && (int.Parse(AppPlayerPrefs.getValue("build_3_level", AppPlayerPrefs.PARAM_TYPE.INT)) == 4))
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }
            else if (types_current_wish[_type] == 10)
            {
                if (AppPlayerPrefs.getValue("Staff_level", AppPlayerPrefs.PARAM_TYPE.INT) != "0")
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }
            else if (types_current_wish[_type] == 11)
            {
                if (int.Parse(AppPlayerPrefs.getValue("Axe_level", AppPlayerPrefs.PARAM_TYPE.INT)) > 1)
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }
            else if (types_current_wish[_type] == 13)
            {
                if (int.Parse(AppPlayerPrefs.getValue("Torch_level", AppPlayerPrefs.PARAM_TYPE.INT)) > 1)
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }
            else if (types_current_wish[_type] == 14)
            {
                if (int.Parse(AppPlayerPrefs.getValue("build_0_level", AppPlayerPrefs.PARAM_TYPE.INT)) > 2)
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }
            else if (types_current_wish[_type] == 15)
            {
                if (int.Parse(AppPlayerPrefs.getValue("Fishing_Rod_level", AppPlayerPrefs.PARAM_TYPE.INT)) > 1)
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }
            else if (types_current_wish[_type] == 17)
            {
                if (int.Parse(AppPlayerPrefs.getValue("Staff_level", AppPlayerPrefs.PARAM_TYPE.INT)) > 1)
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }
            else if (types_current_wish[_type] == 21)
            {
                // Index 21 is the only branch that reads build_4_level, and it passes at 2 or
                // more.
                if (int.Parse(AppPlayerPrefs.getValue("build_4_level", AppPlayerPrefs.PARAM_TYPE.INT)) > 1)
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }
            else if (types_current_wish[_type] == 23)
            {
                if (int.Parse(AppPlayerPrefs.getValue("Axe_level", AppPlayerPrefs.PARAM_TYPE.INT)) > 2)
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }
            else if (types_current_wish[_type] == 25)
            {
                if (int.Parse(AppPlayerPrefs.getValue("build_0_level", AppPlayerPrefs.PARAM_TYPE.INT)) > 3)
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }
            else if (types_current_wish[_type] == 26)
            {
                if (int.Parse(AppPlayerPrefs.getValue("Hoe_level", AppPlayerPrefs.PARAM_TYPE.INT)) > 3)
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }
            else if (types_current_wish[_type] == 32)
            {
                if (int.Parse(AppPlayerPrefs.getValue("Fishing_Rod_level", AppPlayerPrefs.PARAM_TYPE.INT)) > 2)
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }

           
        }

        if (_type == 1) //Arco wishes
        {
            

            
            // These four indices share one test, a LEVEL count of at least 30; each is an "Arco"
            // entry in the type-1 list.
            if (types_current_wish[_type] == 5 || types_current_wish[_type] == 10 || types_current_wish[_type] == 17 || types_current_wish[_type] == 22)
            {
                if (MainActivity.getInstance().getNumObject("LEVEL") >= 30)
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }

            // Not chained to the tests above or below, but the indices differ, so at most one
            // branch fires per call.
            if (types_current_wish[_type] == 25)
            {
                // Both flags must be exactly "1".
                if (AppPlayerPrefs.getValue("Desserts_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1" && AppPlayerPrefs.getValue("Dishes_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1")
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }


            if (types_current_wish[_type] == 29)
            {
                // A Coin count of 500 or more credits the wish once, with count 1, not by the
                // number of coins.
                if (MainActivity.getInstance().getNumObject("Coin") >= 500)
                {
                    updateCondition(_type, types_current_wish[_type]);
                }
            }
            else if (types_current_wish[_type] == 33)
            {
                // Any one of the four potion flags set to "1" is enough.
                if (AppPlayerPrefs.getValue("Health_potion_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1" ||
                  AppPlayerPrefs.getValue("Poisonous_potion_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1" ||
                  AppPlayerPrefs.getValue("Gulliver_potion_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1" ||
                  AppPlayerPrefs.getValue("Invisibility_potion_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1")
                {
                    updateCondition(_type, types_current_wish[_type]);
                }

            }

        }
    }

}
