/*
 * Exposes Google Play in-app billing, through the Xamarin.InAppBilling connection, behind
 * IStoreManager, and reports outcomes through callback properties rather than return values.
 * InitializeManager opens the connection only when a public key is configured. Once it is
 * connected, the billing handler's purchase, cancel and error events are forwarded to
 * OnPurchaseComplete. Product queries, purchases and consumption all go through the connection's
 * BillingHandler and do nothing when no connection exists. The activity result from the store's
 * purchase screen is handed back through PurchaseResponse_Android so the handler can process it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Dalbevo.Base.Infrastructure.Config;
using Dalbevo.Base.Infrastructure.Plugins;
using Plugin.CurrentActivity;
using Xamarin.InAppBilling;

namespace Dalbevo.Base.Droid.Plugins
{
	public class AndroidStoreManager : IStoreManager
	{
		private InAppBillingServiceConnection _serviceConnection;

		protected Activity CurrentActivity => CrossCurrentActivity.Current.Activity;

		public bool IsPurchasing { get; set; }

		public Action<string, PurchaseResult> OnPurchaseComplete { get; set; }

		public Action<string> OnProductNotFound { get; set; }

		public Action<StoreProduct[]> OnReceiveProducts { get; set; }

		public void InitializeManager()
		{
			// Without a configured key no connection is created, so every later call finds a null
			// connection and returns early.
			if (string.IsNullOrEmpty(ClientConfig.Current.AndroidRsaPublicKey))
				return;

			_serviceConnection = new InAppBillingServiceConnection(CurrentActivity, ClientConfig.Current.AndroidRsaPublicKey);
			_serviceConnection.OnConnected += ServiceConnectionOnOnConnected;
			_serviceConnection.Connect();
		}

		/// <summary>
		/// Handlers are attached here, after the connection reports it is connected. Cancel and
		/// processing-error events carry no product id, so they report an empty string.
		/// </summary>
		private void ServiceConnectionOnOnConnected()
		{
			if (_serviceConnection == null)
				return;

			_serviceConnection.BillingHandler.OnProductPurchased += (response, purchase, data, signature) =>
			{
				OnPurchaseComplete?.Invoke(purchase.ProductId, PurchaseResult.Success);
			};
			_serviceConnection.BillingHandler.OnUserCanceled += () =>
			{
				OnPurchaseComplete?.Invoke("", PurchaseResult.Canceled);
			};
			_serviceConnection.BillingHandler.OnProductPurchasedError += (code, sku) =>
			{
				OnPurchaseComplete?.Invoke(sku, PurchaseResult.Failed);
			};
			_serviceConnection.BillingHandler.InAppBillingProcesingError += message =>
			{
				OnPurchaseComplete?.Invoke("", PurchaseResult.Failed);
			};
		}

		public void Dispose()
		{
			// Disconnect is only attempted on a live connection, and a failure is reported through
			// Tracer rather than rethrown.
			if (_serviceConnection == null || !_serviceConnection.Connected)
				return;

			try
			{
				_serviceConnection.Disconnect();
			}
			catch (Exception ex)
			{
				Tracer.Current.Report(ex, $"AndroidStoreManager.Dispose failed: {ex.Message}");
			}
		}

		/// <summary>
		/// Callers receive results only through OnReceiveProducts. If the query throws, the
		/// exception is reported and an empty array is delivered. For example, querying three ids
		/// where the store knows only one yields a one-element array.
		/// </summary>
		public async void LoadProductDetails(string[] productids)
		{
			if (productids == null)
				return;

			if (_serviceConnection?.BillingHandler == null)
				return;

			var result = new List<StoreProduct>();

			try
			{
				var products = await _serviceConnection.BillingHandler.QueryInventoryAsync(productids, ItemType.Product);
				if (products != null && products.Any())
				{
					result.AddRange(products.Select(p => new StoreProduct
					{
						Id = p.ProductId,
						Title = p.Title,
						Description = p.Description,
						FormattedPrice = p.Price
					}));
				}
			}
			catch (Exception ex)
			{
				Tracer.Current.Report(ex, $"AndroidStoreManager.LoadProductDetails failed: {ex.Message}");
			}

			OnReceiveProducts.Invoke(result.ToArray());
		}

		private async System.Threading.Tasks.Task<Product> GetProductDetailsAsync(string productid)
		{
			if (_serviceConnection == null)
				return null;

			// Only the first returned product is used. A null or empty result yields null, which
			// PurchaseProduct treats as not found.
			var products = await _serviceConnection.BillingHandler.QueryInventoryAsync(new[] { productid }, ItemType.Product);
			if (products != null && products.Any())
				return products[0];

			return null;
		}

		private Purchase GetPurchasedProduct(string productid)
		{
			var purchases = _serviceConnection?.BillingHandler.GetPurchases(ItemType.Product);
			if (purchases == null)
				return null;

			// Matching uses exact, case-sensitive equality on the product id, and the first match
			// wins.
			return purchases.FirstOrDefault(p => p.ProductId.Equals(productid));
		}

		public async void PurchaseProduct(string productid)
		{
			// IsPurchasing blocks a second call while the details lookup is awaited. It is cleared
			// in finally, including right after BuyProduct hands control to the store.
			if (IsPurchasing || _serviceConnection == null)
				return;

			IsPurchasing = true;

			try
			{
				var detail = await GetProductDetailsAsync(productid);
				if (detail == null)
				{
					OnProductNotFound?.Invoke(productid);
					return;
				}

				var alreadyBought = GetPurchasedProduct(productid);
				if (alreadyBought == null)
				{
					_serviceConnection.BillingHandler.BuyProduct(detail);
					return;
				}

				// A product that is already owned is reported as a success without starting a new
				// purchase. For the same id to reach BuyProduct again, ConsumeProduct must first
				// remove it from the owned purchases.
				OnPurchaseComplete?.Invoke(alreadyBought.ProductId, PurchaseResult.Success);
			}
			catch (Exception ex)
			{
				Tracer.Current.Report(ex, $"AndroidStoreManager.PurchaseProduct failed: {ex.Message}");
			}
			finally
			{
				IsPurchasing = false;
			}
		}

		/// <summary>
		/// Returns the purchase token, or an empty string when the product is not owned.
		/// </summary>
		public string GetPurchaseValidationValue(string productid)
		{
			var purchase = GetPurchasedProduct(productid);
			if (purchase == null)
				return "";

			return purchase.PurchaseToken;
		}

		/// <summary>
		/// Returns the order id, or an empty string when the product is not owned.
		/// </summary>
		public string GetPurchaseId_Android(string productid)
		{
			var purchase = GetPurchasedProduct(productid);
			if (purchase == null)
				return "";

			return purchase.OrderId;
		}

		public void PurchaseResponse_Android(int requestCode, object resultCode, object data)
		{
			// The casts expect the Result and Intent values from the activity's result callback.
			_serviceConnection?.BillingHandler.HandleActivityResult(requestCode, (Result)resultCode, (Intent)data);
		}

		/// <summary>
		/// Returns false when there is no connection or the product is not owned; otherwise it
		/// returns the store's consume outcome.
		/// </summary>
		public bool ConsumeProduct(string productid)
		{
			if (_serviceConnection == null)
				return false;

			var alreadyBought = GetPurchasedProduct(productid);
			if (alreadyBought == null)
				return false;

			return _serviceConnection.BillingHandler.ConsumePurchase(alreadyBought);
		}
	}
}
