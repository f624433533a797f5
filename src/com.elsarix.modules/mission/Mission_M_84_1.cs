/// <summary>
/// Plays a short scene with the NPC keyed k10004: after an exclamation mark and a dialog, the NPC
/// walks down 6 and disappears. The player is then walked left 1 and down 10 with running turned
/// off. The NPC's load record is moved to FT_T1_H4_L1 as inactive. The k16004 record is set to
/// start a battle that sends the next main mission id in FT_T1. Steps chain through completion
/// callbacks, and input stays locked until the final walk ends.
/// </summary>
public class Mission_M_84_1 : Mission
{
    private PlayerControl player;
    private NPCBase m_Rival;
    private bool isRun;
    public Mission_M_84_1()
    {
    }

    public override void HandleParam(MissionParam mp)
    {
        UnityEngine.Debug.Log(2171);
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        FindNPCInCurrArea((NPCBase npc) =>
        {
            m_Rival = npc;
        }, "k10004", Procedure00);

        // Needs m_Rival to have been set by the search callback by the time this line runs.
        m_Rival.RemoveTaskSign();
        base.HandleParam(mp);
    }

    private void Procedure00()
    {
        //【！】
        MapManager.Instance.GetExcalmatoryMark().Play(m_Rival, Procedure01);
    }

    private void Procedure01()
    {
        m_Rival.TowardToRole(player);
        player.TowardToRole(m_Rival);

        Procedure02();
    }

    private void Procedure02()
    {
        NPCLoadData ldr = DataManager.I.currData.GetTaskNPCLoadData("k10004");
        if (ldr != null)
        {
            ldr.battleState = NPCBattleState.DoNotBattle;
            ldr.missionId = GetNextMainMissionId();
            ldr.loadState = LoadState.LoadAndInactive;
            ldr.areaType = GameAreaType.FT_T1_H4_L1;
            ldr.mapType = MapAreaType.TM_Fighting;
        }

        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure03);
    }

    private void Procedure03()
    {
        MoveCtrlNode mcn = new MoveCtrlNode();
        m_Rival.SetDirection(RoleDir.down);
        mcn.moveDatas.Add(new MoveCtrlData(RoleDir.down, 6, 0.1f));
        m_Rival.StartMove(mcn, Procedure04);
    }

    private void Procedure04()
    {
        m_Rival.gameObject.SetActive(false);
        MoveCtrlNode mcn = new MoveCtrlNode();
        mcn.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
        mcn.moveDatas.Add(new MoveCtrlData(RoleDir.down, 10, 0.1f));

        isRun = player.bRun;
        if (isRun)
            player.bRun = false;

        player.StartMove(mcn, () =>
        {
            NPCLoadData ldr = DataManager.I.currData.GetTaskNPCLoadData("k16004");
            if (ldr != null)
            {
                ldr.battleState = NPCBattleState.BattleAndSendMissionParam;
                ldr.missionId = GetNextMainMissionId();
                UnityEngine.Debug.Log(ldr.missionId);
                ldr.loadState = LoadState.LoadAndActive;
                ldr.areaType = GameAreaType.FT_T1;
                ldr.mapType = MapAreaType.TM_Fighting;

                // Running is restored and state 3 set only when the k16004 record exists; input is
                // given back in both cases.
                if (isRun)
                    player.bRun = true;

                SetState(3);
            }

            GameUIControl.Instance.AllowControl();
        });
    }
}
