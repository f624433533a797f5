/*
 * Keeps the target's stat ranks from being lowered while the buff lasts by turning off canSubValue
 * on its rank set. It turns canSubValue back on once lifeTime runs out. The starting lifeTime is
 * logged with message key k5050.
 */
using System;
/// <summary>
/// 保存状态
/// </summary>
public class Buff_SaveState : BattleBuff
{

    public Buff_SaveState()
    {
    }

    public override BattleBuff Create()
    {
        return new Buff_SaveState();
    }


    public override void Affect(Action callback)
    {
        BattleMsg.Log(string.Format(Localization.Get("k5050"), lifeTime));
        BattlePkm targetPkm = Target();
        // Target() is used here without a null check, so the buff relies on having a target when
        // applied.
        targetPkm.GetModifyRanks().canSubValue = false;
        base.Affect(callback);
    }

    public override void Tick(Action callback)
    {
        // Tick counts lifeTime down itself and calls the callback directly instead of going
        // through base.Tick.
        lifeTime--;
        if (lifeTime <= 0)
        {
            BattlePkm targetPkm = this.Target();
            targetPkm.GetModifyRanks().canSubValue = true;
        }
        LogicHelper.ExcuteCB(callback);
    }


    public override void LAffect()
    {
        LBattlePkm targetPkm = LTarget();
        targetPkm.GetModifyRanks().canSubValue = false;
        RPCInBattle.Instance.SyncBattleMsgLog2(string.Format(Localization.Get("k5050"), lifeTime));

    }
    public override void LTick()
    {
        // base.LTick runs first, and the check reads whatever lifeTime it leaves.
        base.LTick();
        if (lifeTime <= 0)
        {
            LBattlePkm targetPkm = this.LTarget();
            targetPkm.GetModifyRanks().canSubValue = true;
        }
    }
}
