/*
 * Locks skill use on the buffed pokemon while the buff runs: Affect and End handle the BattlePkm
 * target, and LAffect and LEnd handle the LBattlePkm target. OnRelease turns the flag back on for
 * either target if it is still off, so a buff released without End does not leave skills locked.
 */
using UnityEngine;

/// <summary>
/// 技能不能使用 buff
/// </summary>
public class Buff_SkillNotUse : BattleBuff
{
    public override BattleBuff Create()
    {
        return new Buff_SkillNotUse();
    }

    public override void Affect(System.Action callback)
    {
        BattlePkm bp = Target();
        if (bp != null)
        {
            bp.skillAble = false;
        } 

        // A null target skips the flag but still passes the callback on to base.Affect.
        base.Affect(callback);
    }

    public override void End(System.Action callback)
    {
        BattlePkm bp = Target();
        if (bp != null)
        {
            bp.skillAble = true;
        }

        base.End(callback);
    }

    public override void LAffect()
    {
        LBattlePkm bp = LTarget();

        if (bp != null)
        {
            bp.SetSkillAble(false);
        }
    }

    public override void LEnd()
    {
        LBattlePkm bp = LTarget();

        if (bp != null)
        {
            bp.SetSkillAble(true);
        }
    }

    public override void OnRelease()
    {
        BattlePkm bp = Target();

        if (bp != null && bp.skillAble == false)
        {
            bp.skillAble = true;
        }

        LBattlePkm lbp = LTarget();

        if (lbp != null && lbp.skillAble == false)
        {
            lbp.SetSkillAble(true);
        }
    }
}
