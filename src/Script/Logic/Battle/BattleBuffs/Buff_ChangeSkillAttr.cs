/*
 * For each of the target's skills whose current battle attribute equals from, writes to into
 * changgeSkillAttr and records the skill id in changed. End removes only those recorded entries
 * and leaves other overrides alone. The LBattlePkm path also sends each change through
 * RPCInBattle.SyncPkmChangeSkill, and on LEnd sends back each skill's attribute from SkillDataMgr.
 * OnCopyFrom does not copy changed, so a copy starts with an empty list.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 目标 from 属性的技能变为 to 属性
/// </summary>
public class Buff_ChangeSkillAttr : BattleBuff
{
    public BattleProp from;
    public BattleProp to;
    /// <summary>
    /// The skill ids this instance overrode, so that End removes nothing else.
    /// </summary>
    private List<int> changed = new List<int>();

    public override BattleBuff Create()
    {
        return new Buff_ChangeSkillAttr();
    }

    public void Init(BattleProp from, BattleProp to)
    {
        this.from = from;
        this.to = to;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        Buff_ChangeSkillAttr src = rawBuff as Buff_ChangeSkillAttr;
        from = src.from;
        to = src.to;
    }

    public override void Affect(Action callback)
    {
        BattlePkm bp = Target();
        if (bp != null)
        {
            foreach (SkillData sd in bp.skills)
            {
                // Compares the current battle attribute, which may already be another buff's
                // override, not the table attribute.
                if (bp.GetBattleSkillAttr(sd.hashId) == (int)from)
                {
                    bp.changgeSkillAttr[sd.hashId] = to;
                    changed.Add(sd.hashId);
                }
            }
        }
        base.Affect(callback);
    }

    public override void End(Action callback)
    {
        BattlePkm bp = Target();
        if (bp != null)
            changed.ForEach(id => bp.changgeSkillAttr.Remove(id));
        // Cleared so that a second End removes nothing.
        changed.Clear();
        base.End(callback);
    }

    public override void LAffect()
    {
        LBattlePkm bp = LTarget();
        if (bp == null)
            return;
        foreach (SkillData sd in bp.skills)
        {
            if (bp.GetBattleSkillAttr(sd.hashId) == (int)from)
            {
                bp.changgeSkillAttr[sd.hashId] = to;
                changed.Add(sd.hashId);
                MonoSingleton<RPCInBattle>.Instance.SyncPkmChangeSkill(playerId, inBagIndex, sd.hashId, (int)to);
            }
        }
    }

    public override void LEnd()
    {
        LBattlePkm bp = LTarget();
        if (bp == null)
            return;
        foreach (int id in changed)
        {
            bp.changgeSkillAttr.Remove(id);
            // Syncs the table attribute, not any earlier override still in changgeSkillAttr.
            MonoSingleton<RPCInBattle>.Instance.SyncPkmChangeSkill(playerId, inBagIndex, id, SkillDataMgr.Instance.GetData(id).attribute);
        }
        changed.Clear();
    }
}
