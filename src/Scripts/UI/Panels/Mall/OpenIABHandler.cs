/*
 * Purchases go through OpenIAB's static events: Start subscribes the handlers and inits billing, a
 * supported result queries the SKUs, and the query stores their details and consumes any purchase
 * still owned. A bought pack is consumed at once, and its reward is credited only when the consume
 * succeeds, so a leftover purchase found by the query is credited through the same path.
 * Panel_Mall, when open, hears the query result, a failure or a finished purchase.
 */
using System.Collections.Generic;
using OnePF;
using UnityEngine;

/// <summary>
/// The game's in-app billing over OpenIAB (Google Play): reads the store's details of the diamond packs, buys a pack,
/// and on a paid (consumed) purchase credits what the pack gives (the amounts Panel_Mall.JudgeBuy checks) or, for
/// st_diamond_item4, lets the activity gift 1001 go on. A failed purchase shows the store's error on the open panel.
/// </summary>
public class OpenIABHandler : MonoSingleton<OpenIABHandler>
{
    /// <summary>
    /// These are the SKUs queried at start; GetDiamonds needs a case for each of them except
    /// st_diamond_item4, which ConsumePurchaseSucceeded returns on before crediting.
    /// </summary>
    private static readonly string[] skus =
    {
        "st_giftbag5", "st_giftbag4", "st_giftbag_3", "st_giftbag_2", "st_giftbag_1",
        "st_diamond_item1", "st_diamond_item2", "st_diamond_item3", "st_diamond_item4"
    };

    /// <summary>
    /// Null until an inventory query succeeds, so GetDetails returns null until then.
    /// </summary>
    private List<SkuDetails> details;

    void Awake()
    {
        // Setting _instance here makes Instance this object; DontDestroyOnLoad keeps it and its
        // subscriptions across scene loads.
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // The handlers are added before OpenIAB.init, so they are in place for the supported or
        // not-supported result.
        OpenIABEventManager.billingSupportedEvent += BillingSupported;
        // A device without billing takes the same path as a failed query, so the mall shows the
        // same lost-query state.
        OpenIABEventManager.billingNotSupportedEvent += QueryFailed;
        OpenIABEventManager.queryInventorySucceededEvent += QueryInventorySucceeded;
        OpenIABEventManager.queryInventoryFailedEvent += QueryFailed;
        OpenIABEventManager.purchaseSucceededEvent += PurchaseSucceeded;
        OpenIABEventManager.purchaseFailedEvent += PurchaseFailed;
        OpenIABEventManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceeded;
        OpenIABEventManager.consumePurchaseFailedEvent += ConsumePurchaseFailed;
        OpenIAB.init(new Options());
    }

    void OnDestroy()
    {
        // Removes the same eight handlers, so the static events stop calling into this destroyed
        // object.
        OpenIABEventManager.billingSupportedEvent -= BillingSupported;
        OpenIABEventManager.billingNotSupportedEvent -= QueryFailed;
        OpenIABEventManager.queryInventorySucceededEvent -= QueryInventorySucceeded;
        OpenIABEventManager.queryInventoryFailedEvent -= QueryFailed;
        OpenIABEventManager.purchaseSucceededEvent -= PurchaseSucceeded;
        OpenIABEventManager.purchaseFailedEvent -= PurchaseFailed;
        OpenIABEventManager.consumePurchaseSucceededEvent -= ConsumePurchaseSucceeded;
        OpenIABEventManager.consumePurchaseFailedEvent -= ConsumePurchaseFailed;
    }

    public List<SkuDetails> GetDetails()
    {
        return details;
    }

    public void PurchaseProduct(string sku)
    {
        // The outcome arrives later through purchaseSucceededEvent or purchaseFailedEvent, not
        // from this call.
        OpenIAB.purchaseProduct(sku);
    }

    void BillingSupported()
    {
        OpenIAB.queryInventory(skus);
    }

    void QueryInventorySucceeded(Inventory inventory)
    {
        details = inventory.GetAllAvailableSkus();
        // A purchase that was bought but not yet consumed is consumed here, which credits it
        // through ConsumePurchaseSucceeded.
        foreach (Purchase p in inventory.GetAllPurchases())
        {
            OpenIAB.consumeProduct(p);
        }
        if (Panel_Mall.Instance != null)
        {
            Panel_Mall.Instance.QuerySuccess(details);
        }
    }

    void QueryFailed(string error)
    {
        Debug.LogWarning(error);
        if (Panel_Mall.Instance != null)
        {
            Panel_Mall.Instance.QueryLose();
        }
    }

    void PurchaseSucceeded(Purchase purchase)
    {
        // Nothing is credited here; if the consume fails, ConsumePurchaseFailed shows the error
        // and no reward is given.
        OpenIAB.consumeProduct(purchase);
    }

    void PurchaseFailed(int errorCode, string error)
    {
        ShowFailure(error);
    }

    void ConsumePurchaseFailed(string error)
    {
        ShowFailure(error);
    }

    void ShowFailure(string error)
    {
        Debug.LogWarning(error);
        if (Panel_Mall.Instance != null)
        {
            Panel_Mall.Instance.FailToBuy(error);
        }
        // A GiftScript found in the scene gets the error as well, wherever the purchase began.
        GiftScript gift = FindObjectOfType<GiftScript>();
        if (gift != null)
        {
            gift.FailToBuy(error);
        }
    }

    void ConsumePurchaseSucceeded(Purchase purchase)
    {
        // This pack only sets gift1001: no diamonds, no recharged flag and no save.
        if (purchase.Sku == "st_diamond_item4")
        {
            GiftScript.gift1001 = true;
            return;
        }
        GameData gd = DataManager.I.currData;
        // For example, st_giftbag_3 adds 2538 diamonds here and then 100000 gold below.
        gd.ChangeDiamond(GetDiamonds(purchase.Sku));
        if (purchase.Sku == "st_giftbag_3")
        {
            gd.ChangeGold(100000);
        }
        // The recharged flag is set and the save is attempted right after crediting, before the
        // mall's mask closes.
        gd.recharged = true;
        DataManager.I.TrySaveGameData();
        if (Panel_Mall.Instance != null)
        {
            Panel_Mall.Instance.CloseMask();
        }
    }

    static int GetDiamonds(string sku)
    {
        switch (sku)
        {
            case "st_giftbag5": return 6468;
            case "st_giftbag4": return 4268;
            case "st_giftbag_3": return 2538;
            case "st_giftbag_2": return 1638;
            case "st_giftbag_1": return 878;
            case "st_diamond_item1": return 68;
            case "st_diamond_item2": return 138;
            case "st_diamond_item3": return 348;
        }
        // An SKU without a case throws here, inside the consume event handler, before anything is
        // credited.
        throw new System.ArgumentException("Unknown sku " + sku);
    }
}
