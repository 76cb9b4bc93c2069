// Stands in for the billing SDKs: the AInAppPurchase bridge to the store and the Zenmetor.IAP
// product validation. Store items and prices come from the game's IAP reference rows; products
// validate; every purchase request answers cancelled (unpaid) on a later frame, unless a test
// called AInAppPurchase.AnswerNextPurchaseWithReceipt first.
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Plugins;

namespace Zenmetor.Plugins.AInAppPurchase
{
	/// <summary>
	/// Managed and consumable items are both entitlements.
	/// </summary>
	[Flags]
	public enum ItemType
	{
		Entitlement = 1,
		Managed = Entitlement | 2,
		Consumable = Entitlement | 4
	}

	public enum ResponseOrigin
	{
		Purchase,
		Restored,
		Retry
	}

	public enum ResponseStatus
	{
		Completed
	}

	public enum StoreCapability
	{
		GET_MORE_GAMES,
		RATE_THE_GAME
	}

	public class Receipt
	{
		public string Sku { get; internal set; }
		public string Token { get; internal set; }
		public string Data { get; internal set; }
		public ItemType Type { get; internal set; }

		public void Confirm()
		{
			global::AStats.Log("AInAppPurchase", "receipt " + Token + " confirmed");
		}
	}

	public class ReceiptReceivedEventArgs : EventArgs
	{
		public string Sku { get; internal set; }
		public Receipt Receipt { get; internal set; }
		public ResponseOrigin ResponseOrigin { get; internal set; }
	}

	public class PurchasePendingEventArgs : EventArgs
	{
		public ResponseOrigin ResponseOrigin { get; internal set; }
	}

	public class ItemDescription
	{
		public string Sku { get; internal set; }
		public string Price { get; internal set; }
	}

	public class StoreItemsReceivedEventArgs : EventArgs
	{
		public ResponseStatus Status { get; internal set; }
		public IList<ItemDescription> Items { get; internal set; }
		public IList<string> RequestedSkus { get; internal set; }
	}

	public static class AInAppPurchase
	{
		public static event EventHandler<ReceiptReceivedEventArgs> ReceiptReceived;
		public static event EventHandler<ReceiptReceivedEventArgs> PurchaseFailed;
		public static event EventHandler<ReceiptReceivedEventArgs> PurchaseCancelled;
		public static event EventHandler<PurchasePendingEventArgs> PurchasePending;
		public static event EventHandler<StoreItemsReceivedEventArgs> StoreItemsReceived;

		static string nextReceiptData;
		static int purchases;

		/// <summary>
		/// Test hook: the next purchase request answers with a receipt holding this data (the
		/// store's purchase JSON) instead of cancelled.
		/// </summary>
		public static void AnswerNextPurchaseWithReceipt(string receiptData)
		{
			nextReceiptData = receiptData;
		}

		public static void Init()
		{
			global::AStats.Log("AInAppPurchase", "Init");
		}

		/// <summary>
		/// The store holds no unconsumed purchase, so nothing is restored.
		/// </summary>
		public static void QueryOwnedItems()
		{
			global::AStats.Log("AInAppPurchase", "QueryOwnedItems: none owned");
		}

		/// <summary>
		/// Answers on the next frame with the store's listed price of each requested sku that
		/// Zenmetor.IAP.storePrices holds.
		/// </summary>
		public static void QueryStoreItems(IList<string> skus)
		{
			var items = skus.Where(s => Zenmetor.IAP.storePrices.ContainsKey(s))
				.Select(s => new ItemDescription { Sku = s, Price = Zenmetor.IAP.storePrices[s].ToString(System.Globalization.CultureInfo.InvariantCulture) })
				.ToList();
			var args = new StoreItemsReceivedEventArgs { Status = ResponseStatus.Completed, Items = items, RequestedSkus = skus.ToList() };
			NextFrame.Call(() =>
			{
				if (StoreItemsReceived != null)
				{
					StoreItemsReceived(null, args);
				}
			});
		}

		public static void RequestPurchase(string sku, ItemType type, string developerPayload)
		{
			string data = nextReceiptData;
			nextReceiptData = null;
			if (data == null)
			{
				global::AStats.Log("AInAppPurchase", "purchase of " + sku + " cancelled");
				NextFrame.Call(() =>
				{
					if (PurchaseCancelled != null)
					{
						PurchaseCancelled(null, new ReceiptReceivedEventArgs { Sku = sku, ResponseOrigin = ResponseOrigin.Purchase });
					}
				});
				return;
			}
			purchases++;
			var receipt = new Receipt { Sku = sku, Token = "purchase-token-" + purchases, Data = data, Type = type };
			global::AStats.Log("AInAppPurchase", "purchase of " + sku + " answered with receipt " + receipt.Token);
			NextFrame.Call(() =>
			{
				if (ReceiptReceived != null)
				{
					ReceiptReceived(null, new ReceiptReceivedEventArgs { Sku = sku, Receipt = receipt, ResponseOrigin = ResponseOrigin.Purchase });
				}
			});
		}
	}

	public static class Marketplace
	{
		public static bool IsSupported(StoreCapability capability)
		{
			return true;
		}

		public static void LaunchGetMoreGames()
		{
			global::AStats.Log("Marketplace", "LaunchGetMoreGames");
		}

		public static void LaunchRateTheGame()
		{
			global::AStats.Log("Marketplace", "LaunchRateTheGame");
		}
	}
}

namespace Zenmetor
{
	public static class IAP
	{
		public class Product
		{
			public string productIdentifier;
			public decimal price;
		}

		static Dictionary<string, decimal> prices;

		/// <summary>
		/// The prices the store lists, by product id: the default prices of the game's IAP reference
		/// rows (Resources/Reference, tables.IAPRef). A product with no row validates at 0.
		/// </summary>
		public static Dictionary<string, decimal> storePrices
		{
			get
			{
				if (prices == null)
				{
					prices = new Dictionary<string, decimal>();
					var reference = UnityEngine.Resources.Load<UnityEngine.TextAsset>("Reference");
					System.Text.Json.JsonElement rows;
					if (reference != null && System.Text.Json.JsonDocument.Parse(reference.text).RootElement.GetProperty("tables").TryGetProperty("IAPRef", out rows))
					{
						foreach (var row in rows.EnumerateArray())
						{
							prices[row.GetProperty("product_id").GetString()] = row.GetProperty("default_price").GetDecimal();
						}
					}
				}
				return prices;
			}
		}

		public static event Action<bool> onProductsValidated;
		public static List<Product> validatedProducts = new List<Product>();

		/// <summary>
		/// Every product given is valid; the result is raised on the next frame.
		/// </summary>
		public static void ValidateProducts(string[] productIds)
		{
			NextFrame.Call(() =>
			{
				decimal price;
				validatedProducts = productIds.Select(id => new Product { productIdentifier = id, price = storePrices.TryGetValue(id, out price) ? price : 0m }).ToList();
				if (onProductsValidated != null)
				{
					onProductsValidated(true);
				}
			});
		}

		public static void StartProcessing()
		{
			global::AStats.Log("IAP", "StartProcessing");
		}

		public static void StopProcessing()
		{
			global::AStats.Log("IAP", "StopProcessing");
		}

		public static void FinalizeTransaction(string productId)
		{
			global::AStats.Log("IAP", "FinalizeTransaction " + productId);
		}
	}
}
