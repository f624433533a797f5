/*
 * A delayed protection buff driven by affectRound. Each tick lowers the counter. When it reaches
 * 0, the target gains one SmallSkillCount and is flagged skillPhyInvincible. Below 0, lifeTime
 * becomes 0 and the buff expires. End clears the flag. The local path counts SmallSkillCount when
 * applied, sets invincibility at 0, and clears invincibility and skilllapse on end.
 */
using System;
using UnityEngine;
	
public class Buff_FailureToUse : BattleBuff {
	public ModifyRanks modifyRanks=new ModifyRanks();
	/// <summary>
	/// With 1, the first tick triggers the protection and the second tick expires the buff.
	/// </summary>
	public int affectRound=1;
	public Buff_FailureToUse(){}
	
	public void Init(int affectRound)
	{
		this.affectRound=affectRound;
	}
	
	public override BattleBuff Create ()
	{
		return new Buff_FailureToUse();
	}
	
	public override void OnCopyFrom (BattleBuff rawBuff)
	{
		base.OnCopyFrom (rawBuff);
		Buff_FailureToUse buff = rawBuff as Buff_FailureToUse;
		affectRound = buff.affectRound;
	}
	
	public override void Affect (Action callback)
	{
		base.Affect (callback);
	}
	
	public override void Tick (System.Action callback)
	{
		affectRound--;
		if(affectRound==0)
		{
			BattlePkm caster=Target();
			caster.SmallSkillCount++;
			caster.skillPhyInvincible=true;
		}
		if(affectRound<0)
			lifeTime=0;
		base.Tick (callback);
	}
	
	public override void End (System.Action callback)
	{
		BattlePkm caster=Target();
		caster.skillPhyInvincible=false;
		if(affectRound<0)
			lifeTime=0;
		
		base.End (callback);
	}
	
	#region local data
	public override void LAffect ()
	{
		LBattlePkm caster=LTarget();
		// The local path counts the skill use at apply time, while the main path counts it when
		// the counter reaches 0.
		caster.SmallSkillCount++;
		base.LAffect ();
	}
	public override void LTick ()
	{
		affectRound--;
		if(affectRound==0)
		{
			LBattlePkm caster=LTarget();
			caster.invincibility=true;
		}
		if(affectRound<0)
			lifeTime=0;
		base.LTick ();
	}
	public override void LEnd ()
	{
		LBattlePkm caster=LTarget();
		caster.invincibility=false;
		caster.skilllapse=false;
		if(affectRound<0)
			lifeTime=0;
	}
	#endregion
}
