/*
 * Starts and tracks enemy incursions. IniEnemiesIncursion builds a pool of enemy types unlocked by
 * the player's LEVEL count, spawns a random number of enemies of one type, or above level 12
 * sometimes two, with random levels, and shows a counter. Enemies report back through
 * EnemyDestroyed, which updates the counter and Wish encounter conditions and, once the list is
 * empty, hides the advice, unlocks events and records Enemies_enabled as 0. DestroyAllEnemies ends
 * an incursion at once through the same path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class EnemiesManager : MonoBehaviour
{

    public Text Enemy_counter;
    public GameObject Enemy_advice;
    /// <summary>
    /// SpawnRandomEnemy adds to this list and EnemyDestroyed removes from it, so it holds the
    /// enemies still alive.
    /// </summary>
    public List<EnemyController> enemies_controllers = new List<EnemyController>();
    void Start()
    {

    }

    public void IniEnemiesIncursion()
    {
        // Earlier entries are only forgotten here, not destroyed.
        enemies_controllers.Clear();

        List<EnemyController.ENEMY_TYPE> possible_enemies = new List<EnemyController.ENEMY_TYPE>();
       

        int level_effect = MainActivity.getInstance().getNumObject("LEVEL");
        // LYME is always present, so the random pick below never meets an empty pool. Unlocks are
        // checked by threshold, not in list order: at level 9 the pool is LYME, BAT,
        // POISON_FLOWER, CARNIVOROUS_PLANT, JAGGY_MUSHROOM and BUG, plus SNOW_MONSTER at
        // Christmas.
        possible_enemies.Add(EnemyController.ENEMY_TYPE.LYME);
        if (level_effect >= 3)
        {
                possible_enemies.Add(EnemyController.ENEMY_TYPE.BAT);
        }
            
        if (level_effect >= 7)
        {
                possible_enemies.Add(EnemyController.ENEMY_TYPE.POISON_FLOWER);
        }
            
        if (level_effect >= 9)
        {
                possible_enemies.Add(EnemyController.ENEMY_TYPE.CARNIVOROUS_PLANT);
        }
            
        if (level_effect >= 5)
        {
                possible_enemies.Add(EnemyController.ENEMY_TYPE.JAGGY_MUSHROOM);
        }
            
        if (level_effect >= 6)
        {
                possible_enemies.Add(EnemyController.ENEMY_TYPE.BUG);
        }

        if (level_effect >= 9 && MainActivity.getInstance().b_christmas)
        {
            possible_enemies.Add(EnemyController.ENEMY_TYPE.SNOW_MONSTER);
        }

        if (level_effect >= 10)
        {
            possible_enemies.Add(EnemyController.ENEMY_TYPE.GIANT_BEE);
        }

        if (level_effect >= 14)
        {
            possible_enemies.Add(EnemyController.ENEMY_TYPE.VENOM_SPIDER);
        }

        if (level_effect >= 12)
        {
            possible_enemies.Add(EnemyController.ENEMY_TYPE.FIRE_DEMON);
        }

        if (level_effect >= 13)
        {
            possible_enemies.Add(EnemyController.ENEMY_TYPE.LOOTER_TROLL);
        }

        



        // 1 + LEVEL / 5 with integer division, capped at 4: LEVEL 12 gives 3, and LEVEL 15 or more
        // gives 4.
        int max_level = Mathf.Clamp(1 + MainActivity.getInstance().getNumObject("LEVEL") / 5, 0, 4);

        // Integer Range excludes the upper bound: below LEVEL 6 this is always 3, and LEVEL 12
        // gives 3 to 5.
        int number = Random.Range(3, 4 + MainActivity.getInstance().getNumObject("LEVEL") / 6);


        // From LEVEL 13, half the time the horde is split between two types drawn independently,
        // which may coincide; floor(n/2) and floor(n/2)+1 add up to n for odd n and n+1 for even
        // n, so 4 becomes 2 + 3.
        if(MainActivity.getInstance().getNumObject("LEVEL") <= 12 || Random.Range(0,2) == 0)
        {
            SpawnEnemies(possible_enemies[Random.Range(0, possible_enemies.Count)], max_level, number);
        }
        else //a partir de nivel 12 horda doble timadamente
        {
            SpawnEnemies(possible_enemies[Random.Range(0, possible_enemies.Count)], max_level, (int)Mathf.Floor(number/2f));
            SpawnEnemies(possible_enemies[Random.Range(0, possible_enemies.Count)], max_level, (int)Mathf.Floor(number / 2f)+1);
        }
        
        Enemy_advice.SetActive(true);
        Enemy_counter.text = enemies_controllers.Count.ToString();
    }

    void SpawnEnemies(EnemyController.ENEMY_TYPE enemy_type, int level, int num_enemies)
    {
        for(int i=0;i<num_enemies;i++)
        {
            // Each enemy's level is drawn from 1 up to level inclusive.
            SpawnRandomEnemy(enemy_type, Random.Range(1, level+1));
        }
    }
    void SpawnRandomEnemy(EnemyController.ENEMY_TYPE enemy_type,int level)
    {
        // The template is looked up by the enum name, so template names must match the ENEMY_TYPE
        // names exactly.
        GameObject new_enemy = Instantiate(TemplatesActivity.getInstance().getTemplateGObyName(enemy_type.ToString()));
        new_enemy.transform.SetParent(this.transform);
        new_enemy.GetComponent<EnemyController>().setRandomPosition();
        new_enemy.GetComponent<EnemyController>().setLevel(level);
        enemies_controllers.Add(new_enemy.GetComponent<EnemyController>());
    }

    public void EnemyDestroyed(EnemyController enemy_controller)
    {
        // Removed before counting so the label shows the enemies remaining.
        enemies_controllers.Remove(enemy_controller);
        Enemy_counter.text = enemies_controllers.Count.ToString();

        if(enemy_controller.enemy_type == EnemyController.ENEMY_TYPE.LYME)
        {
            WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 0, 1);
        }else if(enemy_controller.enemy_type == EnemyController.ENEMY_TYPE.BAT)
        {
            WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 2, 1);
        }else if (enemy_controller.enemy_type == EnemyController.ENEMY_TYPE.BUG)
        {
            WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 5, 1);
        }

        // End of the incursion: the character's current PV then decides two more conditions, one
        // below 15 PV and one at full MAX_PV.
        if (enemies_controllers.Count <= 0)
        {
            Enemy_advice.SetActive(false);
            MainActivity.getInstance().b_events_locked = false;
            AppPlayerPrefs.recordValue("Enemies_enabled","0",AppPlayerPrefs.PARAM_TYPE.INT);
            if (MainActivity.getInstance().actions_manager.character_movement.current_PV < 15)
            {
                WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 9, 1);
            }
            if (MainActivity.getInstance().actions_manager.character_movement.current_PV == MainActivity.getInstance().actions_manager.character_movement.MAX_PV)
            {
                WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 16, 1);
            }
            
        }
        // These four encounter conditions advance on every kill, whatever the enemy type.
        WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 1, 1);
        WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 4, 1);
        WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 11, 1);
        WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 17, 1);

        if (enemy_controller.enemy_type == EnemyController.ENEMY_TYPE.LOOTER_TROLL)
        {
            WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 14, 1);

        }
        else if (enemy_controller.enemy_type == EnemyController.ENEMY_TYPE.VENOM_SPIDER)
        {
            WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Encounter, 20, 1);

        }

    }

    public void DestroyAllEnemies()
    {
        // Loops on the count rather than an index, so it ends only if each Die(true) call removes
        // its enemy from the list, as EnemyDestroyed does.
        while(enemies_controllers.Count > 0)
        {
            enemies_controllers[0].Die(true);
        }
        // Repeats the end-of-incursion cleanup from EnemyDestroyed, here without any check on the
        // list.
        Enemy_advice.SetActive(false);
        MainActivity.getInstance().b_events_locked = false;
        AppPlayerPrefs.recordValue("Enemies_enabled", "0", AppPlayerPrefs.PARAM_TYPE.INT);
    }
}
