/*
 * Keeps the target unable to act while the buff lives. The target is cached when the buff is
 * applied. Each tick sets actionAble to false, which also reverts anything that turned it back on
 * mid-buff. End or release sets it back to true. OnRelease restores both the main and local
 * targets and then drops the references.
 */
using UnityEngine;

/// <summary>
/// 不可以动了
/// </summary>
public class Buff_DontMove : BattleBuff
{
	private BattlePkm targetPoke;
	private LBattlePkm lTargetPoke;
	public Buff_DontMove(){}
	
	public override BattleBuff Create ()
	{
		return new Buff_DontMove();
	}
	
	public override void Affect (System.Action callback)
	{
		targetPoke = Target();
		base.Affect (callback);
	}
	public override void Tick (System.Action callback)
	{
		// This is re-applied on every tick, not only once at apply time.
		if(targetPoke!=null && targetPoke.actionAble == true)
			targetPoke.actionAble = false;
		base.Tick (callback);
	}
	public override void End (System.Action callback)
	{
		if(targetPoke!=null && targetPoke.actionAble == false)
			targetPoke.actionAble = true;
		base.End (callback);
	}
	
	#region local data
	public override void LAffect ()
	{
		lTargetPoke = LTarget();
	}
	public override void LTick ()
	{
		if(lTargetPoke != null && lTargetPoke.actionAble == true)
			lTargetPoke.SetActionAble(false);
		base.LTick ();
	}
	public override void LEnd ()
	{
		if(lTargetPoke!=null && lTargetPoke.actionAble == false)
			lTargetPoke.SetActionAble(true);
	}
	
	/// <summary>
	/// The references are cleared after restoring, so a released buff cannot touch a target again.
	/// </summary>
	public override void OnRelease ()
	{
		if(lTargetPoke!=null && lTargetPoke.actionAble == false)
			lTargetPoke.SetActionAble(true);
		
		if(targetPoke!=null && targetPoke.actionAble == false)
			targetPoke.actionAble = true;
		
		targetPoke = null;
		lTargetPoke = null;
	}
	#endregion
}
