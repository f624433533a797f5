/*
 * Turns fruit into gold by adding goldUp for each unit of the absolute use amount. The message
 * reports the gold change measured before and after the call, not the product itself.
 */
using UnityEngine;

public class GoldFruit:Item
{
	public int goldUp;

	public override void ApplyUsingInPanel(int useAmount)
	{
		int gold = DataManager.I.currData.GetGold();
		int num = Mathf.Abs(useAmount);
		DataManager.I.currData.ChangeGold(goldUp * num);
		Panel_Backpack.Instance.Refresh(num);
		gold = DataManager.I.currData.GetGold() - gold;
		UISingleton<UIConfirmationBox>.Instance.Show(
			string.Format(Localization.Get("k5140"), GetName(), gold),
			null);
	}
}
