/*
 * Adds to the no-encount count the value of tType for each unit used. useAmount must be negative,
 * so zero or positive amounts are logged and ignored.
 */
using UnityEngine;

public class Insecticide:Item
{
	public enum TType
	{
		Normal = 100,
		Good = 200,
		Best = 300
	}

	public TType tType;

	public override void ApplyUsingInPanel(int useAmount)
	{
		UIConfirmationBox instance = UISingleton<UIConfirmationBox>.Instance;
		if (useAmount >= 0)
		{
			Debug.LogWarning("[Error] useAmount = " + useAmount);
			return;
		}
		GameData currData = DataManager.I.currData;
		int itemAmount = currData.GetItemAmount(base.database.hashId, false);
		// Rejects the use when stock cannot cover it; for example, 2 in stock with useAmount -3
		// gives -1.
		if (itemAmount + useAmount < 0)
		{
			instance.Show(Localization.Get("k5145"), null);
			return;
		}
		// The enum values act as multipliers; Good with useAmount -2 gives 2 * 200 = 400.
		int num = Mathf.Abs(useAmount) * (int)tType;
		currData.AddNoEncountCount(num);
		instance.Show(string.Format(Localization.Get("k5146"), num), null);
		Panel_Backpack.Instance.Refresh(-useAmount);
	}
}
