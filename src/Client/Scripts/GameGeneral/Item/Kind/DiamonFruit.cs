/*
 * Grants diamonds from the backpack: it adds diamondUp times the absolute use amount and refreshes
 * the backpack with that amount. It then shows the diamond change read back afterwards; for
 * example, diamondUp 5 with useAmount -3 adds 15.
 */
using LitJson;
using UnityEngine;

public class DiamonFruit : Item
{
    public int diamondUp;

    public override void ApplyUsingInPanel(int useAmount)
    {
        int oldValue = DataManager.I.currData.GetDiamond();
        int shuliang = Mathf.Abs(useAmount);
        DataManager.I.currData.ChangeDiamond(diamondUp * shuliang);
        Panel_Backpack.Instance.Refresh(shuliang);
        oldValue = DataManager.I.currData.GetDiamond() - oldValue;
        UISingleton<UIConfirmationBox>.Instance.Show(string.Format(Localization.Get("k5137"), GetName(), oldValue), null);
    }
}
