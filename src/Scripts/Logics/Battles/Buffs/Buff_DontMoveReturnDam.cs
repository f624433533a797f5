/*
 * A stun that stores up incoming skill damage and returns it when it ends. Each application adds
 * the last skill's total damage to totalDmg. Each tick keeps the target from acting. End frees the
 * target and hits the first Pokémon of the opposing team with the stored damage times dmgScale.
 * The local path does the same through LBattleMgr and syncs the log via RPCInBattle.
 */
using UnityEngine;
using System.Collections.Generic;

public class Buff_DontMoveReturnDam : BattleBuff
{
	/// <summary>
	/// Accumulates over every Affect call. OnCopyFrom does not copy it, and End does not clear it.
	/// </summary>
	int totalDmg;
	public float dmgScale = 1f;
	public Buff_DontMoveReturnDam(){}
	public void Init(float dmgScale)
	{
		this.dmgScale = dmgScale;
	}
	public override void OnCopyFrom (BattleBuff rawBuff)
	{
		base.OnCopyFrom (rawBuff);
		this.dmgScale = (rawBuff as Buff_DontMoveReturnDam).dmgScale;
	}
	public override BattleBuff Create ()
	{
		return new Buff_DontMoveReturnDam();
	}
	
	public override void Affect (System.Action callback)
	{
		totalDmg += BattleMgr.Instance.GetLastSkillTotalDmgs();
		base.Affect (callback);
	}
	public override void Tick (System.Action callback)
	{
		BattlePkm defer = Target();
		if (defer != null)
		{
			defer.actionAble = false;
		}
		base.Tick (callback);
	}
	public override void End (System.Action callback)
	{
		BattlePkm defer = Target();
		if (defer != null)
		{
			defer.actionAble = true;
			List<BattlePkm> pkms = BattlePkm.GetAllPkms(!defer.teamLeft, false, false);
			// With an empty opposing team, the stored damage is dropped and only the target is
			// freed.
			if (pkms.Count > 0)
			{
				string skillName = SkillDataMgr.Instance.GetData(hashId).GetName();
				string logMsg = string.Format(Localization.Get("k900017"), skillName, pkms[0].pkmName);
				BattleMsg.Log(defer.teamLeft, logMsg);
				// Rounded up, then cut to 80% and rounded down for IsGod targets. For example, 95
				// × 1.5 = 142.5 gives 143, and a god target takes 114.
				int dmg = Mathf.CeilToInt(totalDmg * dmgScale);
				
				if (PokemonMgr.IsGod(pkms[0].hashId))
				{
					dmg = Mathf.FloorToInt(dmg * 0.8f);
				}
				
				pkms[0].ChangeHealth(-dmg);
			}
		}
		base.End (callback);
	}
	
	#region local data
	public override void LAffect ()
	{
		totalDmg += MonoSingleton<LBattleMgr>.Instance.lastTotalDmgs;
	}
	public override void LTick ()
	{
		base.LTick ();
		LBattlePkm defer = LTarget();
		if (defer != null)
		{
			defer.SetActionAble(false);
		}
	}
	public override void LEnd ()
	{
		LBattlePkm defer = LTarget();
		if (defer != null)
		{
			defer.SetActionAble(true);

			List<LBattlePkm> pkms = MonoSingleton<LBattleMgr>.Instance.GetPkmsInTeam2(!defer.teamLeft);
			if (pkms.Count > 0)
			{
				string skillName = SkillDataMgr.Instance.GetData(hashId).GetName();
				string logMsg = string.Format(Localization.Get("k900017"), skillName, pkms[0].pkmName);
				MonoSingleton<RPCInBattle>.Instance.SyncBattleMsgLog2(logMsg);
				int dmg = Mathf.CeilToInt(totalDmg * dmgScale);
				
				if (PokemonMgr.IsGod(pkms[0].hashId))
				{
					dmg = Mathf.FloorToInt(dmg * 0.8f);
				}
				
				pkms[0].ChangeHP(-dmg);
			}
		}
	}
	#endregion
}
