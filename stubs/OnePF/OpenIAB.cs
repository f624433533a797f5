// Stand-in for the OpenIAB in-app billing plugin (OnePF): OpenIAB, Options, SkuDetails, Purchase,
// Inventory, and the plugin's OpenIABEventManager whose static events carry the store's answers.
// There is no store here, and it ALWAYS ANSWERS UNPAID: every purchase fails as cancelled by the user
// (purchaseFailedEvent), unless a test's own call added the sku to OpenIAB.testPaidSkus. The store's catalogue is
// OpenIAB.storeSkus, empty unless a test or the host fills it. Answers reach the game a frame later, as the native
// plugin's messages do, through the active OpenIABEventManager component (with none, they are lost, as there).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OnePF
{
    public class SkuDetails
    {
        public string Sku { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Price { get; set; }
        public string CurrencyCode { get; set; }
        public string PriceValue { get; set; }
    }

    public class Purchase
    {
        public string Sku { get; set; }
    }

    public class Inventory
    {
        readonly List<SkuDetails> details;
        readonly List<Purchase> purchases;

        internal Inventory(IEnumerable<SkuDetails> skus, IEnumerable<Purchase> owned)
        {
            details = skus.ToList();
            purchases = owned.ToList();
        }

        public List<SkuDetails> GetAllAvailableSkus() { return details.ToList(); }
        public List<Purchase> GetAllPurchases() { return purchases.ToList(); }
    }

    /// <summary>The plugin's settings (store keys, verify mode) are the device store's business; none are kept here.</summary>
    public class Options
    {
    }

    public static class OpenIAB
    {
        /// <summary>The store's catalogue: the details that queryInventory returns for the skus asked.</summary>
        public static readonly List<SkuDetails> storeSkus = new List<SkuDetails>();
        /// <summary>Test hook: a purchase of a sku listed here succeeds; every other purchase is cancelled.</summary>
        public static readonly HashSet<string> testPaidSkus = new HashSet<string>();

        const int UserCancelled = -1005;
        static readonly List<Purchase> owned = new List<Purchase>();

        /// <summary>Sends an answer to the active OpenIABEventManager, for its next frame; with none, it is lost.</summary>
        static void Answer(Action answer)
        {
            OpenIABEventManager manager = UnityEngine.Object.FindObjectOfType<OpenIABEventManager>();
            if (manager != null) manager.answers.Enqueue(answer);
        }

        public static void init(Options options) { Answer(OpenIABEventManager.BillingSupported); }

        public static void queryInventory(string[] skus)
        {
            var inventory = new Inventory(storeSkus.Where(d => skus.Contains(d.Sku)), owned);
            Answer(() => OpenIABEventManager.QueryInventorySucceeded(inventory));
        }

        public static void purchaseProduct(string sku)
        {
            if (!testPaidSkus.Contains(sku))
            {
                Answer(() => OpenIABEventManager.PurchaseFailed(UserCancelled, "User canceled."));
                return;
            }
            var p = new Purchase { Sku = sku };
            owned.Add(p);
            Answer(() => OpenIABEventManager.PurchaseSucceeded(p));
        }

        public static void consumeProduct(Purchase purchase)
        {
            if (owned.Remove(purchase)) Answer(() => OpenIABEventManager.ConsumePurchaseSucceeded(purchase));
            else Answer(() => OpenIABEventManager.ConsumePurchaseFailed("Item not owned."));
        }
    }
}

/// <summary>The plugin's receiver of the store's answers; the game adds it on an object of this name.</summary>
public class OpenIABEventManager : MonoBehaviour
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<OnePF.Inventory> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<OnePF.Purchase> purchaseSucceededEvent;
    public static event Action<int, string> purchaseFailedEvent;
    public static event Action<OnePF.Purchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal readonly Queue<Action> answers = new Queue<Action>();

    /// <summary>As the plugin's manager does, it names itself for the native side and lives through scene loads.</summary>
    void Awake()
    {
        gameObject.name = GetType().ToString();
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        while (answers.Count > 0) answers.Dequeue()();
    }

    internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
    internal static void QueryInventorySucceeded(OnePF.Inventory inventory) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(inventory); }
    internal static void PurchaseSucceeded(OnePF.Purchase purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
    internal static void PurchaseFailed(int errorCode, string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(errorCode, error); }
    internal static void ConsumePurchaseSucceeded(OnePF.Purchase purchase) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); }
    internal static void ConsumePurchaseFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }
}
