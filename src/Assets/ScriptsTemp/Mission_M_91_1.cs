/*
 * Runs a scene in which the NPC keyed k16004 is revealed and walks up to the player while input is
 * blocked. After a pickup dialog, the player and the NPC each take a short scripted step, one
 * after the other. Procedure03 then rewrites saved load data for area L7: k14038 is retired, and
 * k16005 and three NPCs sharing mission id 2181 become battle NPCs. k16004 is stored as inactive
 * at a fixed tile. Control returns at the end of Procedure03.
 */
using UnityEngine;

public class Mission_M_91_1 : Mission
{
    NPCBase m_FightMan;

    PlayerControl player;

    MoveCtrlNode m_Node;

    MoveCtrlNode m_PlayerNode;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        FindNPCInCurrArea((npc) =>
        {
            m_FightMan = npc;
        }, "k16004", Procedure00);

        base.HandleParam(mp);
    }

    void Procedure00()
    {
        m_FightMan.RemoveTaskSign();
        // The object is switched on before the move, since it may have been hidden by an earlier
        // scene.
        m_FightMan.gameObject.SetActive(true);
        m_Node = new MoveCtrlNode();

        // The first leg is the player's tY minus the NPC's tY, minus 3. Example: player tY 30 and
        // NPC tY 20 give an up move of 7, followed by right 2, up 3 and left 1.
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.up, (player.tY - m_FightMan.tY) - 3, 0.1f));
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 2, 0.1f));
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 3, 0.1f));
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
        m_FightMan.StartMove(m_Node, Procedure01);
        // Clearing the field is harmless because Procedure02 builds a new node before using it
        // again.
        m_Node = null;
    }

    void Procedure01()
    {
        player.TowardToRole(m_FightMan);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        m_PlayerNode = new MoveCtrlNode();
        m_PlayerNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1, 0.1f));
        m_PlayerNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 2, 0.1f));
        m_Node = new MoveCtrlNode();
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
        // The NPC's one-tile move starts inside the player's completion callback, so the two moves
        // run in sequence rather than together. Procedure03 fires only after both have finished.
        player.StartMove(m_PlayerNode, () =>
        {
            player.SetDirection(RoleDir.down);
            m_FightMan.StartMove(m_Node, Procedure03);
        });
    }

    void Procedure03()
    {
        NPCLoadData ldk14038 = DataManager.I.currData.GetTaskNPCLoadData("k14038");

        if (ldk14038 != null)
        {
            ldk14038.battleState = NPCBattleState.DoNotBattle;
            // k14038 is saved as DoNotLoad with the FinishM sign, so it drops out of area L5 from
            // now on.
            ldk14038.loadState = LoadState.DoNotLoad;
            ldk14038.areaType = GameAreaType.FT_T1_H8_L5;
            ldk14038.taskSignType = TaskSignType.FinishM;
        }

        //npc k16005战斗
        NPCLoadData ldk16005 = DataManager.I.currData.GetTaskNPCLoadData("k16005");

        if (ldk16005 != null)
        {
            ldk16005.battleState = NPCBattleState.BattleAndSendMissionParam;
            ldk16005.missionId = GetNextMainMissionId();
            ldk16005.loadState = LoadState.LoadAndActive;
            ldk16005.areaType = GameAreaType.FT_T1_H8_L7;
            ldk16005.mapType = MapAreaType.TM_Fighting;
            ldk16005.taskSignType = TaskSignType.ContinueM;

            SetState(3);
        }

        NPCLoadData ldk16004 = DataManager.I.currData.GetTaskNPCLoadData("k16004");
        if (ldk16004 != null)
        {
            ldk16004.battleState = NPCBattleState.DoNotBattle;
            ldk16004.loadState = LoadState.LoadAndInactive;
            ldk16004.areaType = GameAreaType.FT_T1_H8_L7;
            ldk16004.mapType = MapAreaType.TM_Fighting;
            ldk16004.usePositionSettings = true;
            ldk16004.x = 191;
            ldk16004.y = 34;
        }

        // k16107, k16108 and k16109 all receive mission id 2181 instead of GetNextMainMissionId(),
        // so their battles send that fixed id.
        NPCLoadData ldk16107 = DataManager.I.currData.GetTaskNPCLoadData("k16107");
        if (ldk16107 != null)
        {
            ldk16107.battleState = NPCBattleState.BattleAndSendMissionParam;
            ldk16107.missionId = 2181;
            ldk16107.loadState = LoadState.LoadAndActive;
            ldk16107.areaType = GameAreaType.FT_T1_H8_L7;
            ldk16107.mapType = MapAreaType.TM_Fighting;
        }

        NPCLoadData ldk16108 = DataManager.I.currData.GetTaskNPCLoadData("k16108");
        if (ldk16108 != null)
        {
            ldk16108.battleState = NPCBattleState.BattleAndSendMissionParam;
            ldk16108.missionId = 2181;
            ldk16108.loadState = LoadState.LoadAndActive;
            ldk16108.areaType = GameAreaType.FT_T1_H8_L7;
            ldk16108.mapType = MapAreaType.TM_Fighting;
        }



        NPCLoadData ldk16109 = DataManager.I.currData.GetTaskNPCLoadData("k16109");
        if (ldk16109 != null)
        {
            ldk16109.battleState = NPCBattleState.BattleAndSendMissionParam;
            ldk16109.missionId = 2181;
            ldk16109.loadState = LoadState.LoadAndActive;
            ldk16109.areaType = GameAreaType.FT_T1_H8_L7;
            ldk16109.mapType = MapAreaType.TM_Fighting;

            // This is the second SetState(3) call in the method. Either it or the k16005 branch is
            // enough to set the state, depending on which records exist.
            SetState(3);
        }

        GameUIControl.Instance.AllowControl();
    }
}
