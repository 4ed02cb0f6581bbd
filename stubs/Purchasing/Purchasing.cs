// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service: not rebuilt.
// Initialising hands the listener a store holding the products asked for. Every purchase answers
// unpaid (OnPurchaseFailed). Only a test's own call, StandInStore.PayNextPurchaseForTest() (internal, seen by
// the tests' assembly alone), makes the next purchase succeed; no start, setting or host command can.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }
    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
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
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal List<Product> list = new List<Product>();
        public Product[] all { get { return list.ToArray(); } }
        public Product WithID(string id) { return list.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class ConfigurationBuilder
    {
        internal List<string> ids = new List<string>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!ids.Contains(id))
                ids.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener);
            foreach (string id in builder.ids)
                store.products.list.Add(new Product
                {
                    definition = new ProductDefinition { id = id, storeSpecificId = id },
                    metadata = new ProductMetadata { localizedPriceString = "0,99 €", localizedPrice = 0.99m, isoCurrencyCode = "EUR" }
                });
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store: every purchase is declined unless a test asked for the next one to be paid.</summary>
    public class StandInStore : IStoreController, IExtensionProvider
    {
        static bool payNext;
        static int transactions;
        readonly IStoreListener listener;
        readonly ProductCollection collection = new ProductCollection();

        internal StandInStore(IStoreListener listener) { this.listener = listener; }

        /// <summary>For tests only: the next purchase is reported as paid.</summary>
        internal static void PayNextPurchaseForTest() { payNext = true; }

        public ProductCollection products { get { return collection; } }

        public void InitiatePurchase(Product product)
        {
            if (!payNext)
            {
                Debug.Log("Store: purchase of " + product.definition.id + " not paid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            payNext = false;
            transactions++;
            product.transactionID = "test-transaction-" + transactions;
            // As a store's receipt: Payload holds the purchase's JSON as text, and its "json" the purchase data as text.
            string data = System.Text.Json.JsonSerializer.Serialize("{\"purchaseToken\":\"test-token-" + transactions + "\"}");
            string payload = System.Text.Json.JsonSerializer.Serialize("{\"json\":" + data + "}");
            product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":" + payload + "}";
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        public T GetExtension<T>() where T : IStoreExtension { return default(T); }
    }
}
