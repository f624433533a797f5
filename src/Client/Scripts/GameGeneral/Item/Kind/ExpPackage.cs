/*
 * Adds experience to the player's exp2. Backpack use opens the creature-select panel, and its
 * callback adds getExpCount once, whatever useAmount is. A mall purchase adds it once and returns
 * one display row. A lottery multiplies by the amount drawn.
 */
using System.Collections.Generic;
using LitJson;

public class ExpPackage : Item
{
    public HideValue getExpCount = 0;

    int useAmount;

    public int GetExpCount()
    {
        return getExpCount;
    }

    public override void ApplyUsingInPanel(int useAmount)
    {
        this.useAmount = useAmount;
        Panel_Backpack_SelectPanel.Instance.ShowSelectPokemonPanel(EndSelect);
    }

    string EndSelect(ICount icount)
    {
        icount.count = useAmount;
        icount.isGiftPage = true;
        DataManager.I.currData.exp2 += getExpCount;
        return string.Format(Localization.Get("k4009"), GetName());
    }

    List<MallShowString> EndSelect()
    {
        DataManager.I.currData.exp2 += getExpCount;
        return new List<MallShowString>() { new MallShowString() { name = Localization.Get("k80002"), amount = getExpCount, icon = "icon_Resource_jingyan", hashId = 0 } };
    }

    public override void ApplyUsingByMallPanel()
    {
        if (Panel_Mall.Instance != null)
            Panel_Mall.Instance.ShowAfterBuyToUseInMallPanel(EndSelect);
        else
            UnityEngine.Debug.LogWarning("Panel_Mall object is Null, Please Check it!");
    }

    public override void ApplyUsingInLottery(int amount)
    {
        // Unlike the other paths this scales by amount, e.g. getExpCount 50 with amount 3 adds
        // 150.
        DataManager.I.currData.exp2 += GetExpCount() * amount;
    }
}
