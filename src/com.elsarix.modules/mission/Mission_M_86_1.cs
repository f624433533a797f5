/// <summary>
/// Plays the k16004 NPC's scene in one of two ways, chosen from the mission's current step read
/// when the scene starts. At step 0 or below, the NPC shows an exclamation mark, walks down toward
/// the player and talks. It then updates the k10004 and k16003 records and walks the same path
/// back. At a later step only the undone dialog plays. Both paths end by facing the NPC down and
/// giving input back.
/// </summary>
public class Mission_M_86_1 : Mission
{
    private PlayerControl player;
    private NPCBase m_FightMan;
    private MoveCtrlNode m_Node;
    private int m_St;
    public Mission_M_86_1()
    {
    }

    public override void HandleParam(MissionParam mp)
    {
        UnityEngine.Debug.Log(2173);
        m_St = GetCurentStep();
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        FindNPCInCurrArea((NPCBase npc) =>
        {
            m_FightMan = npc;
        }, "k16004", () =>
        {
            UnityEngine.Debug.Log(m_St);
            if (m_St <1)
            {
                Procedure00();
            }
            else
            {
                Procedure02X();
            }
        }, null);

        m_FightMan.RemoveTaskSign();

        base.HandleParam(mp);
    }

    private void Procedure00()
    {
        //【！】
        MapManager.Instance.GetExcalmatoryMark().Play(m_FightMan, Procedure01);
    }

    private void Procedure01()
    {
        m_Node = new MoveCtrlNode();
        // Player column 49 gives one step down and 48 gives two; any other column leaves the path
        // empty, and the path stays in m_Node for the return walk.
        if (player.tX == 49)
        {
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
        }
        else if (player.tX == 48)
        {
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 2, 0.1f));
        }
        m_FightMan.StartMove(m_Node, Procedure02);
    }

    private void Procedure02()
    {
        m_FightMan.TowardToRole(player);
        player.TowardToRole(m_FightMan);

        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure03);
    }

    private void Procedure02X()
    {
        UnityEngine.Debug.Log(undoneDialogId);
        MonoSingleton<UIDialogMenu>.Instance.Open(undoneDialogId, Procedure05);
    }

    private void Procedure03()
    {
        NPCLoadData ldr = DataManager.I.currData.GetTaskNPCLoadData("k10004");
        if (ldr != null)
        {
            ldr.battleState = NPCBattleState.DoNotBattle;
            ldr.missionId = GetNextMainMissionId();
            ldr.loadState = LoadState.LoadAndActive;
            ldr.areaType = GameAreaType.FT_T1_H3_L1;
            ldr.mapType = MapAreaType.TM_Fighting;
            ldr.taskSignType = TaskSignType.FinishM;
            // Procedure04 runs only when the k10004 record exists, so the return walk and the
            // k16003 update depend on it.
            Procedure04();
        }
    }

    private void Procedure04()
    {
        // Reverse is applied to the approach path built in Procedure01 before it is replayed, so
        // this step needs the step-0 branch to have run.
        m_Node.Reverse();
        m_FightMan.StartMove(m_Node, Procedure05);
        m_Node = null;

        NPCLoadData ldr = DataManager.I.currData.GetTaskNPCLoadData("k16003");
        if (ldr != null)
        {
            ldr.battleState = NPCBattleState.DoNotBattle;
            ldr.missionId = GetNextMainMissionId();
            ldr.loadState = LoadState.LoadAndActive;
            ldr.areaType = GameAreaType.FT_T1_H8_L6;
            ldr.mapType = MapAreaType.TM_Fighting;
            ldr.taskSignType = TaskSignType.ContinueM;
            SetState(3);
        }
    }

    private void Procedure05()
    {
        m_FightMan.SetDirection(RoleDir.down);

        GameUIControl.Instance.AllowControl();
    }
}
