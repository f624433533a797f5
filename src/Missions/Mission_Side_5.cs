/// <summary>
/// Runs three steps of a side mission centred on the NPC found by name key "k10033", held in
/// kardsan. Each HandleParam looks up the NPC, turns it toward the player and saves the facing it
/// gets, then opens the pickup dialog. Once the dialog callback runs, player control is locked
/// while the NPC walks a scripted path. When the walk ends, control is restored and the NPC's saved
/// load data is updated so a reload shows the new position or removes the NPC. In the first two
/// steps the opening move depends on that saved facing, and the net move comes out the same either
/// way. In the last step the NPC is hidden for good.
/// </summary>
public class Mission_S_5_1 : Mission
{
    private NPCBase kardsan;
    private PlayerControl player;
    private RoleDir dir;
    /// <summary>
    /// Starting up-move length; Step02 lowers it by one when an extra opening up-step is added.
    /// </summary>
    private int ty = 6;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        kardsan = RoleManager.Instance.GetNPCByNameKey("k10033");
        Step01(mp);
    }

    private void Step01(MissionParam mp)
    {
        // The facing returned here is what Step02 later compares against RoleDir.right.
        dir = kardsan.TowardToRole(player);
        Step02(mp);
    }

    private void Step02(MissionParam mp)
    {
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, new System.Action(() =>
        {
            kardsan.RemoveTaskSign();
            GameUIControl.Instance.NotAllowControl();
            MoveCtrlNode node = new MoveCtrlNode();
            // When the NPC faces right, it takes one tile up first and ty drops to 5, so it still
            // moves 6 up in total: 1 + 6 right + 5.
            if (dir == RoleDir.right)
            {
                ty--;
                node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1));
            }
            node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 6));
            node.moveDatas.Add(new MoveCtrlData(RoleDir.up, ty));

            kardsan.StartMove(node, new System.Action(() =>
            {
                SetState(3);
                // Writes the finished state into the save: the next mission id, the area, battle
                // behaviour, and the NPC's current tile and facing, with usePositionSettings on so
                // a reload uses them.
                NPCLoadData ld = DataManager.I.currData.GetTaskNPCLoadData("k10033");
                ld.missionId = whenFinished[0].id;
                ld.areaType = GameAreaType.WO_F4_A1;
                ld.loadState = LoadState.LoadAndActive;
                ld.battleState = NPCBattleState.BattleAndSendMissionParam;
                kardsan.AddTaskSign(TaskSignType.ContinueS);
                GameUIControl.Instance.AllowControl();
                ld.x = kardsan.tX;
                ld.y = kardsan.tY;
                ld.dir = kardsan.roleDir;
                ld.usePositionSettings = true;
            }));
        }));
    }
}

public class Mission_S_5_2 : Mission
{
    private NPCBase kardsan;
    private RoleDir dir;

    public override void HandleParam(MissionParam mp)
    {
        kardsan = RoleManager.Instance.GetNPCByNameKey("k10033");
        Step01(mp);
    }

    private void Step01(MissionParam mp)
    {
        // dir is set right after Open is called, and Step reads it only after the story battle.
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Step02);
        dir = kardsan.TowardToRole(PlayerControl.Instance);
    }

    private void Step02()
    {
        NPCLoadData ld = DataManager.I.currData.GetTaskNPCLoadData("k10033");
        kardsan.RemoveTaskSign();
        GameUIControl.Instance.NotAllowControl();
        // The third argument and the second callback go to the base class. That callback only
        // changes the saved task sign to ContinueS.
        StartStroyBattle(Step, () => {
            ld.taskSignType = TaskSignType.ContinueS;
        }, true);

    }

    private void Step()
    {
        MoveCtrlNode node = new MoveCtrlNode();
        int y = 6;
        // Facing down adds one tile right first and grows the left move from 6 to 7, so the net
        // move is still 6 left.
        if (dir == RoleDir.down)
        {
            y++;
            node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 1));
        }
        node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 6));
        node.moveDatas.Add(new MoveCtrlData(RoleDir.left, y));

        kardsan.StartMove(node, new System.Action(() =>
        {
            SetState(3);
            NPCLoadData ld = DataManager.I.currData.GetTaskNPCLoadData("k10033");
            ld.missionId = whenFinished[0].id;
            ld.loadState = LoadState.LoadAndActive;
            GameUIControl.Instance.AllowControl();
            kardsan.AddTaskSign(TaskSignType.FinishS);
            ld.x = kardsan.tX;
            ld.y = kardsan.tY;
            ld.dir = kardsan.roleDir;
            ld.usePositionSettings = true;
        }));
    }
}

public class Mission_S_5_3 : Mission
{
    private NPCBase kardsan;
    private PlayerControl player;
    private RoleDir dir;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        kardsan = RoleManager.Instance.GetNPCByNameKey("k10033");
        Step01(mp);
    }

    private void Step01(MissionParam mp)
    {
        dir = kardsan.TowardToRole(player);
        Step02(mp);
    }

    private void Step02(MissionParam mp)
    {
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, new System.Action(() =>
        {
            SetState(3);
            kardsan.RemoveTaskSign();
            // With immediately set, awards are granted and the state goes on to 4 before the NPC
            // walks away.
            if (immediately)
            {
                ApplyAwards();
                SetState(4);
            }
            GameUIControl.Instance.NotAllowControl();
            MoveCtrlNode node = new MoveCtrlNode();
            // Facing left adds one tile down before the 9-tile walk left.
            if (dir == RoleDir.left)
            {
                node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1));
            }
            node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 9));

            kardsan.StartMove(node, new System.Action(() =>
            {
                kardsan.gameObject.SetActive(false);
                NPCLoadData ld = DataManager.I.currData.GetTaskNPCLoadData("k10033");
                // Hiding the object only affects the live scene; DoNotLoad and DoNotBattle keep
                // the NPC from coming back on a reload.
                ld.loadState = LoadState.DoNotLoad;
                ld.battleState = NPCBattleState.DoNotBattle;
                GameUIControl.Instance.AllowControl();
            }));
        }));
    }
}
