/*
 * Holds the game's tunable constants as mutable statics, plus helpers for experience, levels and
 * time text. Event intervals are divided by their acceleration factors once, when the class is
 * first initialized, and pray later changes the rain and meteor factors and recomputes only those
 * four intervals. Level and experience follow one curve: level n starts at 100 times 1.5 to the
 * power n minus 1 points. Experience and level are stored through MainActivity under the keys
 * EXP_POINTS and LEVEL.
 */
using UnityEngine;
using System;

public static class Params
{
    /// <summary>
    /// Divisor for the infect, reward, spaceship and enemy intervals; nothing in this class changes
    /// it, so those intervals keep their initial values.
    /// </summary>
    static float aceleration = 1f;
    public enum TAG { None, character };

    /// <summary>
    /// Rain and meteor divisors; pray sets one of them to 2, halving that event's minimum and
    /// maximum interval.
    /// </summary>
    static float aceleration_rain = 1f;
    static float aceleration_meteo = 1f;
    public static bool pray_for_enemies = false;
    public static float PLANET_RADIUS = 20f;
    public static float PLANET_SCALE = 0.32f;

    //Action Times in secs
    public static float CUT_TREE_TIME = 15f;
    public static float BREAK_ROCK_TIME = 15f;
    public static float CROP_ACTION_TIME = 15f;
    public static float BUILD_ACTION_TIME = 30f;
    public static float FIELD_GROWING_TIME1 = 120f;
    public static float FIELD_GROWING_TIME2 = 300f;
    public static float FIELD_GROWING_TIME3 = 1800f;
    public static float FIELD_GROWING_TIME4 = 3600f;
    public static float TREE_GROWING_TIME = 60f;
    public static float PINE_GROWING_TO_ADULT_TIME = 120f;
    public static float ENCINE_GROWING_TO_ADULT_TIME = 200f;
    public static float CHERRY_TREE_GROWING_TO_ADULT_TIME = 300f;
    public static float BUST_GROWING_TO_ADULT_TIME = 60f;
    public static float MUSHROOM_TIME_MIN = 60f;
    public static float MUSHROOM_TIME_MAX = 300f;
    public static float MINE_TIME = 3 * 60 * 60; // 3h
    public static float BARN_TIME = 2 * 60 * 60; // 2h
    public static float TREE_FRUIT_TIME = 10 * 60; // 10min
    public static float WATER_POWER_TIME = 5; // 5s
    public static int PM_PER_ALTAR_LV = 150;

    //Events Times in secs
    public static float METEO_TIME_MIN = 90f / aceleration_meteo;
    public static float METEO_TIME_MAX = 300f / aceleration_meteo;
    public static float INFECT_TIME_MIN = 120f / aceleration;
    public static float INFECT_TIME_MAX = 600f / aceleration;
    public static float REWARD_TIME_MIN = 300f / aceleration;
    public static float REWARD_TIME_MAX = 600f / aceleration;
    public static float REWARD_TIME = 30f / aceleration;
    public static float SPACESHIP_TIME_MIN = 120f / aceleration;
    public static float SPACESHIP_TIME_MAX = 600f / aceleration;
    public static float SPACESHIP_MERCHANT_TIME = 120f / aceleration;
    public static float ENEMIES_TIME_MIN = 120f / aceleration;
    public static float ENEMIES_TIME_MAX = 600f / aceleration;
    public static float RAIN_TIME_MIN = 90f / aceleration_rain;
    public static float RAIN_TIME_MAX = 300f / aceleration_rain;
    public static float RAIN_TIME_DURATION = 10f;

    //Orders Times in secs
    public static float ORDER_TIME_FOR_DISH = 3 * 60 * 60 + 15 * 60;
    public static int ORDER_COINS_REWARD = 150;

    //Plannet Options
    public static int MAX_NUMBER_TREES = 80;
    public static int MAX_NUMBER_FLOWERS = 80;
    public static int TREES_WELL_RELATION = 20;
    public static int MAX_NUMBER_BUILDS = 50;
    public static int MAX_NUMBER_UNIQUE_OBJECT = 9999;

    //Pickables time to live
    public static float PICKABLE_LIFE_TIME = 20f; // 20s

