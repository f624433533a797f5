/*
 * A buff that, on the BattlePkm path, rolls abnormalOdds to put the target into abnormalState and
 * also stops the target's player leaving for rounds, through Buff_CantLeaveBattle.SetCantLeave.
 * End lifts that leave lock by the stored teamLeft2 and playerId2. The LBattlePkm path only rolls
 * the abnormal state; it sets no leave lock and has no LEnd. OnCopyFrom carries all four fields
 * over.
 */
using System;

/// <summary>
/// 一定几率使目标进入异常状态, 且 rounds 回合内不能逃跑
/// </summary>
public class Buff_AbnormalAndCantLeaveBattle : BattleBuff
{
    public AbnormalState abnormalState;
    public int rounds;
    public float abnormalOdds;
    public int skillId;

    public override BattleBuff Create()
    {
        return new Buff_AbnormalAndCantLeaveBattle();
    }

    public void Init(AbnormalState abnormalState, int rounds, float abnormalOdds, int skillId)
    {
        this.abnormalState = abnormalState;
        this.rounds = rounds;
        this.abnormalOdds = abnormalOdds;
        this.skillId = skillId;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        // rawBuff must be a Buff_AbnormalAndCantLeaveBattle, or src is null.
        Buff_AbnormalAndCantLeaveBattle src = rawBuff as Buff_AbnormalAndCantLeaveBattle;
        abnormalState = src.abnormalState;
        rounds = src.rounds;
        abnormalOdds = src.abnormalOdds;
        skillId = src.skillId;
    }

    public override void Affect(Action callback)
    {
        BattlePkm bp = Target();
        if (bp != null)
        {
            // abnormalOdds is a 0 to 1 fraction tested against Random.value, unlike the percents
            // in SkillDataInDB; 0.3 passes about three times in ten.
            if (UnityEngine.Random.value < abnormalOdds && bp.CanToAbnormalState(abnormalState))
                bp.SetAbnormalState(abnormalState);
            // The leave lock is set even when the abnormal roll fails.
            Buff_CantLeaveBattle.SetCantLeave(bp, rounds, skillId);
        }
        base.Affect(callback);
    }

    public override void End(Action callback)
    {
        // Removes by the stored team and player, so it runs even if the target is gone.
        Buff_BattleGroundMgr.Instance.RemoveCantLeave(teamLeft2, playerId2);
        base.End(callback);
    }

    public override void LAffect()
    {
        LBattlePkm bp = LTarget();
        if (bp != null && UnityEngine.Random.value < abnormalOdds && bp.CanToAbnormalState(abnormalState))
            bp.SetAbnormalState(abnormalState);
    }
}
