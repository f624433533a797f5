/*
 * Heals a pokemon by hpUp for each unit used, either on one chosen from the backpack or on either
 * kind of battle pokemon. Each path reports the measured HP change rather than hpUp.
 */
using UnityEngine;

public class HPMedicine:Item
{
	public int hpUp;

	/// <summary>
	/// Keeps the amount from ApplyUsingInPanel, because the selection panel calls EndSelect later
	/// without passing an amount.
	/// </summary>
	private int useAmount;

	public override void ApplyUsingInPanel(int useAmount)
	{
		this.useAmount = useAmount;
		Panel_Backpack_SelectPanel.Instance.ShowSelectPokemonPanel(EndSelect);
	}

	private string EndSelect(PokemonData pkm, ICount icount)
	{
		PokemonDataInDB database = pkm.GetDatabase();
		if (database == null)
		{
			icount.count = 0;
			return string.Format(Localization.Get("k4011"), pkm.hashId);
		}
		string name = database.GetName();
		if (pkm.IsFullHealth())
		{
			icount.count = 0;
			return string.Format(Localization.Get("k8239"), name);
		}
		// The count is set before the 0 HP check, which sets it back to 0, so a pokemon with no HP
		// is never healed.
		icount.count = useAmount;
		int hp = (int)pkm.hp;
		if (pkm.hp == 0)
		{
			icount.count = 0;
			return string.Format(Localization.Get("k900088"), name);
		}
		pkm.ChangeHP(hpUp * Mathf.Abs(useAmount));
		hp = (int)(pkm.hp - hp);
		return string.Format(Localization.Get("k8240"), name, GetName(), name, hp);
	}

	public override void ApplyUsingInBattle(BattlePkm target)
	{
		int hp = (int)target.health;
		// Pokemon in the bag go through a separate health change from active ones.
		if (!target.inBag)
		{
			target.ChangeHealth(hpUp);
		}
		else
		{
			target.ChangeInbagHealth(hpUp);
		}
		hp = (int)(target.health - hp);
		BattleMsg.Log(string.Format(Localization.Get("k4012"), target.pkmName, hp), null);
	}

	public int GetHPUpPer()
	{
		return hpUp;
	}

	public override void ApplyUsingInBattle(LBattlePkm target)
	{
		if (target == null)
		{
			return;
		}
		int hp = (int)target.health;
		target.ChangeHP(hpUp);
		hp = (int)(target.health - hp);
		MonoSingleton<RPCInBattle>.Instance.SyncBattleMsgLog2(string.Format(Localization.Get("k5144"), target.pkmName, hp));
	}
}
