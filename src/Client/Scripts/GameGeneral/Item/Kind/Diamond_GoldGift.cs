/*
 * Grants Gold gold and Diamond diamonds, which default to 100000 and 0, through the backpack, the
 * mall after purchase, or a lottery. The backpack and lottery paths use the ICount overload of
 * EndSelect, which also sets the count and gift flag. The mall path uses the parameterless
 * overload, which returns a gold row and a diamond row.
 */
using System.Collections.Generic;
using LitJson;

public class Diamond_GoldGift : Item
{

    public HideValue Gold = 100000;
    public HideValue Diamond = 0;

    int useAmount;
    public override void ApplyUsingInPanel(int useAmount)
    {
        this.useAmount = useAmount;
        Panel_Backpack_SelectPanel.Instance.ShowSelectPokemonPanel(EndSelect);
    }

    string EndSelect(ICount icount)
    {
        DataManager.I.currData.ChangeGold(Gold);
        DataManager.I.currData.ChangeDiamond(Diamond);
        icount.isGiftPage = true;
        icount.count = useAmount;
        return string.Format(Localization.Get("k4009"), GetName());
    }

    List<MallShowString> EndSelect()
    {
        List<MallShowString> list = new List<MallShowString>();
        DataManager.I.currData.ChangeGold(Gold);
        DataManager.I.currData.ChangeDiamond(Diamond);
        list.Add(new MallShowString() { name = Localization.Get("k80001"), amount = Gold, icon = "icon_Resource_jinbi", hashId = 0 });
        list.Add(new MallShowString() { name = Localization.Get("k80003"), amount = Diamond, icon = "icon_Resource_zuanshi" });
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
    /// amount is ignored; the grant runs once, with count taken from whatever useAmount currently
    /// holds.
    /// </summary>
    public override void ApplyUsingInLottery(int amount)
    {
        EndSelect(new ICount());
    }
}
