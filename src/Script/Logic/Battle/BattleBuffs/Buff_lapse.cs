/*
 * Adds one to the target's SkillCount, then runs a short countdown on affectRound. When a tick
 * brings the countdown to zero the target becomes invincible, and once it drops below zero the
 * buff ends itself. End and LEnd clear invincibility and skilllapse. The BattlePkm and LBattlePkm
 * paths follow the same steps.
 */
using UnityEngine;
using System;

/// <summary>
/// 让技能跳过n回合
/// </summary>
public class Buff_lapse : BattleBuff
{
    public ModifyRanks modifyRanks = new ModifyRanks();
    public int affectRound = 1;

    public Buff_lapse()
    {

    }

    public void Init(int affectRound)
    {
        this.affectRound = affectRound;
    }

    public override BattleBuff Create()
    {
        return new Buff_lapse();
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        Buff_lapse ohr = rawBuff as Buff_lapse;
        this.affectRound = ohr.affectRound;
    }

    public override void Affect(Action callback)
    {
        BattlePkm targetPkm = Target();
        // SkillCount goes up once for each application of the buff.
        targetPkm.SkillCount++;
        base.Affect(callback);
    }

    public override void Tick(Action callback)
    {
        // Example with affectRound 1: the first tick takes it to 0 and sets invincibility, and the
        // second takes it to -1 and zeroes lifeTime.
        affectRound--;
        if (affectRound == 0)
        {
            BattlePkm targetPkm = Target();
            targetPkm.invincibility = true;
        }
        if (affectRound < 0)
        {
            lifeTime = 0;
        }
        base.Tick(callback);
    }

    public override void End(Action callback)
    {
        BattlePkm targetPkm = Target();
        targetPkm.invincibility = false;
        targetPkm.skilllapse = false;
        if (affectRound < 0)
        {
            lifeTime = 0;
        }
        base.End(callback);
    }

    public override void LAffect()
    {
        LBattlePkm targetPkm = LTarget();
        targetPkm.SkillCount++;
        base.LAffect();
    }
    public override void LTick()
    {
        // Same countdown as Tick, using LTarget and then base.LTick.
        affectRound--;
        if (affectRound == 0)
        {
            LBattlePkm targetPkm = LTarget();
            targetPkm.invincibility = true;
        }
        if (affectRound < 0)
        {
            lifeTime = 0;
        }
        base.LTick();
    }
    public override void LEnd()
    {
        LBattlePkm targetPkm = LTarget();
        targetPkm.invincibility = false;
        targetPkm.skilllapse = false;
        if (affectRound < 0)
        {
            lifeTime = 0;
        }
    }
}
