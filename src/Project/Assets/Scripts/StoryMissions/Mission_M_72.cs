/// <summary>
/// 寻友者：升级入侵者坐骑，并进入龙骨平原寻找LIEFEI
/// </summary>
public class Mission_M_72_1 : Mission
{
    public override void HandleParam(MissionParam mp)
    {
        // Any param that isn't a PickItem skips the item branch, and only the state check below
        // runs.
        PickItem pi = mp as PickItem;
        if (pi != null)
        {
            Item item = ItemMgr.Instance.GetItem(pi.item_hashId);
            if (item != null)
            {
                // One award is shown, using the item's icon and name, before AddStep records the
                // pickup.
                GetAwardsManager.Instance.SetAwardsItem(1, item.database.icon, item.GetName());

                AddStep();
            }
            else
            {
                UnityEngine.Debug.LogWarning("参数有误");
            }
        }

        // This check runs after the item branch, so any state change from AddStep is already seen
        // here.
        if (state >= 3)
        {
            GameUIControl.Instance.NotAllowControl();
            // Input is unlocked and state set to 3 only in the confirmation box callback.
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k130020"), Procedure01);
        }
    }

    void Procedure01()
    {
        GameUIControl.Instance.AllowControl();
        SetState(3);
    }
}
/// <summary>
/// 入侵：调查4'31'并打败
/// </summary>
public class Mission_M_72_2 : Mission
{
    NPCBase dkl;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();

        // There is no Procedure01 or 02: once dkl is found, the exclamation mark plays over the
        // player and then dkl walks in.
        FindNPCInCurrArea((npc) => { dkl = npc; }, "k10007", Procedure03);
    }

    void Procedure03()
    {
        MapManager.Instance.GetExcalmatoryMark().Play(player, Procedure04);
    }

    void Procedure04()
    {
        player.SetDirection(RoleDir.left);

        dkl.gameObject.SetActive(true);

        MoveCtrlNode moveData = new MoveCtrlNode();
        moveData.moveDatas.Add(new MoveCtrlData(RoleDir.down, 2, 0.1f));
        moveData.moveDatas.Add(new MoveCtrlData(RoleDir.right, 2, 0.1f));
        // The third leg covers the remaining rows, measured before dkl moves. With dkl.tY = 20 and
        // player.tY = 12 it goes down 20 − 12 − 2 = 6. Together with the first 2 down, dkl
        // descends 8 rows, dkl.tY − player.tY, and ends on the player's row.
        moveData.moveDatas.Add(new MoveCtrlData(RoleDir.down, dkl.tY - player.tY - 2, 0.1f));
        moveData.moveDatas.Add(new MoveCtrlData(RoleDir.right, 3, 0.1f));

        dkl.StartMove(moveData, Procedure05);

    }

    void Procedure05()
    {
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure06);
    }

    void Procedure06()
    {
        StartStroyBattle(Procedure07, () =>
        {
            GameUIControl.Instance.NotAllowControl();
            DataManager.I.currData.ResetAllHpAndPP();

            // After a won battle, HP and PP are restored and the success dialog runs before dkl
            // leaves.
            MonoSingleton<UIDialogMenu>.Instance.Open(successDialogId, Procedure07);
        });
    }

    void Procedure07()
    {
        // If the tile at (tX, tY − 1) passes, dkl steps down one; otherwise it steps up one.
        // Either way it then goes right 3 and up 7.
        bool downHasPassed = MapManager.Instance.CheckNodePass(dkl.tX, dkl.tY - 1);
        MoveCtrlNode moveData = new MoveCtrlNode();
        if (downHasPassed)
        {
            moveData.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
        }
        else
        {
            moveData.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1, 0.1f));
        }
        moveData.moveDatas.Add(new MoveCtrlData(RoleDir.right, 3, 0.1f));
        moveData.moveDatas.Add(new MoveCtrlData(RoleDir.up, 7, 0.1f));

        dkl.StartMove(moveData, Procedure08);
    }

    void Procedure08()
    {
        dkl.gameObject.SetActive(false);
        dkl.loadData.loadState = LoadState.DoNotLoad;

        // With dkl hidden and set to DoNotLoad, k10077 takes the next main mission with a FinishM
        // sign.
        NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData("k10077");
        data.missionId = GetNextMainMissionId();
        data.battleState = NPCBattleState.BattleAndSendMissionParam;
        data.taskSignType = TaskSignType.FinishM;

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
/// <summary>
/// 入侵：第31号处获取信息
/// </summary>
public class Mission_M_72_3 : Mission
{
    NPCBase adili;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();

        adili = (mp as BattleMissionParam).npc;
        adili.RemoveTaskSign();
        Procedure01();
    }

    void Procedure01()
    {
        adili.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        adili.loadData.battleState = NPCBattleState.DoNotBattle;

        // k10078 loads active in SO_T1_H7_L1 with the next main mission and a FinishM sign.
        NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData("k10078");
        data.areaType = GameAreaType.SO_T1_H7_L1;
        data.loadState = LoadState.LoadAndActive;
        data.missionId = GetNextMainMissionId();
        data.battleState = NPCBattleState.BattleAndSendMissionParam;
        data.taskSignType = TaskSignType.FinishM;

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
