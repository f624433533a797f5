/// <summary>
/// Clears an abnormal state: the one in tORemove, or any when tORemove is All. In the backpack, no
/// state or a different state keeps count 0 and returns a refusal; otherwise count becomes -1 and
/// the state becomes None. In battle a mismatch simply does nothing.
/// </summary>
public class RemoveAbnormal : Item
{
	public AbnormalState tORemove;

	public AbnormalState GetTORemove()
	{
		return tORemove;
	}

	public override void ApplyUsingInPanel(int useAmount)
	{
		Panel_Backpack_SelectPanel.Instance.ShowSelectPokemonPanel(EndSelect);
	}

	private string EndSelect(PokemonData pkm, ICount icount)
	{
		string name = pkm.GetDatabase().GetName();
		icount.count = 0;
		if (pkm.abnormal == AbnormalState.None)
		{
			return string.Format(Localization.Get("k8241"), GetName(), name);
		}
		AbnormalState state = pkm.abnormal;
		if (tORemove != AbnormalState.All && state != tORemove)
		{
			return string.Format(Localization.Get("k8243"), GetName(), name, state.GetName());
		}
		icount.count = -1;
		pkm.abnormal = AbnormalState.None;
		return string.Format(Localization.Get("k8242"), GetName(), name, state.GetName());
	}

	public override void ApplyUsingInBattle(BattlePkm target)
	{
		if (tORemove == AbnormalState.All || target.abnormal == tORemove)
		{
			target.SetAbnormalState(AbnormalState.None);
		}
	}
}
