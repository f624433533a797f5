/*
 * Finds a task NPC by name key in the current area, clears its task sign and plays the map's mark
 * effect on it. The pickup dialog runs, then a story battle. StartStroyBattle gets Procedure02 and
 * a second callback that restores a ContinueM sign. Procedure02 sends another NPC to FT_T1 at a
 * fixed position with the next main mission id, keeps the first NPC loaded but not battling, sets
 * state 3 and unlocks input.
 */
using UnityEngine;

/// <summary>
/// 正义道馆：第一天 战胜冰恃
/// </summary>
public class Mission_M_92_2 : Mission
{
    NPCBase m_FightMan;

    NPCBase m_LeagueChampion;

    MoveCtrlNode m_Node;
    MoveCtrlNode m_PlayerNode;

    public override void HandleParam(MissionParam mp)
    {
        GameUIControl.Instance.NotAllowControl();
        FindNPCInCurrArea((npcF) =>
        {
            m_FightMan = npcF;
        }, "k16004", Procedure00);

        base.HandleParam(mp);
    }



    void Procedure00()
    {
        m_FightMan.RemoveTaskSign();
        MapManager.Instance.GetExcalmatoryMark().Play(m_FightMan, null);
        Procedure01();
    }


    void Procedure01()
    {
        UIDialogMenu.Instance.Open(pickUpDialogId, ProcedureFight);
    }





    void ProcedureFight()
    {
        // Taken before the battle so the sign can go into load data when m_FightMan is null,
        // including a destroyed Unity object.
        NPCLoadData ld = m_FightMan.loadData;
        StartStroyBattle(Procedure02, () => 
        {
            if (m_FightMan != null)
            {
                m_FightMan.AddTaskSign(TaskSignType.ContinueM);
            }
            else
            {
                ld.taskSignType = TaskSignType.ContinueM;
            }
        }, true, -1, -1);
    }


    void Procedure02()
    {

        NPCLoadData npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k16006");
        if (npcLoadData != null)
        {
            npcLoadData.battleState = NPCBattleState.BattleAndSendMissionParam;
            npcLoadData.missionId = GetNextMainMissionId();
            npcLoadData.loadState = LoadState.LoadAndActive;
            npcLoadData.areaType = GameAreaType.FT_T1;
            npcLoadData.mapType = MapAreaType.TM_Fighting;
            npcLoadData.taskSignType = TaskSignType.ContinueM;

            npcLoadData.x = 134;
            npcLoadData.y = 214;
            npcLoadData.usePositionSettings = true;
        }

        npcLoadData = DataManager.I.currData.GetTaskNPCLoadData("k16004");
        if (npcLoadData != null)
        {
            npcLoadData.battleState = NPCBattleState.DoNotBattle;
            npcLoadData.loadState = LoadState.LoadAndActive;
            npcLoadData.areaType = GameAreaType.FT_T1_H1_L1;
        }

        SetState(3);

        GameUIControl.Instance.AllowControl();
    }



}
