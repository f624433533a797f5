/*
 * Shackles the target. On start it blocks switching and fixes a per-turn damage of maxHealth /
 * scale, floored and held between 1 and 200. Each tick deals that damage, and on end switching is
 * allowed again. target0 and target1 keep the target between calls, so Tick and End act on the one
 * chosen in Affect, and OnRelease clears them. Affect, Tick and End work on BattlePkm, and the L
 * methods work on LBattlePkm.
 */
using System;
using UnityEngine;

/// <summary>
/// 枷锁_对打
/// </summary>
public class Buff_ShacklesAtk : BattleBuff
{
    

    private BattlePkm target0;
    private LBattlePkm target1;
    private int scale;
    private int dmg;

    public Buff_ShacklesAtk()
    {

    }


    public override BattleBuff Create()
    {
        return new Buff_ShacklesAtk();
    }

    public override void OnRelease()
    {
        this.target0 = null;
        this.target1 = null;
    }

    public void Init(int Scale)
    {
        this.scale = Scale;
    }

    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
        // Only scale is copied; dmg and the target references are set when Affect or LAffect runs.
        this.scale = (rawBuff as Buff_ShacklesAtk).scale;
    }
    /// <summary>
    /// 开始时执行
    /// </summary>
    public override void Affect(Action callback)
    {
        
        target0 = Target();
        
        if (target0 == null)
        {
            lifeTime = 0;
        }
        else
        {
            Debug.Log("名子：" +target0.pkmName);
            target0.switchAble = false;
            // Example: maxHealth 350 and scale 8 give 43.75, floored to 43. maxHealth 3000 gives
            // 375, which is capped to 200.
            dmg = Mathf.FloorToInt(target0.maxHealth * 1f / scale);
            if (dmg < 1)
            {
                dmg = 1;
            }
            if (dmg > 200)
            {
                dmg = 200;
            }
        }
        base.Affect(callback);
    }
    /// <summary>
    /// 每回合执行
    /// </summary>
    public override void Tick(Action callback)
    {
       
        if (target0 == null)
        {

            lifeTime = 0;
        }
        else
        {
            if (target0.health > 0)
            {
                // The upper bound here is the full health, so a tick can bring health to 0.
                dmg = Mathf.Clamp(dmg, 1, (int)target0.health);
                if (dmg > 0)
                {
                    target0.ChangeHealth(-dmg);
                    BattleMsg.Log(target0.teamLeft, string.Format(Localization.Get("k900087"), target0.pkmName, dmg));
                }
            }
        }

        base.Tick(callback);
    }
    /// <summary>
    /// 结束时执行
    /// </summary>
    public override void End(Action callback)
    {
        if (target0 != null)
        {
            target0.switchAble = true;
        }
        base.End(callback);
    }

    public override void LAffect()
    {
        target1 = LTarget();
        if (target1 == null)
        {
            lifeTime = 0;
            return;
        }
        target1.SetSwitchAble(false);
        dmg = Mathf.FloorToInt(target1.maxHealth * 1f / scale);
        if (dmg < 1)
        {
            dmg = 1;
        }
        if (dmg > 200)
        {
            dmg = 200;
        }
    }
    public override void LTick()
    {
        if (target1 == null)
        {
            lifeTime = 0;
            return;
        }
        // Unlike Tick, this path spares the last point: nothing happens at health 1, and at 10
        // health a dmg of 43 deals 9.
        if (target1.health - 1 > 0)
        {
            dmg = Mathf.Clamp(dmg, 0, (int)target1.health - 1);
            if (dmg > 0)
            {
                target1.ChangeHP(-dmg);
                RPCInBattle.Instance.SyncBattleMsgLog(target1.sceneLeft, string.Format(Localization.Get("k900087"), target1.pkmName, dmg));
            }
        }
        base.LTick();
    }
    public override void LEnd()
    {
        if (target1 != null)
        {
            target1.SetSwitchAble(true);
        }
    }
}
