/*
 * Grants Diamond diamonds and each entry of addItem, from the backpack, the mall or a lottery. The
 * ICount overload, used by the backpack and lottery, adds every non-null entry by hashId and
 * amount. The parameterless mall overload also builds a display row for each item it grants.
 */
using System.Collections.Generic;
using LitJson;

public class Diamond_PropGift : Item
{


    public HideValue Diamond = 0;
    public List<ItemData> addItem = new List<ItemData>();

    int useAmount;
    public override void ApplyUsingInPanel(int useAmount)
    {
        this.useAmount = useAmount;
        Panel_Backpack_SelectPanel.Instance.ShowSelectPokemonPanel(EndSelect);
    }

    string EndSelect(ICount icount)
    {
        DataManager.I.currData.ChangeDiamond(Diamond);
        icount.count = useAmount;
        icount.isGiftPage = true;
        for (int i = 0, max = addItem.Count; i < max; i++)
        {
            ItemData _item = addItem[i];
            if (_item == null)
            {
                continue;
            }
            DataManager.I.currData.UpdateItemAmount(_item.hashId, _item.amount);
        }
        return string.Format(Localization.Get("k4009"), GetName());
    }

    List<MallShowString> EndSelect()
    {
        List<MallShowString> list = new List<MallShowString>();
        DataManager.I.currData.ChangeDiamond(Diamond);
        list.Add(new MallShowString() { name = Localization.Get("k80003"), amount = Diamond, icon = "icon_Resource_zuanshi" });
        for (int i = 0, max = addItem.Count; i < max; i++)
        {
            ItemData _item = addItem[i];
            if (_item == null)
            {
                continue;
            }
            // In the mall path, an entry whose Get returns null is skipped entirely, so it is
            // neither shown nor granted; the ICount path grants such an entry anyway.
            Item _item1 = _item.Get();
            if (_item1 == null)
            {
                continue;
            }
            list.Add(new MallShowString() { name = _item1.GetName(), amount = _item.amount, icon = _item1.database.icon });
            DataManager.I.currData.UpdateItemAmount(_item.hashId, _item.amount);
        }
        return list;
    }

    public override void ApplyUsingByMallPanel()
    {
        if (Panel_Mall.Instance != null)
            Panel_Mall.Instance.ShowAfterBuyToUseInMallPanel(EndSelect);
        else
            UnityEngine.Debug.LogWarning("Panel_Mall object is Null, Please Check it!");
    }

    /// <summary>
    /// amount is ignored; the grant runs once, with count from the stored useAmount.
    /// </summary>
    public override void ApplyUsingInLottery(int amount)
    {
        EndSelect(new ICount());
    }
}
