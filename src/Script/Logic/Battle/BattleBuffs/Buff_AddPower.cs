/*
 * Scales the power of one BattleProp's skills for a whole team through DmgScale.Set, keyed by the
 * prop's int value and the team. Affect and LAffect set the scale, and End and LEnd put it back to
 * 1. The BattlePkm path keys the team by teamLeft2, the LBattlePkm path by teamLeft.
 */
using System;

/// <summary>
/// 某属性的技能威力加成 (本方全体, DmgScale)
/// </summary>
public class Buff_AddPower : BattleBuff
{
    public BattleProp battleProp;
    /// <summary>
    /// 1 means no change; Init sets the real factor.
    /// </summary>
    public float scale = 1f;

    public override BattleBuff Create()
    {
        return new Buff_AddPower();
    }

    public void Init(BattleProp battleProp, float scale)
    {
        this.battleProp = battleProp;
        this.scale = scale;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        Buff_AddPower src = rawBuff as Buff_AddPower;
        battleProp = src.battleProp;
        scale = src.scale;
    }

    public override void Affect(Action callback)
    {
        DmgScale.Set((int)battleProp, scale, teamLeft2);
        base.Affect(callback);
    }

    public override void End(Action callback)
    {
        // Resets to 1 rather than to any earlier value, so a second buff on the same prop and team
        // is undone here too.
        DmgScale.Set((int)battleProp, 1f, teamLeft2);
        base.End(callback);
    }

    public override void LAffect()
    {
        DmgScale.Set((int)battleProp, scale, teamLeft);
    }

    public override void LEnd()
    {
        DmgScale.Set((int)battleProp, 1f, teamLeft);
    }
}
