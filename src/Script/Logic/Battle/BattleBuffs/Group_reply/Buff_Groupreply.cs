/*
 * Heals the target and every member in the bag list by the fraction count of each one's own max
 * health. The BattlePkm path uses ChangeHealth for the active target and ChangeInbagHealth for
 * bagged members, and also clears their abnormal states. The L path sets health to current health
 * plus the heal, for the target and for the bag of the target's playerId, and does not touch
 * abnormal states.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Buff_Groupreply : BattleBuff
{
    /// <summary>
    /// Fraction of max health; example: 0.25 heals a member with 200 max health by FloorToInt(50) =
    /// 50.
    /// </summary>
    float count;//恢复量
    public Buff_Groupreply()
    {

    }

    public void Init(float healthReply)
    {
        count = healthReply;
    }

    public override BattleBuff Create()
    {
        return new Buff_Groupreply();
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        var ohr = rawBuff as Buff_Groupreply;
        this.count = ohr.count;
    }

    public override void Affect(Action callback)
    {
        BattlePkm targetPkm = Target();
        // GetSelfsInBag takes no argument, so this bag list is not tied to the target's player
        // here.
        List<BattlePkm> bagpkms = BattlePkm.GetSelfsInBag();
        targetPkm.ChangeHealth((int)Mathf.FloorToInt(targetPkm.maxHealth * this.count));
        targetPkm.SetAbnormalState(AbnormalState.None);
        for (int i = 0; i < bagpkms.Count; i++)
        {
            bagpkms[i].ChangeInbagHealth((int)Mathf.FloorToInt(bagpkms[i].maxHealth * this.count));
            bagpkms[i].SetAbnormalState(AbnormalState.None);
        }
        base.Affect(callback);
    }

    public override void Tick(Action callback)
    {
        base.Tick(callback);
    }

    public override void End(Action callback)
    {
        base.End(callback);
    }
    public override void LAffect()
    {
        LBattlePkm targetPkm = LTarget();
        // The bag is looked up by the target's playerId.
        List<LBattlePkm> collectionPkms = LBattleMgr.Instance.GetPkmsInBag(targetPkm.playerId);
        targetPkm.SetHealth((int)(targetPkm.health + Mathf.FloorToInt(targetPkm.maxHealth * this.count)));
        for (int i = 0; i < collectionPkms.Count; i++)
        {
            collectionPkms[i].SetInbagHealth((int)(collectionPkms[i].health + Mathf.FloorToInt(collectionPkms[i].maxHealth * this.count)));
        }
        base.LAffect();
    }
    public override void LTick()
    {
        base.LTick();
    }
    public override void LEnd()
    {

    }
}
