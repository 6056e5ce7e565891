/// <summary>
/// Only the condition kinds remain. A COND_TYPE value is the wish chain handed to
/// WishActivity.updateCondition(chain, id, n): watering a field credits wish 0 of chain 1
/// (Arco's "Hoe" wish, the field work that chain also credits at ids 6 and 26).
/// </summary>
public class DailyRewardItem
{
	public static class COND_TYPE
	{
		public const int USE_WATER = 1;
	}
}
