// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that holds the products the game
// configures, knows no prices (a product's localized price stays empty), and hands itself to the
// listener at once on Initialize.
// InitiatePurchase only records the request: the purchase stays unpaid (pending) and nothing is
// granted. A test's own call UnityPurchasing.CompletePurchase(id) reports a payment, which goes to the
// listener's ProcessPurchase. Every call is kept in UnityPurchasing.Calls.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum InitializationFailureReason
    {
    }

    public enum PurchaseFailureReason
    {
    }

    public class ProductDefinition
    {
        public string id;
    }

    public class ProductMetadata
    {
        public string localizedPriceString;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase = true;
    }

    public class ProductCollection
    {
        public Product[] all = new Product[0];

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IExtensionProvider
    {
    }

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

        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition { id = id });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static readonly List<string> Calls = new List<string>();
        static Store store;

        class Store : IStoreController, IExtensionProvider
        {
            public IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                Calls.Add("InitiatePurchase " + product.definition.id);
            }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Calls.Add("Initialize");
            store = new Store { listener = listener };
            store.products.all = builder.definitions.Select(d => new Product { definition = d, metadata = new ProductMetadata() }).ToArray();
            listener.OnInitialized(store, store);
        }

        /// <summary>Test hook: the store reports that the product was paid for.</summary>
        public static PurchaseProcessingResult CompletePurchase(string id)
        {
            Calls.Add("CompletePurchase " + id);
            Product product = store.products.WithID(id);
            return store.listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }
    }
}
