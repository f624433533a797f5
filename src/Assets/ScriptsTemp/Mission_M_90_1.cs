/*
 * Runs a short scene with the NPC keyed k16004 while player input is blocked. Procedure00 saves
 * k10004 as active in area L4, turns player and NPC toward each other and opens the pickup dialog.
 * Once the dialog closes, the NPC walks eight tiles left. When that move ends, Procedure02 saves
 * k14038 as a battle NPC in area L5 and k16004 as inactive at a fixed tile in L5. It then hides
 * the live k16004 object and hands control back.
 */
using UnityEngine;

public class Mission_M_90_1 : Mission
{
    NPCBase m_FightMan;

    PlayerControl player;

    MoveCtrlNode m_Node;

    public override void HandleParam(MissionParam mp)
    {
        Debug.Log("2177");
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
        NPCLoadData ldk10004 = DataManager.I.currData.GetTaskNPCLoadData("k10004");

        if (ldk10004 != null)
        {
            ldk10004.battleState = NPCBattleState.DoNotBattle;
            ldk10004.missionId = GetNextMainMissionId();
            ldk10004.loadState = LoadState.LoadAndActive;
            ldk10004.areaType = GameAreaType.FT_T1_H8_L4;
            ldk10004.mapType = MapAreaType.TM_Fighting;
        }

        m_FightMan.TowardToRole(player);
        player.TowardToRole(m_FightMan);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure01);

    }

    void Procedure01()
    {
        m_Node = new MoveCtrlNode();
        m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 8, 0.1f));
        // The move's completion callback is Procedure02, so the data updates wait until the walk
        // has ended.
        m_FightMan.StartMove(m_Node, Procedure02);
    }

    void Procedure02()
    {
        NPCLoadData ldk14038 = DataManager.I.currData.GetTaskNPCLoadData("k14038");
        if (ldk14038 != null)
        {
            ldk14038.battleState = NPCBattleState.BattleAndSendMissionParam;
            ldk14038.missionId = GetNextMainMissionId();
            ldk14038.loadState = LoadState.LoadAndActive;
            ldk14038.areaType = GameAreaType.FT_T1_H8_L5;
            ldk14038.mapType = MapAreaType.TM_Fighting;
            ldk14038.taskSignType = TaskSignType.ContinueM;
            // SetState(3) runs only when k14038's load data is found.
            SetState(3);
        }

        NPCLoadData ldk16004 = DataManager.I.currData.GetTaskNPCLoadData("k16004");
        if (ldk16004 != null)
        {
            ldk16004.battleState = NPCBattleState.DoNotBattle;
            ldk16004.missionId = GetNextMainMissionId();
            ldk16004.loadState = LoadState.LoadAndInactive;
            ldk16004.areaType = GameAreaType.FT_T1_H8_L5;
            ldk16004.mapType = MapAreaType.TM_Fighting;
            ldk16004.usePositionSettings = true;
            ldk16004.x = 139;
            ldk16004.y = 25;
        }
        // The saved record is set to LoadAndInactive, and hiding the object here makes the current
        // scene match that record.
        m_FightMan.gameObject.SetActive(false);
        GameUIControl.Instance.AllowControl();

    }
}
