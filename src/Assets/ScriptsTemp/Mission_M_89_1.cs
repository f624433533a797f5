/*
 * Plays a scripted mission cutscene as a chain of steps, each started from the previous step's
 * completion callback. HandleParam hides some NPCs, blocks player input and finds two NPCs in the
 * current area. The steps then run an exclamation mark, player walks, dialogs, camera pans and a
 * transition effect, and input is enabled again only in Procedure06. The fields set in HandleParam
 * are read by every later step, so the steps must run in this order. The saved load record of
 * "k16004" is rewritten twice, and other NPCs' saved load states are set to inactive.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mission_M_89_1 : Mission
{
    NPCBase m_FightMan;
    NPCBase m_RegimenBoss;

    PlayerControl player;

    /// <summary>
    /// Scratch move sequence, rebuilt for each walk and cleared after it is handed to the player.
    /// </summary>
    MoveCtrlNode m_Node;

    AreaTransition areaTran;

    List<NPCBase> m_NpcBase;
    NPCLoadData m_Npc;

    //隐藏npc列表
    List<string> m_NPCNameKey = new List<string> { "k15022", "k16041", "k16043", "k16044" };


    public override void HandleParam(MissionParam mp)
    {
        HideOtherNpc();

        player = PlayerControl.Instance;
        areaTran = AreaTransition.Instance;
        GameUIControl.Instance.NotAllowControl();

        // The second lookup is started only from the first lookup's final callback, and
        // Procedure00 is the second lookup's final callback, so the cutscene starts with both NPC
        // fields set.
        FindNPCInCurrArea((npc) =>
        {
            m_FightMan = npc;
        }, "k16004", () =>
        {
            FindNPCInCurrArea((npcB) =>
           {
               m_RegimenBoss = npcB;
           }, "k14038", Procedure00);
        });

        base.HandleParam(mp);
    }

    void Procedure00()
    {
        m_FightMan.RemoveTaskSign();
        MapManager.Instance.GetExcalmatoryMark().Play(m_FightMan, Procedure01);
    }

    void Procedure01()
    {
        m_Node = new MoveCtrlNode();
        // Step counts are tile-coordinate differences; for example, player tX 3 and fight man tX 7
        // give 7 - 3 + 1 = 5 steps right.
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.down, player.tY - m_FightMan.tY, 0.1f));
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.right, m_FightMan.tX - player.tX + 1, 0.1f));
        player.StartMove(m_Node, Procedure02);
        m_Node = null;
    }

    void Procedure02()
    {
        NPCLoadData ldk16004 = DataManager.I.currData.GetTaskNPCLoadData("k16004");

        // When no record exists, the data update is skipped and the cutscene still continues.
        if (ldk16004 != null)
        {
            ldk16004.battleState = NPCBattleState.DoNotBattle;
            ldk16004.missionId = GetNextMainMissionId();
            ldk16004.loadState = LoadState.LoadAndActive;
            ldk16004.areaType = GameAreaType.FT_T1_H8_L1;
            ldk16004.mapType = MapAreaType.TM_Fighting;
            ldk16004.taskSignType = TaskSignType.FinishM;
        }

        // The boss object is activated here so that it is visible when the camera pans to it
        // later.
        m_RegimenBoss.gameObject.SetActive(true);

        m_FightMan.TowardToRole(player);
        player.TowardToRole(m_FightMan);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure03);
    }

    void Procedure03()
    {
        m_Node = new MoveCtrlNode();
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
        m_FightMan.SetDirection(RoleDir.left);
        player.StartMove(m_Node, () =>
        {
            // The camera stops 8 tiles off the boss's tY, then Procedure04 pans onto the boss and
            // Procedure05 pans back to the same offset.
            MapCameraControl.Instance.Come(m_RegimenBoss.tX, m_RegimenBoss.tY - 1 * 8, Procedure04);
        });
    }

    void Procedure04()
    {
        MapCameraControl.Instance.Come(m_RegimenBoss.tX, m_RegimenBoss.tY, () =>
        {
            MonoSingleton<UIDialogMenu>.Instance.Open(successDialogId, Procedure05);
        });
    }

    void Procedure05()
    {
        MapCameraControl.Instance.Come(m_RegimenBoss.tX, m_RegimenBoss.tY - 1 * 8, () =>
        {
            areaTran.ShowPanel(true);
            // The transition is played with true here and with false in HideNpc, so the NPC swap
            // in HideNpc happens between the two plays.
            areaTran.Play(TranTexType.Accsee, true, HideNpc);
        });
    }

    //npc消失
    void HideOtherNpc(bool isShow = false)
    {
        // With the default false, this hides the NPCs listed in m_NPCNameKey; HideNpc passes true
        // to show them again. Keys with no NPC found are skipped.
        for (int i = 0, imax = m_NPCNameKey.Count; i < imax; i++)
        {
            NPCBase npcBase = RoleManager.Instance.GetNPCByNameKey(m_NPCNameKey[i]);
            if (npcBase != null)
            {
                npcBase.gameObject.SetActive(isShow);
            }
        }
    }

    void HideNpc()
    {
        // Deactivates every NPC listed for that area except "k16004".
        List<NPCCData> npcCData = RoleManager.Instance.GetNPCCData(MapAreaType.TM_Fighting, GameAreaType.FT_T1_H8_L4);
        
        for (int i = 0; i < npcCData.Count; i++)
        {
            if (!npcCData[i].nameKey.Equals("k16004"))
            {
                Debug.Log("npc1 =" + npcCData[i].nameKey);
                
                NPCBase npcBase = RoleManager.Instance.GetNPCByNameKey(npcCData[i].nameKey);
                
                if (npcBase != null)
                {
                    npcBase.gameObject.SetActive(false);
                }
            }
            
            // The restore and the second transition run on the last index, so with an empty list
            // Procedure06 is never reached.
            if (i == npcCData.Count-1)
            {
                HideOtherNpc(true);
                areaTran.Play(TranTexType.Accsee, false, ()=> {

                    MapCameraControl.Instance.Come(player.tX, player.tY, Procedure06);
                  });
            }
        }
        // This runs once after the loop, whether or not the list is empty.
        HideOtherNpc2();
    }

    void Procedure06()
    {
        areaTran.ShowPanel(false);

        NPCLoadData ldk16004 = DataManager.I.currData.GetTaskNPCLoadData("k16004");

        if (ldk16004 != null)
        {
            // The record now sends "k16004" into battle in area FT_T1_H8_L4, and SetState(3) runs
            // only when the record exists.
            ldk16004.battleState = NPCBattleState.BattleAndSendMissionParam;
            ldk16004.missionId = GetNextMainMissionId();
            ldk16004.loadState = LoadState.LoadAndActive;
            ldk16004.areaType = GameAreaType.FT_T1_H8_L4;
            ldk16004.mapType = MapAreaType.TM_Fighting;
            ldk16004.taskSignType = TaskSignType.ContinueM;


            SetState(3);

        }

        GameUIControl.Instance.AllowControl();
        // The dialog is opened after input is re-enabled and has no callback, so this is the last
        // step of the chain.
        MonoSingleton<UIDialogMenu>.Instance.Open(m_FightMan, null);
    }

    void HideOtherNpc2()
    {
        // Only saved load states change here; scene objects are not touched. Each key must have a
        // record, because the lookup result is used without a null check.
        DataManager.I.currData.GetNPCLoadData("k16002").loadState = LoadState.LoadAndInactive;
        DataManager.I.currData.GetNPCLoadData("k16003").loadState = LoadState.LoadAndInactive;
        DataManager.I.currData.GetNPCLoadData("k16020").loadState = LoadState.LoadAndInactive;
        DataManager.I.currData.GetNPCLoadData("k16005").loadState = LoadState.LoadAndInactive;
        DataManager.I.currData.GetNPCLoadData("k16006").loadState = LoadState.LoadAndInactive;
        DataManager.I.currData.GetNPCLoadData("k16007").loadState = LoadState.LoadAndInactive;
        DataManager.I.currData.GetNPCLoadData("k16008").loadState = LoadState.LoadAndInactive;
        DataManager.I.currData.GetNPCLoadData("k16009").loadState = LoadState.LoadAndInactive;
        DataManager.I.currData.GetNPCLoadData("k16010").loadState = LoadState.LoadAndInactive;
        DataManager.I.currData.GetNPCLoadData("k16011").loadState = LoadState.LoadAndInactive;
        DataManager.I.currData.GetNPCLoadData("k16012").loadState = LoadState.LoadAndInactive;
        DataManager.I.currData.GetNPCLoadData("k16013").loadState = LoadState.LoadAndInactive;
        DataManager.I.currData.GetNPCLoadData("k16014").loadState = LoadState.LoadAndInactive;
        DataManager.I.currData.GetNPCLoadData("k16018").loadState = LoadState.LoadAndInactive;
        DataManager.I.currData.GetNPCLoadData("k16019").loadState = LoadState.LoadAndInactive;
        DataManager.I.currData.GetNPCLoadData("k16017").loadState = LoadState.LoadAndInactive;
    }
}
