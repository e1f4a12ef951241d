// Stand-in for Unity IAP (UnityEngine.Purchasing), the app store's billing service. Only the
// members Purchaser calls. The store answers unpaid: every purchase fails as declined and a
// restore finds nothing; only a test may set StoreApproves to make it confirm purchases.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined, UserCancelled, Unknown }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class ProductMetadata
    {
        public string localizedPriceString;
        public decimal localizedPrice;
        public string isoCurrencyCode;
    }

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase;
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id)
        {
            return all.FirstOrDefault(product => product.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            // Unity IAP builds the configuration around the stores of the module it is given; this
            // stub ignores the module and returns an empty builder.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// False: the store declines every purchase. Only a test sets it.
        /// </summary>
        public static bool StoreApproves;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new FakeStore(listener, builder);
            // Unity IAP reports initialization later, asynchronously, and can report failure
            // through OnInitializeFailed; this stub calls OnInitialized before Initialize returns
            // and never fails.
            listener.OnInitialized(store, store);
        }

        /// <summary>
        /// Prices every product at 0.99 USD; remembers the non-consumables it sold in this run.
        /// </summary>
        private class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly HashSet<string> owned = new HashSet<string>();
            private readonly IStoreListener listener;

            public ProductCollection products { get; } = new ProductCollection();

            public FakeStore(IStoreListener listener, ConfigurationBuilder builder)
            {
                this.listener = listener;
                foreach (var definition in builder.products)
                {
                    products.all.Add(new Product
                    {
                        definition = definition,
                        availableToPurchase = true,
                        metadata = new ProductMetadata { localizedPriceString = "$0.99", localizedPrice = 0.99m, isoCurrencyCode = "USD" }
                    });
                }
            }

            public void InitiatePurchase(Product product)
            {
                if (!StoreApproves)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                if (product.definition.type == ProductType.NonConsumable)
                    owned.Add(product.definition.id);
                // Unity IAP delivers a purchase later and keeps a Pending one for redelivery until
                // it is confirmed; this stub calls ProcessPurchase before InitiatePurchase returns
                // and ignores its result.
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                foreach (var product in products.all.Where(product => owned.Contains(product.definition.id)))
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                callback(true);
            }
        }
    }
}
