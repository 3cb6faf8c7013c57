// Stand-in for the game engine's in-app purchasing package, UnityEngine.Purchasing (not the engine): a billing
// stand-in. Initialisation succeeds with the products asked for; every purchase ends unpaid (OnPurchaseFailed)
// unless a test has called FakeStore.SetPurchase for that product (or FakeStore.SetDeferred: the purchase waits
// for a parent's approval and the Apple extension's deferred listener hears of it).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable = 0, NonConsumable = 1, Subscription = 2 }
    public enum PurchaseProcessingResult { Complete = 0, Pending = 1 }
    public enum InitializationFailureReason { PurchasingUnavailable = 0, NoProductsAvailable = 1, AppNotKnown = 2 }
    public enum PurchaseFailureReason { PurchasingUnavailable = 0, ExistingPurchasePending = 1, ProductUnavailable = 2, SignatureInvalid = 3, UserCancelled = 4, PaymentDeclined = 5, DuplicateTransaction = 6, Unknown = 7 }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { T GetExtension<T>() where T : class; }
    public interface IAppleExtensions { void RegisterPurchaseDeferredListener(Action<Product> callback); }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product, string payload);
        void InitiatePurchase(string productId, string payload);
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    /// <summary>The store reports no price (0 in US dollars).</summary>
    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString; isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice;
        }
        public string localizedPriceString { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata("$0.00", "USD", 0m);
        }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// Unlike Unity IAP, where products the store could not fetch report false, every product
        /// here can always be bought.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        readonly List<Product> _products;
        internal ProductCollection(List<Product> products) { _products = products; }
        public Product WithID(string id) { return _products.FirstOrDefault(p => p.definition.id == id); }
        public Product[] all { get { return _products.ToArray(); } }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public abstract class AbstractPurchasingModule : IPurchasingModule { }

    public class StandardPurchasingModule : AbstractPurchasingModule
    {
        static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();
        StandardPurchasingModule() { }
        public static StandardPurchasingModule Instance() { return _instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        ConfigurationBuilder() { }
        /// <summary>
        /// The modules passed in are ignored, unlike Unity IAP, where they choose the store that is
        /// used.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Succeeds on the next frame with the products the builder holds.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Unlike Unity IAP, this never calls OnInitializeFailed (for example when no products
            // are available), even with an empty builder.
            var store = new FakeStore(listener, builder.products.Select(d => new Product(d)).ToList());
            FakeStore.NextFrame(() => listener.OnInitialized(store, store));
        }
    }

    /// <summary>The store behind the stand-in. Purchases end unpaid unless a test sets one up with SetPurchase.</summary>
    public sealed class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        static readonly Dictionary<string, string> approved = new Dictionary<string, string>();
        static readonly HashSet<string> deferred = new HashSet<string>();
        Action<Product> _deferredListener;

        /// <summary>Test-only: the next purchase of this product succeeds with this receipt.</summary>
        public static void SetPurchase(string productId, string receipt) { approved[productId] = receipt; }
        /// <summary>Test-only: forgets purchases set up with SetPurchase.</summary>
        public static void ClearPurchases() { approved.Clear(); deferred.Clear(); }
        /// <summary>Test-only: the next purchase of this product is deferred (it stays unpaid).</summary>
        public static void SetDeferred(string productId) { deferred.Add(productId); }
        public void RegisterPurchaseDeferredListener(Action<Product> callback) { _deferredListener = callback; }

        readonly IStoreListener _listener;
        readonly List<Product> _products;
        readonly HashSet<Product> _pending = new HashSet<Product>();
        int _transactions;

        internal FakeStore(IStoreListener listener, List<Product> products) { _listener = listener; _products = products; this.products = new ProductCollection(products); }

        public ProductCollection products { get; private set; }
        public T GetExtension<T>() where T : class { return this as T; }

        public void InitiatePurchase(Product product) { InitiatePurchase(product, null); }
        public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId), null); }
        public void InitiatePurchase(string productId, string payload) { InitiatePurchase(products.WithID(productId), payload); }
        public void InitiatePurchase(Product product, string payload)
        {
            if (product == null || !_products.Contains(product))
            {
                NextFrame(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (_pending.Contains(product))
            {
                NextFrame(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }
            if (deferred.Remove(product.definition.id) && _deferredListener != null)
            {
                NextFrame(() => _deferredListener(product));
                return;
            }
            string receipt;
            if (!approved.TryGetValue(product.definition.id, out receipt))
            {
                NextFrame(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                return;
            }
            approved.Remove(product.definition.id);
            product.receipt = receipt;
            product.transactionID = "fake-" + (++_transactions);
            NextFrame(() =>
            {
                if (_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending) _pending.Add(product);
            });
        }

        public void ConfirmPendingPurchase(Product product) { if (product != null) _pending.Remove(product); }

        internal static void NextFrame(Action a)
        {
            Action handler = null;
            handler = () => { Player.OnFrame -= handler; a(); };
            Player.OnFrame += handler;
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }
}
