// Stand-in for the store (UnityEngine.Purchasing): knows the products the game defines, declines every purchase
// as unpaid unless a test has switched it to approve, and restores nothing.
using System;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { NoProductsAvailable }
    public enum PurchaseProcessingResult { Complete }

    public class ProductDefinition { public string id; public ProductType type; }
    public class ProductMetadata { public string localizedTitle, localizedPriceString; }
    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool hasReceipt;
    }
    public class ProductCollection
    {
        public Product[] all;
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }
    public class PurchaseEventArgs { public Product purchasedProduct; }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }
    public interface IExtensionProvider { T GetExtension<T>() where T : class; }
    public interface IAppleExtensions { void RestoreTransactions(Action<bool> callback); }
    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly System.Collections.Generic.List<ProductDefinition> products = new System.Collections.Generic.List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Only a test's own call sets this; while false every purchase fails as unpaid.</summary>
        public static bool ApprovePurchasesForTest;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.products.Select(d => new Product
            {
                definition = d,
                metadata = new ProductMetadata { localizedTitle = d.id + " (store)", localizedPriceString = d.type == ProductType.Consumable ? "$1.99" : "$0.99" }
            }).ToArray());
            // Initialization completes inside this call, synchronously, whereas Unity IAP reports
            // OnInitialized later.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; }
            public Store(IStoreListener listener, Product[] all) { this.listener = listener; products = new ProductCollection { all = all }; }

            /// <summary>
            /// Success or failure is reported synchronously within the call, and success needs only
            /// the test flag rather than a real store transaction.
            /// </summary>
            public void InitiatePurchase(Product product)
            {
                if (!ApprovePurchasesForTest) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                if (product.definition.type == ProductType.NonConsumable) product.hasReceipt = true;
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }
            public T GetExtension<T>() where T : class => this as T;
            /// <summary>
            /// Calls back with true at once and replays no past purchases, unlike a real Apple
            /// restore.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) => callback(true);
        }
    }
}
