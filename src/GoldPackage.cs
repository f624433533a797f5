/*
 * Grants gold, the getGoldCount amount, to the current save data. It can be used from the backpack
 * through the pokemon select panel, after a mall purchase, or as a lottery prize; each path uses
 * its own amount rule.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoldPackage:Item
{
	public HideValue getGoldCount = 0;

	private int useAmount;

	public int GetGoldCount()
	{
		return (int)getGoldCount;
	}

	public override void ApplyUsingInPanel(int useAmount)
	{
		this.useAmount = useAmount;
		// Stores useAmount for the ICount overload of EndSelect, which the select panel receives
		// here.
		Panel_Backpack_SelectPanel.Instance.ShowSelectPokemonPanel(EndSelect);
	}

	public override void ApplyUsingByMallPanel()
	{
		if (Panel_Mall.Instance != null)
		{
			Panel_Mall.Instance.ShowAfterBuyToUseInMallPanel(EndSelect);
		}
		else
		{
			Debug.LogWarning("Panel_Mall object is Null, Please Check it!");
		}
	}

	/// <summary>
	/// Mall path: grants getGoldCount once and returns a single display entry showing the gold
	/// icon.
	/// </summary>
	private List<MallShowString> EndSelect()
	{
		List<MallShowString> list = new List<MallShowString>();
		DataManager.I.currData.ChangeGold((int)getGoldCount);
		list.Add(new MallShowString
		{
			name = Localization.Get("k80001"),
			amount = (int)getGoldCount,
			hashId = 0,
			icon = "icon_Resource_jinbi"
		});
		return list;
	}

	/// <summary>
	/// Reports useAmount as the count but adds getGoldCount only once per call, not multiplied by
	/// the amount.
	/// </summary>
	private string EndSelect(ICount icount)
	{
		icount.isGiftPage = true;
		icount.count = useAmount;
		DataManager.I.currData.ChangeGold((int)getGoldCount);
		return string.Format(Localization.Get("k4009"), GetName());
	}

	public override void ApplyUsingInLottery(int amount)
	{
		// Scales by the draw count, e.g. 100 gold × 3 = 300.
		DataManager.I.currData.ChangeGold(GetGoldCount() * amount);
	}
}
