/*
 * Grants Diamond diamonds and adds Exp to exp2, from the backpack, after a mall purchase, or from
 * a lottery. Each entry point uses one of two EndSelect overloads: the ICount one sets the
 * backpack count and gift flag, and the parameterless one returns display rows for the mall.
 */
using System.Collections.Generic;
using LitJson;

public class Diamond_ExpGift : Item
{
    public HideValue Diamond = 0;
    public HideValue Exp = 0;
    int useAmount;
    public override void ApplyUsingInPanel(int useAmount)
    {
        this.useAmount = useAmount;
        Panel_Backpack_SelectPanel.Instance.ShowSelectPokemonPanel(EndSelect);
    }

    /// <summary>
    /// useAmount is whatever the last ApplyUsingInPanel call stored on this instance, so a lottery
    /// call with none before leaves it at 0.
    /// </summary>
    string EndSelect(ICount icount)
    {
        DataManager.I.currData.ChangeDiamond(Diamond);
        icount.count = useAmount;
        icount.isGiftPage = true;
        DataManager.I.currData.exp2 += Exp;
        return string.Format(Localization.Get("k4009"), GetName());
    }

    List<MallShowString> EndSelect()
    {
        List<MallShowString> list = new List<MallShowString>();
        DataManager.I.currData.ChangeDiamond(Diamond);
        list.Add(new MallShowString() { name = Localization.Get("k80003"), amount = Diamond, icon = "icon_Resource_zuanshi" });
        list.Add(new MallShowString() { name = Localization.Get("k80002"), amount = Exp, icon = "icon_Resource_jingyan" });
        DataManager.I.currData.exp2 += Exp;
        return list;
    }

    public override void ApplyUsingByMallPanel()
    {
        if (Panel_Mall.Instance != null)
            Panel_Mall.Instance.ShowAfterBuyToUseInMallPanel(EndSelect);
        else
            UnityEngine.Debug.LogError("Panel_Mall object is Null, Please Check it!");
    }

    /// <summary>
    /// amount is not used; the grant runs once per call and the returned message is discarded.
    /// </summary>
    public override void ApplyUsingInLottery(int amount)
    {
        EndSelect(new ICount());
    }
}
