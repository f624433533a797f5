/*
 * Hands the buff's id, abnormalState and rounds to Buff_BattleGroundMgr.SetGround on both paths;
 * it defines no End of its own.
 */
using System;

/// <summary>
/// 改变场地: rounds 回合内场上精灵不会进入某种异常状态
/// </summary>
public class Buff_ChangeGround : BattleBuff
{
    public AbnormalState abnormalState;
    public int rounds;

    public override BattleBuff Create()
    {
        return new Buff_ChangeGround();
    }

    public void Init(AbnormalState abnormalState, int rounds)
    {
        this.abnormalState = abnormalState;
        this.rounds = rounds;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        Buff_ChangeGround src = rawBuff as Buff_ChangeGround;
        abnormalState = src.abnormalState;
        rounds = src.rounds;
    }

    public override void Affect(Action callback)
    {
        // hashId is this buff's own id, from BattleBuff.
        Buff_BattleGroundMgr.Instance.SetGround(hashId, abnormalState, rounds);
        base.Affect(callback);
    }

    public override void LAffect()
    {
        Buff_BattleGroundMgr.Instance.SetGround(hashId, abnormalState, rounds);
    }
}
