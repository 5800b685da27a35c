// Stand-in for Unity IAP (UnityEngine.Purchasing): no store can be reached here, so the store answers
// unpaid — every purchase fails with PaymentDeclined and no price is known ("-"). Only tests put a
// different store in through UnityPurchasing.StoreFactory.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ProductDefinition { public string id; public ProductType type; }
    public class ProductMetadata { public string localizedPriceString; }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public string transactionID;
    }

    public class ProductCollection
    {
        public Product[] all;
        public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
    }

    public class PurchaseEventArgs { public Product purchasedProduct; }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition() { id = id, type = type });
            return this;
        }
    }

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
        void InitiatePurchase(string productId);
    }

    public static class UnityPurchasing
    {
        /// <summary>Makes the store for the products a listener asked for.</summary>
        public static Func<ProductCollection, IStoreListener, IStoreController> StoreFactory = (p, l) => new RefusingStore(p, l);

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            ProductCollection products = new ProductCollection();
            products.all = builder.products.ConvertAll(d => new Product() { definition = d, metadata = new ProductMetadata() { localizedPriceString = "-" } }).ToArray();
            listener.OnInitialized(StoreFactory(products, listener), null);
        }
    }

    class RefusingStore : IStoreController
    {
        readonly IStoreListener listener;
        public ProductCollection products { get; private set; }

        public RefusingStore(ProductCollection products, IStoreListener listener)
        {
            this.products = products;
            this.listener = listener;
        }

        public void InitiatePurchase(string productId)
        {
            listener.OnPurchaseFailed(products.WithID(productId), PurchaseFailureReason.PaymentDeclined);
        }
    }
}
