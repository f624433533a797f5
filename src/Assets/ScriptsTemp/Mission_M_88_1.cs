/*
 * Plays a short scene with the NPCs keyed k16004 and k16003. Player input is blocked at the start
 * and is given back by whichever branch ends the scene. The k16004 lookup starts a callback chain:
 * an exclamation mark, both roles turning to face each other, and a pickup dialog. Procedure03
 * then checks whether the player holds item 3163. If so, a door opens, the NPC walks a short path
 * and Procedure06 rewrites the saved load data for k16004 and k14038. If not, a failure dialog
 * runs and only input is restored.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mission_M_88_1 : Mission
{
    NPCBase m_FightMan;
    NPCBase m_LegionElite;

    PlayerControl player;

    MoveCtrlNode m_Node;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        // Procedure00 is passed as the continuation and reads m_FightMan, so it relies on this
        // setter having stored the NPC first.
        FindNPCInCurrArea((npc) =>
        {
            m_FightMan = npc;
        }, "k16004", () =>
        {
            Procedure00();
        });

        // The k16003 continuation only turns that NPC to face down and does not join the scene
        // chain.
        FindNPCInCurrArea((npc) =>
        {
            m_LegionElite = npc;
        }, "k16003", () =>
        {
            m_LegionElite.SetDirection(RoleDir.down);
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
        m_FightMan.TowardToRole(player);
        player.TowardToRole(m_FightMan);
        // When the dialog closes it goes straight to the inventory check in Procedure03.
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure03);

    }

    void Procedure02()
    {
        
        NPCLoadData ldk16003 = DataManager.I.currData.GetTaskNPCLoadData("k16003");
        if (ldk16003 != null)
        {
            ldk16003.battleState = NPCBattleState.DoNotBattle;
            ldk16003.missionId = GetNextMainMissionId();
            ldk16003.loadState = LoadState.LoadAndActive;
            ldk16003.areaType = GameAreaType.FT_T1_H8_L6;
            ldk16003.mapType = MapAreaType.TM_Fighting;
            ldk16003.taskSignType = TaskSignType.FinishM;
        }

        
     

        Procedure03();
    }

    void Procedure03()
    {
        // An empty list opens the failure dialog. Otherwise the success dialog opens for each
        // entry whose hashId equals 3163.
        List<ItemData> idList = DataManager.I.currData.GetItems(3163);

        if (idList.Count > 0)
        {
            for (int t = 0; t < idList.Count; t++)
            {
                if (idList[t].hashId == 3163)
                {
                    MonoSingleton<UIDialogMenu>.Instance.Open(successDialogId, Procedure04);
                }
            }
        }
        else
        {
            MonoSingleton<UIDialogMenu>.Instance.Open(failureDialogId, Procedure05);
        }
    }

    void Procedure04()
    {
        // Once the door at tile 41,57 has played, its callback updates k16003's saved data.
        // SetState(3) runs only if that data exists.
        DoorControl dc = DoorManager.Instance.GetDoorCtrlInPoint(41, 57);
        
        dc.Play(true, false, () =>
        {
            
            NPCLoadData ldk16003 = DataManager.I.currData.GetTaskNPCLoadData("k16003");
            if (ldk16003 != null)
            {
                ldk16003.battleState = NPCBattleState.DoNotBattle;
                ldk16003.missionId = GetNextMainMissionId();
                ldk16003.loadState = LoadState.LoadAndActive;
                ldk16003.areaType = GameAreaType.FT_T1_H8_L6;
                SetState(3);
            }

        });
        m_Node = new MoveCtrlNode();
        // Example: player at (5,3) and NPC at (4,3). tY is equal and player tX is greater, so the
        // NPC steps down 1 and then left 1. With a smaller player tY it steps right once, and in
        // any other case the node stays empty.
        if (player.tY < m_FightMan.tY)
        {
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 1, 0.1f));
        }
        else
        {
            if (player.tX > m_FightMan.tX)
            {
                m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
                m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
            }
        }
        // Procedure06 runs when the move finishes, and that is where input comes back on this
        // branch.
        m_FightMan.StartMove(m_Node, Procedure06);
    }

    void Procedure05()
    {
        Debug.Log("Procedure05");
        // On the failure branch no mission data is changed; the player simply regains control.
        GameUIControl.Instance.AllowControl();
    }

    void Procedure06()
    {
        NPCLoadData ldk16004 = DataManager.I.currData.GetTaskNPCLoadData("k16004");
        
        NPCLoadData ldk14038= DataManager.I.currData.GetTaskNPCLoadData("k14038");

        if (ldk14038 != null)
        {
            ldk14038.battleState = NPCBattleState.DoNotBattle;
            ldk14038.missionId = GetNextMainMissionId();
            ldk14038.loadState = LoadState.LoadAndInactive;
            ldk14038.areaType = GameAreaType.FT_T1_H8_L4;
            ldk14038.mapType = MapAreaType.TM_Fighting;
        }

        // k16004 is saved with fixed tile 110,22 in area L4. SetState(2) sits inside the null
        // check, so the state changes only when that record exists.
        if (ldk16004 != null)
        {
            ldk16004.battleState = NPCBattleState.DoNotBattle;
            ldk16004.missionId = GetNextMainMissionId();
            ldk16004.loadState = LoadState.LoadAndActive;
            ldk16004.areaType = GameAreaType.FT_T1_H8_L4;
            ldk16004.mapType = MapAreaType.TM_Fighting;
            ldk16004.taskSignType = TaskSignType.ContinueM;
            SetState(2);
            ldk16004.usePositionSettings = true;
            ldk16004.x = 110;
            ldk16004.y = 22;

        }

        m_FightMan.SetDirection(RoleDir.down);

        GameUIControl.Instance.AllowControl();

    }


}
