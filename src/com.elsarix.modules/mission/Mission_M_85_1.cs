/// <summary>
/// Scripts a meeting with the NPC keyed k16004. After an exclamation mark the NPC walks up to the
/// player and talks, then walks off and is deactivated. The k10004 record is moved to FT_T1_H3_L1
/// without a battle. The k16004 record is set to FT_T1_H8_L1 with a continue sign and a battle that
/// sends the next main mission id. The approach and exit paths are picked from the player's column
/// relative to the NPC, and m_Node carries each path to StartMove.
/// </summary>
public class Mission_M_85_1 : Mission
{
    private PlayerControl player;
    private NPCBase m_FightMan;
    private MoveCtrlNode m_Node;

    public Mission_M_85_1()
    {
    }

    public override void HandleParam(MissionParam mp)
    {
        UnityEngine.Debug.Log(2172);
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        FindNPCInCurrArea((NPCBase npc) =>
        {
            m_FightMan = npc;
        }, "k16004", Procedure00);
        m_FightMan.RemoveTaskSign();
        base.HandleParam(mp);
    }

    private void Procedure00()
    {
        //【！】
        MapManager.Instance.GetExcalmatoryMark().Play(m_FightMan, Procedure00plus);
    }

    private void Procedure00plus()
    {
        m_Node = new MoveCtrlNode();
        // Approach path: with the NPC at (12, 10) and the player at (10, 4) the player is to the
        // left, so the NPC goes down 6 and left 12 - 10 - 1 = 1. In the same column it stops one
        // row short, down 10 - 4 - 1 = 5. When the NPC is to the left, only the down leg is added.
        if (player.tX == m_FightMan.tX)
        {
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.down, m_FightMan.tY - player.tY - 1, 0.1f));
        }
        else if (player.tX < m_FightMan.tX)
        {
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.down, m_FightMan.tY - player.tY, 0.1f));
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, m_FightMan.tX - player.tX - 1, 0.1f));
        }
        else if (player.tX > m_FightMan.tX)
        {
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.down, m_FightMan.tY - player.tY, 0.1f));
        }
        m_FightMan.StartMove(m_Node, Procedure01);
    }

    private void Procedure01()
    {
        m_FightMan.TowardToRole(player);
        player.TowardToRole(m_FightMan);

        Procedure02();
    }

    private void Procedure02()
    {
        NPCLoadData ldr = DataManager.I.currData.GetTaskNPCLoadData("k10004");
        if (ldr != null)
        {
            ldr.battleState = NPCBattleState.DoNotBattle;
            ldr.missionId = GetNextMainMissionId();
            ldr.loadState = LoadState.LoadAndActive;
            ldr.areaType = GameAreaType.FT_T1_H3_L1;
            ldr.mapType = MapAreaType.TM_Fighting;

            // If the k10004 record is missing, the dialog is not opened and the rest of the scene
            // does not run.
            MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure04);
        }
    }

    private void Procedure04()
    {
        NPCLoadData ldr = DataManager.I.currData.GetTaskNPCLoadData("k16004");
        if (ldr != null)
        {
            ldr.battleState = NPCBattleState.BattleAndSendMissionParam;
            ldr.missionId = GetNextMainMissionId();
            ldr.loadState = LoadState.LoadAndActive;
            ldr.areaType = GameAreaType.FT_T1_H8_L1;
            ldr.mapType = MapAreaType.TM_Fighting;
            ldr.taskSignType = TaskSignType.ContinueM;
            SetState(3);

            Procedure05();
        }
    }

    private void Procedure05()
    {
        m_FightMan.RemoveTaskSign();
        m_Node = new MoveCtrlNode();
        // The same-column check comes first; otherwise columns 129, 130 and 131 pick their own
        // paths, any column above 131 gets left 1 then up 1, and any other column leaves the path
        // empty.
        if (player.tX == m_FightMan.tX)
        {
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1, 0.1f));
        }
        else if (player.tX == 131)
        {
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1, 0.1f));
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1, 0.1f));
        }
        else if (player.tX == 130)
        {
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 2, 0.1f));
        }
        else if (player.tX == 129)
        {
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 1, 0.1f));
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1, 0.1f));
        }
        else if (player.tX > 131)
        {
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
            m_Node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1, 0.1f));
        }
        m_FightMan.StartMove(m_Node, () =>
        {
            m_FightMan.SetDirection(RoleDir.up);
            m_FightMan.gameObject.SetActive(false);
        });
        m_Node = null;

        // Input is given back at once, without waiting for the NPC's exit walk to finish.
        GameUIControl.Instance.AllowControl();
    }
}
