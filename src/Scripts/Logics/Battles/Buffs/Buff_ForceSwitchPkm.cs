/*
 * Makes the target's owner swap out its active creature. Affect records the target, its side, the
 * actioner and the target player's mode. If the actioner's skilllapse flag is clear, it replaces
 * the target's pending action with a Switch to a creature chosen by GetAppearancePkm. For NPC
 * players the switch happens only when the target owns more than one creature and the actioner is
 * at least as fast. Tick resets the actioner's flag and drops the list once lifeTime falls below
 * zero. The L methods repeat this flow through LBattleMgr and RPCInBattle, without the player-mode
 * branch.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 强制切换精灵
/// </summary>
public class Buff_ForceSwitchPkm : BattleBuff
{
    private BattlePkm m_Target; //被动方
    /// <summary>
    /// Side of the target; the actioner is looked up on the opposite side (!m_Teamleft).
    /// </summary>
    private bool m_Teamleft;
    private BattlePkm m_Self;  //主动方
    private int m_SelfPlayerId;
    /// <summary>
    /// Index of the last skill's actioner, taken in Affect and used to find m_Self.
    /// </summary>
    private int m_SelfPkmIndex;
    private PlayerMode m_PlayerMode;
    private BattleMode m_BattleMode;
    private BattlePlayer m_BattlePlayer;
    /// <summary>
    /// Shared by both pickers and kept between calls; when no creature is outside the bag, the pick
    /// falls back to whatever index was left here (initially 0).
    /// </summary>
    private int m_LastSwitchIndex;
    private List<BattlePkm> m_TargetPkmList;
     
    private LBattlePkm m_LTarget; //被动方
    private LBattlePkm m_LSelf;  //主动方
    private List<LBattlePkm> m_LTargetPkmList;

    public Buff_ForceSwitchPkm() { }

    public override BattleBuff Create()
    {
        return new Buff_ForceSwitchPkm();
    }
     

    /// <summary>
    /// Adds nothing beyond the base copy; all state fields are filled in by Affect or LAffect.
    /// </summary>
    public override void OnCopyFrom(BattleBuff rawBuff)
    {
        base.OnCopyFrom(rawBuff);
    }
     

    public override void Affect(Action callback)
    {
        m_Target = Target();
        m_Teamleft= m_Target.teamLeft;
        m_SelfPkmIndex = BattleMgr.Instance.GetLastSkillActioner().inBagIndex;
        m_PlayerMode = BattleMgr.Instance.GetPlayer(m_Teamleft,m_Target.playerId).mode;
        m_BattleMode = BattleMgr.Instance.mode;
        // Counts this use on the shared SkillMissHitDeal counter before any outcome is decided.
        SkillMissHitDeal.Instance.skillUseNum++;
        m_BattlePlayer = BattleMgr.Instance.GetPlayer(m_Teamleft, m_Target.playerId);

        //精灵切入机制
        m_Self = BattlePkm.GetPkmInTeam(m_SelfPlayerId, !m_Teamleft, m_SelfPkmIndex);
        if (!m_Self.skilllapse) //不使用技能失敗
        {
            ConfirmNextAction(m_PlayerMode, m_BattleMode);
        }
        else
        {
            BattleMsg.Log(string.Format("使用技能{0}失敗", SkillDataMgr.Instance.GetData(hashId).GetName()));
        }

        // The base Affect runs whether or not the switch path was taken.
        base.Affect(callback);
    }

    private void ConfirmNextAction(PlayerMode mode, BattleMode battleMode)
    {
        m_TargetPkmList = m_BattlePlayer.GetOwned();
        switch (mode)
        {
            case PlayerMode.NPC:
                BattlePkm switchPkm = null;
                // With one owned creature or none there is nothing to switch to, so only the
                // message is logged.
                if (m_TargetPkmList.Count <= 1)
                {
                    BattleMsg.Log("[6dd5d4]" + Localization.Get("k5081") + "[-]");
                    return;
                }
                
                switchPkm = GetAppearancePkm(m_TargetPkmList);

                // A speed tie counts for the actioner.
                if (m_Self.speed >= m_Target.speed)
                {
                    if (switchPkm != null)
                    {
                        BattleMgr.Instance.ChangeLastAction(MainAction.Switch, m_Target, switchPkm);
                    }
                    else if(switchPkm==null)
                    {
                        Debug.LogWarning("[Error] 没有可以出场的精灵");
                    }
                }
                else
                {
                    if (m_Self.speed < m_Target.speed)
                    {
                        BattleMsg.Log("[6dd5d4]" + Localization.Get("k5081") + "[-]");
                    }
                }

                break;
            // AI players never get a forced switch here; they only see the message, and only in
            // GodMonster mode.
            case PlayerMode.AI:
                if (battleMode == BattleMode.GodMonster)
                {
                    BattleMsg.Log("[6dd5d4]" + Localization.Get("k5081") + "[-]");
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sets m_LastSwitchIndex to the slot after each creature that is not in the bag, wrapping past
    /// the end to 0. With three creatures where only slot 0 is out, the pick is slot 1; if only
    /// slot 2 is out, the pick wraps to slot 0.
    /// </summary>
    public BattlePkm GetAppearancePkm(List<BattlePkm> targetPkmList)
    {
        for (int i = 0; i < targetPkmList.Count; i++)
        {
            if (!targetPkmList[i].inBag)
            {
                m_LastSwitchIndex = (i + 1);

                if (m_LastSwitchIndex >= targetPkmList.Count)
                {
                    m_LastSwitchIndex = 0;
                }
            }
        }
        // The pick is returned only if it is alive and in the bag; otherwise the caller logs a
        // warning and no switch is made.
        if (!targetPkmList[m_LastSwitchIndex].deaded && targetPkmList[m_LastSwitchIndex].inBag)
        {
            return targetPkmList[m_LastSwitchIndex];
        }
        return null;
    }

    public override void Tick(Action callback)
    {
        // Once lifeTime drops below zero, the actioner's skilllapse flag is cleared and the stored
        // list is emptied; m_Self must already have been set by Affect.
        if(lifeTime< 0)
        {
            m_Self.skilllapse = false;
            if (m_TargetPkmList != null)
                m_TargetPkmList.Clear();
            m_TargetPkmList = null;
        }
        base.Tick(callback);
    }

    public override void End(Action callback)
    {
        base.End(callback);
    }

    #region local data
    /// <summary>
    /// Unlike Affect, the actioner is found through the base's playerId and inBagIndex fields on
    /// the side opposite the target.
    /// </summary>
    public override void LAffect()
    {
        m_LTarget = LTarget();
        m_Teamleft = m_LTarget.teamLeft;
        SkillMissHitDeal.Instance.skillUseNum++;

        //精灵切入机制
        m_LSelf = MonoSingleton<LBattleMgr>.Instance.GetPkmInTeam(playerId, !m_Teamleft, inBagIndex);
        if (!m_LSelf.skilllapse)   //不使用技能失敗
        {
            LConfirmNextAction();
        }
        else
        {
            BattleMsg.Log(string.Format("使用技能失敗"));
        }

        base.LAffect();
    }

    private void LConfirmNextAction()
    {
        // Candidates come from LBattleMgr's bag list for the target's player; the count check
        // below mirrors the NPC branch.
        m_LTargetPkmList = MonoSingleton<LBattleMgr>.Instance.GetPkmsInBag(m_LTarget.playerId);

        LBattlePkm switchPkm = null;
        if (m_LTargetPkmList.Count <= 1)
        {
            BattleMsg.Log("[6dd5d4]" + Localization.Get("k5081") + "[-]");
            return;
        }

        switchPkm = LGetAppearancePkm(m_LTargetPkmList);

        if (m_LSelf.speed >= m_LTarget.speed)
        {
            if (switchPkm != null)
            {
                MonoSingleton<RPCInBattle>.Instance.LChangeLastAction(MainAction.Switch, m_LTarget, switchPkm);
            }
            else if (switchPkm == null)
            {
                Debug.LogWarning("[Error] 没有可以出场的精灵");
            }
        }
        else
        {
            if (m_LSelf.speed < m_LTarget.speed)
            {
                BattleMsg.Log("[6dd5d4]" + Localization.Get("k5081") + "[-]");
            }
        }
    }

    public LBattlePkm LGetAppearancePkm(List<LBattlePkm> targetPkmList)
    {
        for (int i = 0; i < targetPkmList.Count; i++)
        {
            if (!targetPkmList[i].inBag)
            {
                m_LastSwitchIndex = (i + 1);

                // The wrap bound is a fresh GetPkmsInBag count for the target's player, not
                // targetPkmList.Count.
                if (m_LastSwitchIndex >= MonoSingleton<LBattleMgr>.Instance.GetPkmsInBag(m_LTarget.playerId).Count)
                {
                    m_LastSwitchIndex = 0;
                }
            }
        }
        if (!targetPkmList[m_LastSwitchIndex].deaded && targetPkmList[m_LastSwitchIndex].inBag)
        {
            return targetPkmList[m_LastSwitchIndex];
        }
        return null;
    }

    public override void LTick()
    {
        if (lifeTime < 0)
        {
            // Same cleanup as Tick, applied to the L-path actioner and list.
            m_LSelf.skilllapse = false;
            if (m_LTargetPkmList != null)
                m_LTargetPkmList.Clear();
            m_LTargetPkmList = null;
        }
        base.LTick();
    }

    public override void LEnd()
    {
        base.LEnd();
    }

    #endregion
}
