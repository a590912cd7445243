// Stands in for Unity IAP (UnityEngine.Purchasing): a local store with a small catalogue that declines payment unless a test sets StandInStore.Pays.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum InitializationFailureReason { NoProductsAvailable }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum PurchaseProcessingResult { Complete }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        internal string id;
        public bool availableToPurchase { get; internal set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id) => this.all.FirstOrDefault(p => p.id == id);
    }

    public class PurchaseEventArgs { }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        internal readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string s in stores) this.byStore[s] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => this.byStore.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly Dictionary<string, IDs> products = new Dictionary<string, IDs>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            this.products[id] = storeIDs;
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Unity IAP initializes asynchronously and reports OnInitializeFailed when no product is
        /// available. This calls OnInitialized at once, even when no product is in Catalogue.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener);
            foreach (var p in builder.products)
            {
                var product = new Product { id = p.Key };
                string storeId = p.Value.byStore.TryGetValue(StandInStore.Name, out string sid) ? sid : p.Key;
                if (StandInStore.Catalogue.TryGetValue(storeId, out decimal price))
                {
                    product.availableToPurchase = true;
                    product.metadata.localizedPrice = price;
                    product.metadata.isoCurrencyCode = "USD";
                    // Prices are always US dollars in a fixed invariant format, not the store's
                    // local currency and notation.
                    product.metadata.localizedPriceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
                }
                store.products.all.Add(product);
            }
            listener.OnInitialized(store, store);
        }
    }

    public class StandInStore : IStoreController, IExtensionProvider
    {
        internal const string Name = GooglePlay.Name;
        internal static readonly Dictionary<string, decimal> Catalogue = new Dictionary<string, decimal>
        {
            { "laboutbreak.250coins", 0.99m },
            { "laboutbreak.1250coins", 3.99m },
        };

        public static bool Pays;

        private readonly IStoreListener listener;

        internal StandInStore(IStoreListener listener) => this.listener = listener;

        public ProductCollection products { get; } = new ProductCollection();

        /// <summary>
        /// No store dialog appears and availableToPurchase is not checked. The purchase succeeds
        /// only while Pays is true, and ProcessPurchase gets event arguments that name no product.
        /// </summary>
        public void InitiatePurchase(Product product)
        {
            if (!Pays)
            {
                Debug.Log("Store: payment declined for " + product.id);
                this.listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
            else
            {
                Debug.Log("Store: paid for " + product.id);
                this.listener.ProcessPurchase(new PurchaseEventArgs());
            }
        }
    }
}
