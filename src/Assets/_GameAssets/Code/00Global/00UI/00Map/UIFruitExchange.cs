/*
 * Runs the fruit exchange list. UpdatePanel shows the count of item 3601 and builds one row per
 * exchange from FruitLandMgr, reusing rows and cloning the prefab as needed. A row's buy button
 * calls ClickBtnBuy, which fills UIFruitExchangeTips with the exchange's first output and its
 * price and passes ClickBtnAccept as the accept action. Accepting pays, updates the count and
 * reopens the tips with fresh data.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIFruitExchange : UISingleton<UIFruitExchange>
{
    [SerializeField]
    GameObject btnBack;
    [SerializeField]
    UITable tab;
    [SerializeField]
    UIScrollView sv;
    [SerializeField]
    GameObject prefab;
    [SerializeField]
    UILabel labFruitNum;

    /// <summary>
    /// Id of the exchange last shown in the tips; ClickBtnAccept reads it back.
    /// </summary>
    int currExchange;

    public void UpdateFruitNum()
    {
        labFruitNum.text = "[b]" + DataManager.I.currData.GetItemAmount(3601, false).ToString() + "[/b]";
    }

    public void UpdatePanel()
    {
        UpdateFruitNum();
        UIEventListener.Get(btnBack).onClick = ClickBtnBack;

        List<Exchange> exchanges = MonoSingleton<FruitLandMgr>.Instance.GetAllExchages();
        List<UIFruitExchangeItem> items = new List<UIFruitExchangeItem>();
        int count = exchanges.Count;

        items.AddRange(tab.transform.GetComponentsInChildren<UIFruitExchangeItem>());
        prefab.SetActive(true);
        while (items.Count < count)
        {
            items.Add(NGUITools.AddChild(tab.gameObject, prefab).GetComponent<UIFruitExchangeItem>());
        }
        prefab.SetActive(false);

        for (int i = 0; i < count; i++)
        {
            items[i].UpdatePanel(exchanges[i]);
        }
        tab.Reposition();
        sv.ResetPosition();
    }

    public void ClickBtnBuy(int id)
    {
        currExchange = id;
        UIFruitExchangeTips.Data tipsData = new UIFruitExchangeTips.Data();
        Exchange ech = MonoSingleton<FruitLandMgr>.Instance.GetExchange(currExchange);
        Item item = MonoSingleton<ItemMgr>.Instance.GetItem(ech.output.itemIds[0]);
        // If the output item is missing, the icon, title, description and owned count keep their
        // defaults.
        if (item != null)
        {
            tipsData.icon = item.database.icon;
            tipsData.title = item.GetName();
            tipsData.desc = item.GetDescInfo();
            tipsData.numHas = DataManager.I.currData.GetItemAmount(item.database.hashId, false);
        }
        tipsData.numGet = ech.output.itemAmounts[0];
        // A gold price takes precedence over item input. Otherwise the first input item's icon and
        // amount are used, and nothing is set if that item is missing.
        if (ech.input.gold > 0)
        {
            tipsData.payType = "money- (3)";
            tipsData.pay = ech.input.gold;
        }
        else
        {
            Item input = MonoSingleton<ItemMgr>.Instance.GetItem(ech.input.itemIds[0]);
            if (input != null)
            {
                tipsData.payType = input.database.icon;
                tipsData.pay = ech.input.itemAmounts[0];
            }
        }
        tipsData.onAccept = ClickBtnAccept;
        UISingleton<UIFruitExchangeTips>.Instance.OpenPanel(tipsData);
    }

    private void ClickBtnAccept()
    {
        Exchange ech = MonoSingleton<FruitLandMgr>.Instance.GetExchange(currExchange);
        // The exchange is fetched again by id and checked before paying; when the input is short,
        // only a tip is shown.
        if (!ech.HasEnoughInput())
        {
            MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k4003"));
            return;
        }
        ech.PayAndGet();
        UpdateFruitNum();
        // Reopening the tips updates the owned count after the trade.
        ClickBtnBuy(currExchange);
    }

    void ClickBtnBack(GameObject go)
    {
        UISingleton<Panel_Money>.Instance.Show(false, 0);//隐藏货币
        GameUIControl.Instance.DeletePanel((gameObject));
    }
}
