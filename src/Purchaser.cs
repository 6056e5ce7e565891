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
		else {
			// The game names no contents for the other packs.
			Debug.Log("Purchaser: " + productId + " paid, nothing to grant");
			return;
		}
		Debug.Log("Purchaser: " + productId + " granted");
	}

	void IStoreListener.OnPurchaseFailed(string productId, string reason) {
		Debug.Log("Purchaser: purchase of " + productId + " failed: " + reason);
	}
}
