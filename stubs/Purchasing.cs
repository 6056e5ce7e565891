// Stand-in for the Unity IAP store: a table of products with made-up prices; every purchase comes back unpaid.
using System.Collections.Generic;

namespace UnityEngine.Purchasing {

	// What the store reports back to the game.
	public interface IStoreListener {
		void ProcessPurchase(string productId);
		void OnPurchaseFailed(string productId, string reason);
	}

	public class ProductMetadata {
		public string localizedPriceString;
	}

	public class Product {
		public string id;
		public ProductMetadata metadata;
	}

	public class ProductCollection {
		private Dictionary<string, Product> products = new Dictionary<string, Product>();

		internal void Add(Product product) {
			products[product.id] = product;
		}

		// Null for an id the store does not sell.
		public Product WithID(string id) {
			Product product;
			return products.TryGetValue(id, out product) ? product : null;
		}
	}

	public class StoreController {
		public ProductCollection products = new ProductCollection();

		// Nobody pays here: the purchase is reported back as failed.
		public void InitiatePurchase(string productId) {
			Debug.Log("Store: purchase of " + productId + " not paid");
			if (StandInStore.listener != null) {
				StandInStore.listener.OnPurchaseFailed(productId, products.WithID(productId) == null ? "unknown product" : "not paid");
			}
		}
	}

	public static class StandInStore {

		private static readonly Dictionary<string, string> prices = new Dictionary<string, string> {
			{ "sword_recipe", "$0.99" }, { "builder_pack", "$1.99" }, { "crystal_treasure", "$2.99" },
			{ "coins_treasure", "$2.99" }, { "miner_pack", "$1.99" }, { "periapt", "$4.99" }
		};

		internal static IStoreListener listener;

		// The listener given last gets every answer from now on.
		public static StoreController Initialize(IStoreListener storeListener, params string[] productIds) {
			listener = storeListener;
			StoreController controller = new StoreController();
			foreach (string id in productIds) {
				// A product missing from the table is not sold.
				string price;
				if (prices.TryGetValue(id, out price)) {
					controller.products.Add(new Product { id = id, metadata = new ProductMetadata { localizedPriceString = price } });
				}
			}
			return controller;
		}

		/// <summary>
		/// For tests only: delivers a paid purchase of the product to the listener. Nothing in the
		/// game or the host calls it.
		/// </summary>
		public static void Pay(string productId) {
			Debug.Log("Store: purchase of " + productId + " paid");
			if (listener != null) {
				listener.ProcessPurchase(productId);
			}
		}
	}
}
