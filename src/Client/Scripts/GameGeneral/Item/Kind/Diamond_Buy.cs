/*
 * Adds Diamond to the player's diamonds once the mall runs its after-purchase step, and returns
 * one display row for that amount. If the mall panel is absent, only a warning is logged and
 * nothing is granted.
 */
using System.Collections.Generic;

public class Diamond_Buy : Item
{
    public HideValue Diamond = 0;
    public override void ApplyUsingByMallPanel()
    {
        if (Panel_Mall.Instance != null)
            Panel_Mall.Instance.ShowAfterBuyToUseInMallPanel(EndSelect);
        else
            UnityEngine.Debug.LogWarning("Panel_Mall object is Null, Please Check it!");
    }

    List<MallShowString> EndSelect()
    {
        List<MallShowString> list = new List<MallShowString>();
        DataManager.I.currData.ChangeDiamond(Diamond);
        list.Add(new MallShowString() { name = Localization.Get("k80003"), amount = Diamond, icon = "icon_Resource_zuanshi" });
        return list;
    }
}
