/*
 * Serializable shop entry describing an item, its group, and how it is paid for, with enums for
 * grouping and payment type.
 */
using UnityEngine;
using System;
[Serializable]
public class Mall
{
    public int hashId;
    public int itemId;
    public GroupType group;

    //广告活动特别需求：安卓香港版商城中10元商品的价格需要配置为9.99$。
    public float price_Android_HK;

    public HideValue amount = (HideValue)0;

    public TypeForBuy buyType = TypeForBuy.Diamond;

    public HideValue payAmount = (HideValue)0;

    /// <summary>
    /// 商城分组
    /// </summary>
    public enum GroupType
	{
		None = 0,
		GiftPackage = 1,
		Boutique = 2,
		CheapGoods = 3,
        DiamondRecharge = 4,
        PreferentialActivities = 5,
		SkillBook = 6,
		Fuzhu = 7,
        Card = 8,
    }

	public enum TypeForBuy
	{
		/// <summary>
		/// 金币
		/// </summary>
		Gold = 4001,

		/// <summary>
		/// 钻石
		/// </summary>
		Diamond = 4003,

		/// <summary>
		/// 人民币
		/// </summary>
		RMB = 0,
    }
	
    /// <summary>
    /// Looks the item up through ItemMgr on every call; nothing is cached here.
    /// </summary>
    public Item GetItem()
    {
        return ItemMgr.Instance.GetItem(itemId);
    }
}
