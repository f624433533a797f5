/// <summary>
/// Restores ppUp PP. In the backpack a full-PP Pokemon is refused with count 0, otherwise count
/// becomes -1 and name and amount are reported; in battle PP changes without a check.
/// </summary>
public class PPMedicine : Item
{
	public int ppUp;

	public int GetPPUpPer()
	{
		return ppUp;
	}

	public override void ApplyUsingInPanel(int useAmount)
	{
		Panel_Backpack_SelectPanel.Instance.ShowSelectPokemonPanel(EndSelect);
	}

	private string EndSelect(PokemonData pkm, ICount icount)
	{
		if (pkm.IsFullPP())
		{
			icount.count = 0;
			return Localization.Get("k6012");
		}
		icount.count = -1;
		pkm.ChangePP(ppUp);
		return string.Format(Localization.Get("k6015") + Localization.Get("k6014"), pkm.GetDatabase().GetName(), ppUp);
	}

	public override void ApplyUsingInBattle(BattlePkm target)
	{
		target.ChangePP(ppUp);
	}
}
