// Stand-in of Xamarin.InAppBilling. The store answers unpaid: nothing is owned and a buy never
// completes (the user cancels). Only a test's own call adds catalogue products or owned purchases.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Xamarin.InAppBilling
{
    public static class ItemType
    {
        public const string Product = "inapp";
    }

    public class Product
    {
        public string ProductId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Price { get; set; }
        public string Type { get; set; } = ItemType.Product;
    }

    public class Purchase
    {
        public string ProductId { get; set; }
        public string OrderId { get; set; }
        public string PurchaseToken { get; set; }
    }

    public static class InAppBillingStore
    {
        internal static readonly List<Product> Catalogue = new List<Product>();
        internal static readonly List<Purchase> Owned = new List<Purchase>();

        public static void AddProduct(Product product) => Catalogue.Add(product);

        public static void AddOwnedPurchase(Purchase purchase) => Owned.Add(purchase);

        public static void Clear()
        {
            Catalogue.Clear();
            Owned.Clear();
        }
    }

    public class InAppBillingHandler
    {
        public event Action<int, Purchase, string, string> OnProductPurchased;
        public event Action OnUserCanceled;
        public event Action<int, string> OnProductPurchasedError;
        public event Action<string> InAppBillingProcesingError;

        public Task<IList<Product>> QueryInventoryAsync(IList<string> skuList, string itemType)
        {
            IList<Product> products = InAppBillingStore.Catalogue.Where(p => p.Type == itemType && skuList.Contains(p.ProductId)).ToList();
            return Task.FromResult(products);
        }

        /// <summary>
        /// The item type is ignored here and every owned purchase is returned, unlike the library,
        /// which gives only purchases of that type.
        /// </summary>
        public IList<Purchase> GetPurchases(string itemType) => InAppBillingStore.Owned.ToList();

        /// <summary>The store's buy screen; nobody pays here, so the user cancels.</summary>
        public void BuyProduct(Product product) => HandleActivityResult(1001, Result.Canceled, null);

        public void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Any result other than Canceled, even Ok, raises the purchase error here, unlike the
            // library, which reports a purchase on Ok.
            if (resultCode == Result.Canceled)
                OnUserCanceled?.Invoke();
            else
                OnProductPurchasedError?.Invoke((int)resultCode, null);
        }

        public bool ConsumePurchase(Purchase purchase) => InAppBillingStore.Owned.Remove(purchase);
    }

    public class InAppBillingServiceConnection
    {
        public InAppBillingServiceConnection(Activity activity, string publicKey)
        {
        }

        public event Action OnConnected;

        public bool Connected { get; private set; }
        public InAppBillingHandler BillingHandler { get; private set; }

        public void Connect()
        {
            BillingHandler = new InAppBillingHandler();
            Connected = true;
            OnConnected?.Invoke();
        }

        public void Disconnect() => Connected = false;
    }
}
