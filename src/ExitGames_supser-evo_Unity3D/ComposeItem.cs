/*
 * Shows one item's icon, name, owned amount, description and sell price in the serialized sprite
 * and labels. SetData looks up the item by ID and caches it, then RefreshData reads that cached
 * item, so SetData must run first.
 */
using System;
using UnityEngine;

[Serializable]
public class ComposeItem
{
    [SerializeField]
    UISprite comPoseItem;
    [SerializeField]
    UILabel itemName;
    [SerializeField]
    UILabel itemNum;
    [SerializeField]
    UILabel itemContent;
    [SerializeField]
    UILabel itemPrice;
    Item item;
    
    public void SetData(int itemID)
    {
        item = MonoSingleton<ItemMgr>.Instance.GetItem(itemID);
        RefreshData();
    }

    public void RefreshData()
    {
        comPoseItem.spriteName = item.database.icon;
        itemName.text = item.GetName();
        // The owned amount comes from the current save data and is inserted into a localized
        // format string.
        itemNum.text = string.Format(Localization.Get("k900028"), DataManager.I.currData.GetItemAmount(item.database.hashId, false));
        itemContent.text = item.GetDesc();
        itemPrice.text = item.database.sell.ToString();
    }
}
