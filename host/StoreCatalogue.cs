using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using OnePF;
using UnityEngine;

namespace GameHost
{
    /// <summary>
    /// The billing stand-in's catalogue (stubs/OnePF, OpenIAB.storeSkus), as the store's console would list the game's
    /// products: each real-money pack of the game's own mall data (MallDataMgr, group DiamondRecharge) under the sku the
    /// mall buys it by (Panel_Mall.GetTypeString), at its listed price in US dollars. Every purchase still ends unpaid.
    /// The host fills it at the start; the tests' player does the same.
    /// </summary>
    public static class StoreCatalogue
    {
        public static void Fill()
        {
            OpenIAB.storeSkus.Clear();
            MethodInfo skuOf = typeof(Panel_Mall).GetMethod("GetTypeString", BindingFlags.NonPublic | BindingFlags.Instance);
            object mall = RuntimeHelpers.GetUninitializedObject(typeof(Panel_Mall));   // GetTypeString reads no field
            foreach (Mall pack in Resources.Load<MallDataMgr>("MallDataMgr").GetMallsByGroup(Mall.GroupType.DiamondRecharge))
            {
                string price = pack.price_Android_HK.ToString("0.00", CultureInfo.InvariantCulture);
                OpenIAB.storeSkus.Add(new SkuDetails
                {
                    Sku = (string)skuOf.Invoke(mall, new object[] { pack.itemId }),
                    Title = "item_" + pack.itemId,
                    Price = "$" + price,
                    CurrencyCode = "USD",
                    PriceValue = price
                });
            }
        }
    }
}
