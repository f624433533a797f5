/*
 * Panel_Mall fills each row through these setters, and HashId ties the row to its item, which
 * GetItem looks up again from ItemMgr on each call.
 */
using UnityEngine;

// A goods row of Panel_Mall: icon, name, description, price with its currency icon, amount, buy button.
public class UIMallItem : MonoBehaviour
{
    public GameObject btn_buy;
    public UILabel lab_forDiamond;
    public UILabel lab_Name;
    public UILabel lab_Des;
    public UILabel lab_Down;
    public UILabel lab_Buy;
    public UISprite sp_Icon;
    public UISprite sp_PayType;

    public int HashId { get; set; }

    public void SetPayAmount(string price)
    {
        lab_forDiamond.text = price;
    }

    /// <summary>
    /// This overload shows an int price as its decimal text, for example 68 as "68".
    /// </summary>
    public void SetPayAmount(int price)
    {
        lab_forDiamond.text = price.ToString();
    }

    public void SetItemDes(string des)
    {
        lab_Des.text = des;
    }

    public void SetItemName(string itemName)
    {
        lab_Name.text = itemName;
    }

    /// <summary>数量大于1时显示 x数量</summary>
    public void SetDownLab(bool show, int amount)
    {
        lab_Down.gameObject.SetActive(show);
        // The text is set even when the label is hidden, for example amount 3 gives "x3".
        lab_Down.text = "x" + amount;
    }

    public void SetPayTypeIcon(Mall.TypeForBuy type)
    {
        if (type == Mall.TypeForBuy.Gold)
        {
            sp_PayType.spriteName = "icon_Resource_jinbi";
        }
        else if (type == Mall.TypeForBuy.Diamond)
        {
            sp_PayType.spriteName = "g_5";
        }
        else
        {
            // Any other TypeForBuy clears the sprite, so the row shows no currency icon, and
            // GetPayTypeIcon then returns an empty string.
            sp_PayType.spriteName = string.Empty;
        }
    }

    public void SetLabBuy(string text)
    {
        lab_Buy.text = text;
    }

    public void SetIconToSp(string icon)
    {
        sp_Icon.spriteName = icon;
    }

    public string GetIconName()
    {
        return sp_Icon.spriteName;
    }

    public string GetPayTypeIcon()
    {
        return sp_PayType.spriteName;
    }

    public Item GetItem()
    {
        // HashId must be set before this is called, since the item is looked up by it each time.
        return ItemMgr.Instance.GetItem(HashId);
    }
}
