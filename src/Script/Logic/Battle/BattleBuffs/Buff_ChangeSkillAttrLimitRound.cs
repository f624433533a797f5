/*
 * Change copies the target's changgeSkillAttr into saved, adds that copy to
 * changeSkillAttrBuffList, then points every skill whose damage type is not Buff to battleProp.
 * Restore replaces the whole map with the copy and takes it out of the list, so End returns
 * exactly the overrides that were there before. The LBattlePkm path syncs each changed skill
 * through RPCInBattle, and on LEnd syncs every skill's attribute after the restore. OnCopyFrom
 * copies only battleProp.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// buff持续的回合内, 目标的攻击技能都变为某属性; 结束时恢复原来的属性
/// (原来的临时属性保存在 changeSkillAttrBuffList 中)
/// </summary>
public class Buff_ChangeSkillAttrLimitRound : BattleBuff
{
    public BattleProp battleProp;
    /// <summary>
    /// Null whenever the change is not in force.
    /// </summary>
    private Dictionary<int, BattleProp> saved;

    public override BattleBuff Create()
    {
        return new Buff_ChangeSkillAttrLimitRound();
    }

    public void Init(BattleProp battleProp)
    {
        this.battleProp = battleProp;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        battleProp = (rawBuff as Buff_ChangeSkillAttrLimitRound).battleProp;
    }

    private void Change(BattlePkmBase bp, Action<int> onChanged)
    {
        // The copy is taken before any skill is overridden, so it holds only the overrides that
        // existed earlier.
        saved = new Dictionary<int, BattleProp>(bp.changgeSkillAttr);
        bp.changeSkillAttrBuffList.Add(saved);
        foreach (SkillData sd in bp.skills)
        {
            // Buff-type skills keep their attribute.
            if (SkillDataMgr.Instance.GetData(sd.hashId).damageType == DamageType.Buff)
                continue;
            bp.changgeSkillAttr[sd.hashId] = battleProp;
            if (onChanged != null) onChanged(sd.hashId);
        }
    }

    private void Restore(BattlePkmBase bp)
    {
        // A Restore without a Change before it does nothing.
        if (saved == null)
            return;
        // Clearing first also drops overrides that other buffs added while this one was active: if
        // skill A was overridden and skill B was added later, only A's entry comes back.
        bp.changgeSkillAttr.Clear();
        foreach (KeyValuePair<int, BattleProp> kv in saved)
            bp.changgeSkillAttr[kv.Key] = kv.Value;
        bp.changeSkillAttrBuffList.Remove(saved);
        // Reset so that a second Restore does nothing.
        saved = null;
    }

    public override void Affect(Action callback)
    {
        BattlePkm bp = Target();
        if (bp != null)
            Change(bp, null);
        base.Affect(callback);
    }

    public override void End(Action callback)
    {
        BattlePkm bp = Target();
        if (bp != null)
            Restore(bp);
        base.End(callback);
    }

    public override void LAffect()
    {
        LBattlePkm bp = LTarget();
        if (bp != null)
            Change(bp, id => MonoSingleton<RPCInBattle>.Instance.SyncPkmChangeSkill(playerId, inBagIndex, id, (int)battleProp));
    }

    public override void LEnd()
    {
        LBattlePkm bp = LTarget();
        if (bp == null)
            return;
        Restore(bp);
        // Syncs every skill, not only the changed ones, with whatever attribute the restored map
        // gives.
        foreach (SkillData sd in bp.skills)
            MonoSingleton<RPCInBattle>.Instance.SyncPkmChangeSkill(playerId, inBagIndex, sd.hashId, bp.GetBattleSkillAttr(sd.hashId));
    }
}
