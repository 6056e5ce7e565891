/*
 * Plain data for one wish: its id, target item key, objective count and reward. reward_count is
 * id_wish + 1, so wish 0 rewards one Crystal by default.
 */
using UnityEngine;


public class Wish
{
    public int id_wish;
    public string key;
    public string reward_key;
    public int reward_count;
    public int n_objective;

    // Chain index for WishActivity.updateCondition(int,...): 1 holds the Coin wish, 3 the enemy drops.
    public static class CONDITION_TYPE
    {
        public const int Bonus = 1;
        public const int Encounter = 3;
    }

    public Wish(int _id_wish, string _key, int _n_objective = 1, string _reward_key = "Crystal")
    {
        id_wish = _id_wish;
        key = _key;
        n_objective = _n_objective;
        reward_key = _reward_key;
        reward_count = id_wish + 1;
    }

}
