/*
 * Clears the abnormal state of every team member listed for the target's side. The BattlePkm path
 * gets that list from BattlePkm.GetAllPkms, and the LBattlePkm path gets it from
 * LBattleMgr.GetPkmsInTeam2. Both use the target's teamLeft value.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// 清除对方全部异常状态
/// </summary>
public class Buff_RemoveAllAbs : BattleBuff
{

    public Buff_RemoveAllAbs()
    {

    }

    public override BattleBuff Create()
    {
        return new Buff_RemoveAllAbs();
    }

    public override void Affect(Action callback)
    {
        BattlePkm currentPKM = base.Target();
        if (currentPKM != null)
        {
            // The list is taken for the target's own teamLeft value; the two false flags are
            // passed to GetAllPkms as they stand.
            List<BattlePkm> pkms = BattlePkm.GetAllPkms(currentPKM.teamLeft, false, false);
            for (int i = 0, length = pkms.Count; i < length; ++i)
            {
                BattlePkm targetPkm = pkms[i];
                // Members already at AbnormalState.None are skipped, so SetAbnormalState only runs
                // for those that change.
                if (targetPkm.abnormal != AbnormalState.None)
                {
                    targetPkm.SetAbnormalState(AbnormalState.None);
                }
            }
        }

        base.Affect(callback);
    }
    public override void LAffect()
    {
        LBattlePkm currentPKM = base.LTarget();
        // Without a target, nobody is cleared.
        if (currentPKM == null)
        {
            return;
        }
        List<LBattlePkm> pkms = MonoSingleton<LBattleMgr>.Instance.GetPkmsInTeam2(currentPKM.teamLeft);
        for (int i = 0, length = pkms.Count; i < length; ++i)
        {
            LBattlePkm targetPkm = pkms[i];
            if (targetPkm.abnormal != AbnormalState.None)
            {
                targetPkm.SetAbnormalState(AbnormalState.None);
            }
        }
    }
}
