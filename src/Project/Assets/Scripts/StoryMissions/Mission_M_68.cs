/// <summary>
/// 寻找23号
/// </summary>
public class Mission_M_68_2 : Mission
{
    /// <summary>
    /// This is the NPC keyed k10007. It is assigned by the lambda passed to FindNPCInCurrArea, and
    /// every later step moves or hides it.
    /// </summary>
    NPCBase dkl;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();

        // The chain has no Procedure02: Procedure01 → 03 → 04 → 05 → 06 → 07 → 08, with input
        // locked until Procedure08.
        FindNPCInCurrArea((npc) => { dkl = npc; }, "k10007", Procedure01);
    }

    void Procedure01()
    {

        MoveCtrlNode moveData = new MoveCtrlNode();
        moveData.moveDatas.Add(new MoveCtrlData(RoleDir.up, 2, 0.1f));

        player.StartMove(moveData, Procedure03);
    }

    void Procedure03()
    {
        MapManager.Instance.GetExcalmatoryMark().Play(player, Procedure04);
    }

    void Procedure04()
    {
        // dkl is placed six rows from the player along y, shown, then walks five tiles down, so it
        // stops one row short of the player before the dialog opens.
        dkl.SetRolePoint(player.tX, player.tY + 6);
        dkl.gameObject.SetActive(true);

        MoveCtrlNode moveData = new MoveCtrlNode();
        moveData.moveDatas.Add(new MoveCtrlData(RoleDir.down, 5, 0.1f));

        dkl.StartMove(moveData, Procedure05);

    }

    void Procedure05()
    {
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure06);
    }

    void Procedure06()
    {
        // Procedure07 is the first callback. The second callback re-locks input, restores all HP
        // and PP, and reaches Procedure07 only after the success dialog.
        StartStroyBattle(Procedure07, () =>
        {
            GameUIControl.Instance.NotAllowControl();
            DataManager.I.currData.ResetAllHpAndPP();

            MonoSingleton<UIDialogMenu>.Instance.Open(successDialogId, Procedure07);
        });
    }

    void Procedure07()
    {
        MoveCtrlNode moveData = new MoveCtrlNode();
        moveData.moveDatas.Add(new MoveCtrlData(RoleDir.right, 9, 0.1f));

        dkl.StartMove(moveData, Procedure08);
    }

    void Procedure08()
    {
        // dkl is hidden and its load data set to DoNotLoad, so it is removed both now and from
        // later loads.
        dkl.gameObject.SetActive(false);
        dkl.loadData.loadState = LoadState.DoNotLoad;

        NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData("k10074");
        // k10074 gets the next main mission in its saved load data and a FinishM sign on the live
        // NPC found by the same key.
        data.missionId = GetNextMainMissionId();
        data.battleState = NPCBattleState.BattleAndSendMissionParam;
        RoleManager.Instance.GetNPCByNameKey("k10074").AddTaskSign(TaskSignType.FinishM);

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