    //Animal Incursion Event
    public static float ANIMAL_INCURSION_TIME = 3 * 60; // 180s

    //Spaceship contamination
    public static float POISONED_STATE_TIME = 30f; // 30s

    //Effects
    public static float GIANT_STATE_TIME = 20f; // 20s
    public static float INVISIBLE_STATE_TIME = 40f; // 40s

    public static void increaseExp(int num_points)
    {
        // Experience stops counting at level 30; a player at or above it is pinned to exactly 30.
        if (MainActivity.getInstance().getNumObject("LEVEL") < 30)
        {
            MainActivity.getInstance().addNumObject("EXP_POINTS", num_points, false);
            // Level is recomputed from total experience, so one large gain can skip several levels
            // while showing the level-up only once.
            if (MainActivity.getInstance().getNumObject("LEVEL") != calculateLevel())
            {
                MainActivity.getInstance().setNumObject("LEVEL", calculateLevel());
                MainActivity.getInstance().showLevelUp();
            }
            MainActivity.getInstance().updateExpBar();
        }
        else
        {
            MainActivity.getInstance().setNumObject("LEVEL", 30);
        }

        Debug.Log("Experiencia " + MainActivity.getInstance().getNumObject("EXP_POINTS"));
    }

    public static int calculateLevel()
     {
         // Inverse of calculateExp: 1 plus log base 1.5 of experience over 100, truncated. For 300
         // points, log base 1.5 of 3 is about 2.71, so the level is int(3.71) = 3; 224 points
         // gives int(2.997) = 2.
         return (int) (1 + (Mathf.Log(MainActivity.getInstance().getNumObject("EXP_POINTS") / 100f)
             * (1/Mathf.Log(1.5f))));
     }

     public static int calculateExp(int level)
     {
         // Points at which a level starts: level 3 needs 1.5 squared times 100 = 225, and level 1
         // needs 100.
         return (int) (Mathf.Pow(1.5f, level - 1) * 100);
     }

    public static string getTime(float seconds)
    {
        float mins = seconds / 60;
        float horas = mins / 60;
        seconds = seconds % 60;
        float minutes = mins % 60;

        // Hours appear only past 60 whole minutes: 3900 s is 65 min and shows 1h 5m, while 3600 s
        // shows 60m 0s, and 90 s shows 1m 30s.
        if (((int)mins) > 60)
            return String.Format("{0}h {1}m", (int)horas, (int)minutes);
        if (((int)mins)> 0)
            return String.Format("{0}m {1}s", (int)mins, (int)seconds);
        return String.Format("{0}s", (int)seconds);
    }

    public static void reduceTimes()
    {
        // Sets the four action durations to 2 s; the earlier values are not kept.
        CUT_TREE_TIME = 2f;
        BREAK_ROCK_TIME = 2f;
        CROP_ACTION_TIME = 2f;
        BUILD_ACTION_TIME = 2f;
    }

    //Colores
    public static Color32 color_enable = new Color32(165, 165, 165, 255);
    public static Color32 color_disable = new Color32(255, 109, 109, 255);

    public static int CRAFTING_ACTION_EXP = 5;
    public static int PLANT_TREE_ACTION = 10;
    public static int CROP_FIELD_ACTION = 10;
    public static int BUILDING_ACTION_EXP = 50;

   
    /// <summary>
    /// Every call clears all three effects first, so at most one prayer holds. Ids other than 1 to
    /// 3 only clear them. The rain and meteor times are then worked out again.
    /// </summary>
    public static void pray(int id_pray)
    {
        aceleration_meteo = 1f;
        aceleration_rain = 1f;
        pray_for_enemies = false;
        if (id_pray == 1)
            aceleration_rain = 2f;
        else if (id_pray == 2)
            aceleration_meteo = 2f;
        else if (id_pray == 3)
            pray_for_enemies = true;
        // Static initializers ran only once, so the intervals must be recomputed here for the new
        // divisors to take effect.
        METEO_TIME_MIN = 90f / aceleration_meteo;
        METEO_TIME_MAX = 300f / aceleration_meteo;
        RAIN_TIME_MIN = 90f / aceleration_rain;
        RAIN_TIME_MAX = 300f / aceleration_rain;
    }
}
