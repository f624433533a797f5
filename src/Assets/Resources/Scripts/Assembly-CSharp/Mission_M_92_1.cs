/*
 * Scripts a meeting with a task NPC found by name key in the current area. It is placed a few
 * tiles from the player and walked up, and both face each other for the pickup dialog. It then
 * walks the same path back and is hidden, and its load data is set for the next step at a fixed
 * position before state 3 and input are restored.
 */
using UnityEngine;

// 正义道馆：主线 第一天 与浩平（冰恃）战斗
public class Mission_M_92_1 : Mission
{
    NPCBase m_FightMan;

    PlayerControl player;

    /// <summary>
    /// Kept as a field because Procedure02 reverses and replays this path to send the NPC back.
    /// </summary>
    MoveCtrlNode m_Node;

    MoveCtrlNode m_PlayerNode;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
    
        GameUIControl.Instance.NotAllowControl();
        FindNPCInCurrArea((npcF) =>
        {
            m_FightMan = npcF;
        }, "k16004", Procedure00);
        base.HandleParam(mp);
    }



    void Procedure00()
    {


        m_Node = new MoveCtrlNode();

        // Example: a player at tX 205 puts the NPC at tX 193 on the same row and moves it right
        // 205 - 193 - 1 = 11 tiles, to tX 204 beside the player. Outside these tile ranges, and
        // for tY 31 to 35 in the second branch, no move data is added.
        if(player.tX > 201 && player.tX < 208)
        {
          
            m_FightMan.SetRolePoint(193, player.tY);
     
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.right, player.tX - m_FightMan.tX - 1));
        }
        else if(player.tX > 207 && player.tX <= 209)
        {
            if(player.tY <= 30)
            {
                m_FightMan.SetRolePoint(200, player.tY);

                m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.right, player.tX - m_FightMan.tX - 1));
            }
            else if(player.tY >= 36)
            {
                m_FightMan.SetRolePoint(200, player.tY + 1);

                // Example: a player at tX 209 puts the NPC at tX 200 one row over; it moves right
                // 6, down 1, then right 2, ending at tX 208.
                m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.right, player.tX - m_FightMan.tX - 3));
                m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1));
                m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 2));
            }
        }



        m_FightMan.StartMove(m_Node, Procedure01);
    }

    void Procedure01()
    {

        NPCLoadData npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k16004");
        if (npcLoadData != null)
        {
            npcLoadData.battleState = NPCBattleState.DoNotBattle;
            npcLoadData.missionId = GetNextMainMissionId();
            npcLoadData.loadState = LoadState.LoadAndActive;
            npcLoadData.areaType = GameAreaType.FT_T1_H8_L7;
            npcLoadData.mapType = MapAreaType.TM_Fighting;
            npcLoadData.taskSignType = TaskSignType.FinishM;

        }

        player.TowardToRole(m_FightMan);
        m_FightMan.TowardToRole(player);
        UIDialogMenu.Instance.Open(pickUpDialogId, Procedure02);



    }


    void Procedure02()
    {

        m_Node.Reverse();
        m_FightMan.StartMove(m_Node, Procedure03);
    }


    void Procedure03()
    {
        m_FightMan.gameObject.SetActive(false);

        // This overwrites the values Procedure01 set, and SetState(3) runs only when the load data
        // is found.
        NPCLoadData npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k16004");
        if (npcLoadData != null)
        {
            npcLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
            npcLoadData.missionId = GetNextMainMissionId();
            npcLoadData.loadState = LoadState.LoadAndActive;
            npcLoadData.areaType = GameAreaType.FT_T1_H1_L1;
            npcLoadData.mapType = MapAreaType.TM_Fighting;
            npcLoadData.taskSignType = TaskSignType.ContinueM;

            SetState(3);

            npcLoadData.usePositionSettings = true;
            npcLoadData.x = 124;
            npcLoadData.y = 213;
        }

        GameUIControl.Instance.AllowControl();
    }




}
