/*
 * A buff that forces the target to keep using the skill identified by hashId and raises the power
 * bonus reported by GetPower by addPower on each tick. The bonus keeps growing across ticks and
 * drops back to zero when the buff ends. The L-prefixed overrides repeat these steps on local
 * battle data and route the forced skill through RPCInBattle.
 */
using UnityEngine;

/// <summary>
/// 攻击增加 强制上一次技能并不能动
/// </summary>
public class Buff_ContinueAddPowerDonMove : BattleBuff
{
	public int addPower;
	/// <summary>
	/// Running bonus returned by GetPower. With addPower 10 it reads 10, 20, then 30 after three
	/// ticks. OnCopyFrom does not copy it, so a copy starts at 0.
	/// </summary>
	private int curAddPowerTotal;
	public Buff_ContinueAddPowerDonMove(){}
	public void Init(int addPower)
	{
		this.addPower=addPower;
	}
	public override void OnCopyFrom (BattleBuff rawBuff)
	{
		base.OnCopyFrom (rawBuff);
		this.addPower = (rawBuff as Buff_ContinueAddPowerDonMove).addPower;
	}
	public override BattleBuff Create ()
	{
		return new Buff_ContinueAddPowerDonMove();
	}
	public override void Affect (System.Action callback)
	{
		BattlePkm defer=Target();
		// The forced skill is given lifeTime-1 as its length. A buff with lifeTime 3 passes 2.
		defer.player.SetForceSkill(hashId,defer.inBagIndex,lifeTime-1,hashId);
		base.Affect (callback);
	}
	
	public override void Tick (System.Action callback)
	{
		curAddPowerTotal += addPower;
		
		base.Tick (callback);
	}
	
	public override void End (System.Action callback)
	{
		curAddPowerTotal = 0;
		base.End (callback);
	}
	
	public override int GetPower ()
	{
		return curAddPowerTotal;
	}
	
	#region Local Data
	public override void LAffect ()
	{
		LBattlePkm defer=LTarget();
		MonoSingleton<RPCInBattle>.Instance.SetForceSkill(defer.playerId,hashId,defer.inBagIndex,lifeTime-1,hashId);
	}
	
	public override void LTick ()
	{
		// Here base.LTick runs before the bonus grows, while Tick grows the bonus first.
		base.LTick ();
		curAddPowerTotal += addPower;
	}
	
	public override void LEnd ()
	{
		curAddPowerTotal = 0;
	}
	#endregion
}
