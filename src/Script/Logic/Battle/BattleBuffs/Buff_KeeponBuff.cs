/*
 * While the target is on the field, forces a skill on it for a random number of rounds, then gives
 * it the configured abnormal state when the buff ends. The state is applied only if the target is
 * still out and can take it. Affect and End use BattlePkm and its player, while LAffect and LEnd
 * do the same through LBattlePkm and RPCInBattle.
 */
using System;
using UnityEngine;

/// <summary>
/// 在场时增加异常状态
/// </summary>
public class Buff_KeeponBuff : BattleBuff
{
    public AbnormalState abnormalState;

    public Buff_KeeponBuff()
    {
    }

    public void Init(AbnormalState abnormalState)
    {
        this.abnormalState = abnormalState;
    }

    public override BattleBuff Create()
    {
        return new Buff_KeeponBuff();
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        this.abnormalState = (rawBuff as Buff_KeeponBuff).abnormalState;
    }

    public override void Affect(Action callback)
    {
        BattlePkm attPkm = Target();
        if ((attPkm != null) && (!attPkm.inBag))
        {
            // Unity's integer Random.Range excludes its maximum, so lifeTime is 2 or 3 and the
            // forced-skill count passed on is 1 or 2; hashId fills two of the arguments.
            lifeTime = UnityEngine.Random.Range(2, 4);
            attPkm.player.SetForceSkill(hashId, attPkm.inBagIndex, lifeTime - 1, hashId);
        }

        base.Affect(callback);
    }

    public override void End(Action callback)
    {
        BattlePkm targetPkm = Target();
        // Nothing is applied if the target has gone back to the bag or CanToAbnormalState refuses
        // the state; the buff just ends.
        if ((targetPkm != null) && (!targetPkm.inBag) && targetPkm.CanToAbnormalState(abnormalState))
        {
            targetPkm.SetAbnormalState(abnormalState);
        }
        base.End(callback);
    }
    public override void LAffect()
    {
        LBattlePkm attPkm = LTarget();
        if (attPkm == null || attPkm.inBag)
        {
            return;
        }
        lifeTime = UnityEngine.Random.Range(2, 4);
        RPCInBattle.Instance.SetForceSkill(attPkm.playerId, hashId, attPkm.inBagIndex, lifeTime - 1, hashId);
    }
    public override void LEnd()
    {
        LBattlePkm targetPkm = LTarget();
        if (targetPkm == null || targetPkm.inBag)
        {
            return;
        }
        if (targetPkm.CanToAbnormalState(abnormalState))
        {
            targetPkm.SetAbnormalState(abnormalState);
        }
    }
}
