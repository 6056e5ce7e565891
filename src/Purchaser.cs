using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases: opens the store on Awake, so the shop can show prices, and grants what a paid
/// product gives.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener {

	public static StoreController m_StoreController;

	private static string[] product_ids = { "sword_recipe", "builder_pack", "crystal_treasure", "coins_treasure", "miner_pack", "periapt" };

	void Awake() {
		m_StoreController = StandInStore.Initialize(this, product_ids);
	}

	public void BuyProduct(string productId) {
		// The answer comes back through the listener methods below before this returns.
		m_StoreController.InitiatePurchase(productId);
	}

	void IStoreListener.ProcessPurchase(string productId) {
		if(productId == "sword_recipe") {
			MainActivity.getInstance().enableCraftRecipe("Sword");
		}
		else if(productId == "periapt") {
			MainActivity.getInstance().addNumObject("Periapt", 1);
		}
		// The packs hold what their names say; the amounts are not in the scripts, so they are made up here.
		else if(productId == "builder_pack") {
			MainActivity.getInstance().addNumObject("Wood", 20);
			MainActivity.getInstance().addNumObject("Stone", 20);
			MainActivity.getInstance().addNumObject("Metal", 10);
		}
		else if(productId == "crystal_treasure") {
			MainActivity.getInstance().addNumObject("Crystal", 10);
		}
		else if(productId == "coins_treasure") {
			MainActivity.getInstance().addNumObject("Coin", 100);
		}
		else if(productId == "miner_pack") {
			MainActivity.getInstance().addNumObject("Metal", 10);
			MainActivity.getInstance().addNumObject("Silver_Stone", 10);
			MainActivity.getInstance().addNumObject("Gold_Stone", 10);
		}
		Debug.Log("Purchaser: " + productId + " granted");
	}

	void IStoreListener.OnPurchaseFailed(string productId, string reason) {
		Debug.Log("Purchaser: purchase of " + productId + " failed: " + reason);
	}
}
