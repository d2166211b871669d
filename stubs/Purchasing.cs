// Stands in for Unity IAP (namespace UnityEngine.Purchasing, Unity's in-app purchasing package), as
// IAPManager and IAPWindow call it. A billing stand-in: no store is reached and nothing is paid.
// - UnityPurchasing.Initialize answers on the next frame, like a platform store: OnInitialized with the
//   products the builder was given (each available to purchase, no receipt, no price), or
//   OnInitializeFailed(NoProductsAvailable) when it was given none. While the device is offline
//   (Application.internetReachability is NotReachable) it does not answer; it answers on the first
//   frame the device is online.
// - IStoreController.InitiatePurchase answers on the next frame: unpaid (OnPurchaseFailed with
//   PaymentDeclined), ProductUnavailable for a product the store does not know, ExistingPurchasePending
//   while another purchase is unanswered.
// Test-facing switches. Nothing in the game or the start sets them; a test sets them and sets them back:
// - UnityPurchasing.PayNextPurchases: while true, each purchase answered is paid: the product gets a
//   receipt (hasReceipt) and the listener's ProcessPurchase is called with it.
// - UnityPurchasing.HoldPurchases: while true, purchases stay unanswered (in progress); they are answered
//   on the first frame after it is set back to false.
// - UnityPurchasing.SetPrice(id, price): the localized price string the store reports for product id
//   (metadata.localizedPriceString); null removes it. Without it a product has no price ("").
// Receipts belong to the store controller of one Initialize; pending answers are dropped when the host
// resets the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        ExistingPurchasePending,
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        private readonly string productId;

        internal ProductMetadata(string productId)
        {
            this.productId = productId;
        }

        /// <summary> The price a test set with UnityPurchasing.SetPrice, else "". </summary>
        public string localizedPriceString
        {
            get { return UnityPurchasing.PriceOf(productId); }
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }

        /// <summary> Only a paid purchase gives a receipt. </summary>
        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }

        internal string receipt;

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata(definition.id);
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> all;

        internal ProductCollection(List<Product> all)
        {
            this.all = all;
        }

        /// <summary> The product with this id, null when the store does not know it. </summary>
        public Product WithID(string id)
        {
            for (int i = 0; i < all.Count; i++)
            {
                if (all[i].definition.id == id)
                    return all[i];
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public class StandardPurchasingModule
    {
        private static StandardPurchasingModule instance;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
                instance = new StandardPurchasingModule();
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary> The store id is the product id. A second product with the same id replaces the first. </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary> Test-facing: while true, purchases answered are paid. </summary>
        public static bool PayNextPurchases;

        /// <summary> Test-facing: while true, purchases stay unanswered. </summary>
        public static bool HoldPurchases;

        private static readonly Dictionary<string, string> prices = new Dictionary<string, string>();

        /// <summary> Test-facing: the localized price string of product id; null removes it. </summary>
        public static void SetPrice(string id, string price)
        {
            if (price == null)
                prices.Remove(id);
            else
                prices[id] = price;
        }

        internal static string PriceOf(string id)
        {
            string price;
            return id != null && prices.TryGetValue(id, out price) ? price : "";
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
                products.Add(new Product(definition));

            StoreAnswers.Queue(() => Application.internetReachability == NetworkReachability.NotReachable, () =>
            {
                if (products.Count == 0)
                {
                    Debug.Log("UnityPurchasing: no products, initialization failed");
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                Debug.Log("UnityPurchasing: initialized with " + products.Count + " product(s)");
                StoreController controller = new StoreController(listener, products);
                listener.OnInitialized(controller, controller);
            });
        }
    }

    internal class StoreController : IStoreController, IExtensionProvider
    {
        private readonly IStoreListener listener;
        private readonly ProductCollection collection;
        private readonly List<Product> all;
        private Product purchasing;
        private int receipts;

        internal StoreController(IStoreListener listener, List<Product> all)
        {
            this.listener = listener;
            this.all = all;
            collection = new ProductCollection(all);
        }

        public ProductCollection products
        {
            get { return collection; }
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null || !all.Contains(product))
            {
                StoreAnswers.Queue(() => false, () => Fail(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (purchasing != null)
            {
                StoreAnswers.Queue(() => false, () => Fail(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }

            purchasing = product;
            Debug.Log("UnityPurchasing: purchase of '" + product.definition.id + "' started");
            StoreAnswers.Queue(() => UnityPurchasing.HoldPurchases, () =>
            {
                purchasing = null;
                if (UnityPurchasing.PayNextPurchases)
                {
                    receipts++;
                    product.receipt = "receipt-" + receipts + "-" + product.definition.storeSpecificId;
                    Debug.Log("UnityPurchasing: purchase of '" + product.definition.id + "' paid");
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    Fail(product, PurchaseFailureReason.PaymentDeclined);
                }
            });
        }

        private void Fail(Product product, PurchaseFailureReason reason)
        {
            Debug.Log("UnityPurchasing: purchase " + (product != null ? "of '" + product.definition.id + "' " : "") + "failed: " + reason);
            listener.OnPurchaseFailed(product, reason);
        }
    }

    /// <summary>
    /// The store's answers, given on a later frame by an object of the scene ("UnityPurchasing store")
    /// that removes itself once nothing is left to answer. An answer waits while its hold is true.
    /// </summary>
    internal class StoreAnswers : MonoBehaviour
    {
        private static StoreAnswers current;

        private readonly List<Action> answers = new List<Action>();
        private readonly List<Func<bool>> holds = new List<Func<bool>>();

        internal static void Queue(Func<bool> hold, Action answer)
        {
            if (current == null)
            {
                GameObject go = new GameObject("UnityPurchasing store");
                DontDestroyOnLoad(go);
                current = go.AddComponent<StoreAnswers>();
            }
            current.answers.Add(answer);
            current.holds.Add(hold);
        }

        void Update()
        {
            // Answers queued while answering wait for the next frame.
            int count = answers.Count;
            int i = 0;
            while (i < count)
            {
                if (holds[i]())
                {
                    i++;
                    continue;
                }
                Action answer = answers[i];
                answers.RemoveAt(i);
                holds.RemoveAt(i);
                count--;
                answer();
            }

            if (answers.Count == 0)
            {
                if (current == this)
                    current = null;
                Destroy(gameObject);
            }
        }
    }
}
