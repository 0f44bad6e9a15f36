// Stand-in for Unity's store (namespace UnityEngine.Purchasing): a plain billing stand-in that
// takes no payment. Initialize hands the listener a store holding the builder's products; every
// purchase is answered unpaid (OnPurchaseFailed) unless a test's own call to
// StandInStore.Grant has granted it; an Apple restore finds nothing to restore.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined, ProductUnavailable, Unknown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }
    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }
    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
        public ProductType type;
    }
    // The stand-in has no prices: the title is the product's id.
    public class ProductMetadata
    {
        public string localizedPriceString = "-", localizedTitle;
    }
    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase = true;
    }
    public class ProductCollection
    {
        internal List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }
    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }
    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> definitions = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore { listener = listener };
            foreach (ProductDefinition d in builder.definitions)
                store.products.all.Add(new Product { definition = d, metadata = new ProductMetadata { localizedTitle = d.id } });
            // Unity's Initialize finishes later and can end in OnInitializeFailed, while this stub
            // calls OnInitialized at once, before Initialize returns, and never reports a failure.
            listener.OnInitialized(store, store);
        }
    }

    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        static readonly HashSet<string> granted = new HashSet<string>();
        internal IStoreListener listener;
        public ProductCollection products { get; } = new ProductCollection();

        // For tests only: the next purchase of this product is paid.
        public static void Grant(string productId) => granted.Add(productId);

        public void InitiatePurchase(Product product)
        {
            // The result of ProcessPurchase is dropped, so a Pending answer counts as finished.
            // Unity keeps such a purchase open and delivers it again later until it is confirmed.
            if (granted.Remove(product.definition.id)) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
        public T GetExtension<T>() => (T)(object)this;
        public void RestoreTransactions(Action<bool> callback) => callback(true);
    }
}
