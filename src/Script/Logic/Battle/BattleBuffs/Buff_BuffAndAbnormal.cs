/*
 * Two independent rolls, each a 0 to 1 fraction tested against Random.value: one puts the target
 * into abnormalState, the other adds modifyRanks to a Pokemon. That Pokemon is the target when
 * ranksToTarget is true, otherwise the last skill actioner, taken from BattleMgr on the BattlePkm
 * path and from RPCInBattle on the LBattlePkm path. With ranksOdds 0.5 the stages change on about
 * half the uses, whatever the abnormal roll gave. Neither path undoes anything at the end.
 */
using System;

/// <summary>
/// 一定几率使目标进入异常状态, 并一定几率改变能力等级 (ranksToTarget 为 false 时改变的是技能使用者)
/// </summary>
public class Buff_BuffAndAbnormal : BattleBuff
{
    public AbnormalState abnormalState;
    public float abnormalOdds;
    public ModifyRanks modifyRanks = new ModifyRanks();
    public float ranksOdds;
    /// <summary>
    /// False sends the rank change to the last skill actioner instead of the target.
    /// </summary>
    public bool ranksToTarget;

    public override BattleBuff Create()
    {
        return new Buff_BuffAndAbnormal();
    }

    public void Init(AbnormalState abnormalState, float abnormalOdds, ModifyRanks modifyRanks, float ranksOdds, bool ranksToTarget)
    {
        this.abnormalState = abnormalState;
        this.abnormalOdds = abnormalOdds;
        this.modifyRanks = modifyRanks;
        this.ranksOdds = ranksOdds;
        this.ranksToTarget = ranksToTarget;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        Buff_BuffAndAbnormal src = rawBuff as Buff_BuffAndAbnormal;
        abnormalState = src.abnormalState;
        abnormalOdds = src.abnormalOdds;
        // Cloned so that copies never share one ModifyRanks.
        modifyRanks = src.modifyRanks.Clone();
        ranksOdds = src.ranksOdds;
        ranksToTarget = src.ranksToTarget;
    }

    public override void Affect(Action callback)
    {
        BattlePkm bp = Target();
        if (bp != null && UnityEngine.Random.value < abnormalOdds && bp.CanToAbnormalState(abnormalState))
            bp.SetAbnormalState(abnormalState);
        // When ranksToTarget is true and the target is gone, rp is null and the rank roll is
        // skipped.
        BattlePkm rp = ranksToTarget ? bp : MonoSingleton<BattleMgr>.Instance.GetLastSkillActioner();
        // Each application hands over its own clone, so the buff's modifyRanks is never the
        // receiver's object.
        if (rp != null && UnityEngine.Random.value < ranksOdds)
            rp.ModifyRanksAddValue(modifyRanks.Clone());
        base.Affect(callback);
    }

    public override void LAffect()
    {
        LBattlePkm bp = LTarget();
        if (bp != null && UnityEngine.Random.value < abnormalOdds && bp.CanToAbnormalState(abnormalState))
            bp.SetAbnormalState(abnormalState);
        LBattlePkm rp = ranksToTarget ? bp : MonoSingleton<RPCInBattle>.Instance.GetLastSkillActioner();
        if (rp != null && UnityEngine.Random.value < ranksOdds)
            rp.ModifyRanksAddValue(modifyRanks.Clone());
    }
}
