// Stand-in for Unity IAP (UnityEngine.Purchasing; a billing service, not rebuilt): a store with the builder's
// products that answers unpaid. Initialize calls the listener's OnInitialized at once (synchronously);
// InitiatePurchase logs and, on the next frame, ends in OnPurchaseFailed(PaymentDeclined). Only a test's own call,
// UnityPurchasing.ApproveNextPurchaseForTest(), makes the next purchase go to ProcessPurchase instead (once).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only NonConsumable here; Unity IAP also has Consumable and Subscription.
    /// </summary>
    public enum ProductType { NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { }

    /// <summary>
    /// Lacks OnInitializeFailed, which Unity IAP's IStoreListener also declares. This stub never
    /// fails to initialise.
    /// </summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        // The stand-in store has no price list, so no localized price.
        public string localizedPriceString { get; } = "";
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Fixed at true here, whereas in Unity IAP the store reports whether a product can be
        /// bought.
        /// </summary>
        public bool availableToPurchase => true;
    }

    public class ProductCollection
    {
        readonly List<Product> _all;
        internal ProductCollection(IEnumerable<Product> all) { _all = all.ToList(); }
        public Product WithID(string id) => _all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule
    {
        static StandardPurchasingModule _instance;
        public static StandardPurchasingModule Instance() => _instance ?? (_instance = new StandardPurchasingModule());
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();
        ConfigurationBuilder() { }
        /// <summary>
        /// The module is ignored here, whereas in Unity IAP it supplies the store that the builder
        /// configures.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.RemoveAll(p => p.id == id);
            Products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static bool _approveNext;

        // Test-only: the next InitiatePurchase (of any store) goes through to ProcessPurchase, once.
        public static void ApproveNextPurchaseForTest() => _approveNext = true;

        internal static bool TakeApproval() { var a = _approveNext; _approveNext = false; return a; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.Products.Select(d => new Product(d)));
            Debug.Log("[Unity IAP] initialised with products: " + string.Join(", ", builder.Products.Select(p => p.id + " (" + p.type + ")")));
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener _listener;
            public Store(IStoreListener listener, IEnumerable<Product> products) { _listener = listener; this.products = new ProductCollection(products); }
            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                if (product == null) throw new ArgumentNullException(nameof(product));
                var approved = TakeApproval();
                Debug.Log("[Unity IAP] purchase " + product.definition.id + (approved ? ": approved by the test" : ": no payment made"));
                Host.Post(() =>
                {
                    if (approved) _listener.ProcessPurchase(new PurchaseEventArgs(product));
                    else _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }

            public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("[Unity IAP] restore transactions: none to restore");
                if (callback != null) Host.Post(() => callback(true));
            }
        }
    }
}
