/// <summary>
/// Scripts the k16003 NPC approaching the player, talking, fighting a story battle and walking
/// away. The approach and exit paths are built in m_Node from the NPC's column relative to the
/// player. A win moves k16003 and k16004 to fixed tiles in FT_T1_H8_L1 and sets k16004 to start a
/// battle that sends the next main mission id with a finish sign. It then sets state 3 and gives
/// input back. The other battle callback puts a continue sign on k16003.
/// </summary>
public class Mission_M_87_1 : Mission
{
    private NPCBase m_LegionElite;
    private PlayerControl player;
    private MoveCtrlNode m_Node;
    public Mission_M_87_1()
    {
    }

    public override void HandleParam(MissionParam mp)
    {
        UnityEngine.Debug.Log(2174);
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        FindNPCInCurrArea((NPCBase npc) =>
        {
            m_LegionElite = npc;
        }, "k16003", Procedure00);

        m_LegionElite.RemoveTaskSign();
        base.HandleParam(mp);
    }

    private void Procedure00()
    {
        //【！】
        MapManager.Instance.GetExcalmatoryMark().Play(m_LegionElite, Procedure01);
    }

    private void Procedure01()
    {
        m_Node = new MoveCtrlNode();
        // NPC at (15, 12) and player at (10, 4): down 8, then left 15 - 10 - 1 = 4, stopping
        // beside the player. In the same column it goes down one fewer. If the NPC is to the left
        // the path is empty.
        if (m_LegionElite.tX > player.tX)
        {
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.down, m_LegionElite.tY - player.tY, 0.1f));
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, m_LegionElite.tX - player.tX - 1, 0.1f));
        }
        else if (m_LegionElite.tX == player.tX)
        {
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.down, m_LegionElite.tY - player.tY - 1, 0.1f));
        }
        m_LegionElite.StartMove(m_Node, Procedure02);
    }

    private void Procedure02()
    {
        m_LegionElite.TowardToRole(player);
        player.TowardToRole(m_LegionElite);
        NPCLoadData ldr = DataManager.I.currData.GetTaskNPCLoadData("k16004");
        if (ldr != null)
        {
            ldr.battleState = NPCBattleState.DoNotBattle;
            ldr.missionId = GetNextMainMissionId();
            ldr.loadState = LoadState.LoadAndActive;
            ldr.areaType = GameAreaType.FT_T1_H8_L1;
            ldr.mapType = MapAreaType.TM_Fighting;
            Procedure04();
        }
        // The dialog opens whether or not the k16004 record exists, and the battle starts when it
        // closes.
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, ProcedureFight);
    }

    private void ProcedureFight()
    {
        // Captured before the battle so the continue sign can be written to the record if
        // m_LegionElite is null when that callback runs.
        NPCLoadData ld = m_LegionElite.loadData;
        StartStroyBattle(ProcedureWin, () =>
        {
            if (m_LegionElite != null)
                m_LegionElite.AddTaskSign(TaskSignType.ContinueM);
            else
                ld.taskSignType = TaskSignType.ContinueM;
        });
    }

    private void ProcedureWin()
    {
        m_Node = new MoveCtrlNode();
        // Exit path when the NPC is to the right: at column 187 it goes down 4, left 8, up 8, left
        // 1; at 186 the left leg is 7; other columns skip that leg.
        if (m_LegionElite.tX > player.tX)
        {
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 4, 0.1f));
            if (m_LegionElite.tX == 187)
            {
                m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 8, 0.1f));
            }
            else if (m_LegionElite.tX == 186)
            {
                m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 7, 0.1f));
            }
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 8, 0.1f));
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
        }
        else if (m_LegionElite.tX == player.tX)
        {
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 5, 0.1f));
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 9, 0.1f));
        }
        m_LegionElite.StartMove(m_Node, Procedure03);
    }

    private void Procedure03()
    {
        m_LegionElite.gameObject.SetActive(false);
        NPCLoadData ldr4 = DataManager.I.currData.GetTaskNPCLoadData("k16004");
        NPCLoadData ldr3 = DataManager.I.currData.GetTaskNPCLoadData("k16003");
        if (ldr3 != null)
        {
            ldr3.battleState = NPCBattleState.DoNotBattle;
            ldr3.loadState = LoadState.LoadAndActive;
            ldr3.areaType = GameAreaType.FT_T1_H8_L1;
            ldr3.mapType = MapAreaType.TM_Fighting;
            // Both records get fixed tiles with usePositionSettings set: k16003 at (41, 56),
            // beside k16004 at (42, 56).
            ldr3.usePositionSettings = true;
            ldr3.x = 41;
            ldr3.y = 56;
        }
        if (ldr4 != null)
        {
            ldr4.battleState = NPCBattleState.BattleAndSendMissionParam;
            ldr4.missionId = GetNextMainMissionId();
            ldr4.loadState = LoadState.LoadAndActive;
            ldr4.areaType = GameAreaType.FT_T1_H8_L1;
            ldr4.mapType = MapAreaType.TM_Fighting;
            ldr4.taskSignType = TaskSignType.FinishM;
            ldr4.usePositionSettings = true;
            ldr4.x = 42;
            ldr4.y = 56;
        }
        // State 3 and input are set even if either record is missing.
        SetState(3);
        GameUIControl.Instance.AllowControl();
    }

    private void Procedure04()
    {
    }

    private void Procedure05()
    {
        m_LegionElite.SetDirection(RoleDir.down);

        GameUIControl.Instance.AllowControl();
    }
}
