/*
 * Plants a seed in the player's fruit land from the backpack. With no land it closes the backpack
 * and opens a dialog, and with locked land it shows a tip. Otherwise it updates the land data, and
 * that update can report a network error. After the update it plants only if the land holds
 * nothing, removes one seed when planting succeeds, and refreshes the land objects.
 */
using System;

public class FruitSeed:Item
{
	public enum Type
	{
		Normal,
		Miracle
	}

	public Type type;

	public override void ApplyUsingInPanel(int useAmount)
	{
		FruitLandData landData;
		FruitLandMgr.FindFruitLandData(out landData);
		if (landData == null)
		{
			GameUIControl.Instance.DeletePanel(GameUIType.Panel_Backpack);
			UISingleton<Panel_Money>.Instance.Show(false, 0);
			Panel_Main.Instance.TryFolding(true);
			MonoSingleton<UIDialogMenu>.Instance.Open(6006, null);
			return;
		}
		if (!landData.unlocked)
		{
			MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k230"));
			return;
		}
		// Runs once FruitLandMgr.OnUpdate finishes, so the state check uses landData as it stands
		// after the update.
		Action<bool> onUpdate = delegate (bool networkError)
		{
			GameUIControl.Instance.ShowTips(false, string.Empty);
			if (networkError)
			{
				return;
			}
			FruitLandData.State state = landData.state;
			if (state != FruitLandData.State.Nothing)
			{
				MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k229"));
			}
			else
			{
				GameUIControl.Instance.DeletePanel(GameUIType.Panel_Backpack);
				UISingleton<Panel_Money>.Instance.Show(false, 0);
				Panel_Main.Instance.TryFolding(true);
				Action<bool> onUpdateObjOnly = delegate (bool networkError2)
				{
					GameUIControl.Instance.ShowTips(false, string.Empty);
				};
				GameUIControl.Instance.ShowTips(true, Localization.Get("k245"));
				// Exactly one seed is removed, and only when TryPlant succeeds; useAmount is not
				// used.
				if (landData.TryPlant(base.database.hashId))
				DataManager.I.currData.UpdateItemAmount(base.database.hashId, -1);
				FruitLandMgr.OnUpdateObjOnly(false, onUpdateObjOnly);
			}
		};
		// The callback hides this loading tip before it checks for a network error, so the tip
		// also closes when the update fails.
		GameUIControl.Instance.ShowTips(true, Localization.Get("k900024"));
		FruitLandMgr.OnUpdate(onUpdate);
	}
}
