/*
 * Gives one of each TemperCard in temperList as an inventory item, from the backpack, the mall or
 * a lottery. Both EndSelect overloads grant the cards the same way. A card already held goes up by
 * 1 through UpdateItemAmount, and a card not held is added as a new ItemData with amount 1. The
 * ICount overload also sets the backpack count and gift flag; the mall overload returns one
 * display row per card, each with amount 1.
 */
using System.Collections.Generic;

public class ExclusiveTemperPackage : Item
{
    public List<TemperCard> temperList = new List<TemperCard>();

    private int useAmount;

    public override void ApplyUsingInPanel(int useAmount)
    {
        this.useAmount = useAmount;
        Panel_Backpack_SelectPanel.Instance.ShowSelectPokemonPanel(EndSelect);
    }

    string EndSelect(ICount icount)
    {
        GameData gameData = DataManager.I.currData;
        // useAmount is whatever the last ApplyUsingInPanel stored on this instance, or 0 if none
        // did.
        icount.count = useAmount;
        icount.isGiftPage = true;
        for (int i = 0; i < temperList.Count; i++)
        {
            if (gameData.HasItem(temperList[i].database.hashId))
            {
                gameData.UpdateItemAmount(temperList[i].database.hashId, 1);
            }
            else
            {
                var item = new ItemData();
                item.hashId = temperList[i].database.hashId;
                item.amount = 1;
                gameData.AddItem(item);
            }
        }
        return string.Format(Localization.Get("k5139"), GetName());
    }

    List<MallShowString> EndSelect()
    {
        GameData gameData = DataManager.I.currData;
        List<MallShowString> list = new List<MallShowString>();
        for (int i = 0; i < temperList.Count; i++)
        {
            if (gameData.HasItem(temperList[i].database.hashId))
            {
                gameData.UpdateItemAmount(temperList[i].database.hashId, 1);
            }
            else
            {
                var item = new ItemData();
                item.hashId = temperList[i].database.hashId;
                item.amount = 1;
                gameData.AddItem(item);
            }
            list.Add(new MallShowString() { name = temperList[i].GetName(), amount = 1, icon = temperList[i].database.icon });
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
    /// amount is ignored; each card is granted once per call and the message is discarded.
    /// </summary>
    public override void ApplyUsingInLottery(int amount)
    {
        EndSelect(new ICount());
    }
}
