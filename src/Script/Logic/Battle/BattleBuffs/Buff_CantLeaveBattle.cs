/*
 * Affect stops the target's player leaving for rounds, through Buff_BattleGroundMgr keyed by team
 * and playerId, and records skillId on that player. End lifts the lock by teamLeft2 and playerId2.
 * SetCantLeave is static and is also called by Buff_AbnormalAndCantLeaveBattle. There are no
 * LBattlePkm overrides.
 */
using System;

/// <summary>
/// 缠绕: rounds 回合内目标的玩家不能逃跑
/// </summary>
public class Buff_CantLeaveBattle : BattleBuff
{
    public int rounds;
    public int skillId;

    public override BattleBuff Create()
    {
        return new Buff_CantLeaveBattle();
    }

    public void Init(int rounds, int skillId)
    {
        this.rounds = rounds;
        this.skillId = skillId;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        Buff_CantLeaveBattle src = rawBuff as Buff_CantLeaveBattle;
        rounds = src.rounds;
        skillId = src.skillId;
    }

    public override void Affect(Action callback)
    {
        BattlePkm bp = Target();
        if (bp != null)
            SetCantLeave(bp, rounds, skillId);
        base.Affect(callback);
    }

    public override void End(Action callback)
    {
        Buff_BattleGroundMgr.Instance.RemoveCantLeave(teamLeft2, playerId2);
        base.End(callback);
    }

    public static void SetCantLeave(BattlePkm bp, int rounds, int skillId)
    {
        // The lock belongs to the player's side, not to this one Pokemon.
        Buff_BattleGroundMgr.Instance.SetCantLeave(bp.teamLeft, bp.playerId, rounds);
        BattlePlayer player = bp.player;
        // Without a player only the lock is set; leaveSKILLID is left as it was.
        if (player != null)
            player.leaveSKILLID = skillId;
    }
}
