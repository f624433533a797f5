/// <summary>
/// 任务8，任务H
/// 此类任务的开始是剧情任务
/// </summary>
public class Mission_M_8_2 : Mission
{
    NPCBase rival;
    NPCBase darkelu;
    NPCBase martha;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        // rival comes from mp, which must be a BattleMissionParam. darkelu and martha are then
        // found by key in turn, and Procedure01 follows the second lookup.
        rival = (mp as BattleMissionParam).npc;
        FindNPCInCurrArea(npc2 =>
        {
            darkelu = npc2;
        }, "k10007", () =>
        {
            FindNPCInCurrArea(npc3 =>
            {
                martha = npc3;
            }, "k10006", Procedure01);
        });


        // Sign removal is the last statement, after both lookups have been called.
        rival.RemoveTaskSign();
    }

    void Procedure01()
    {
        // Collision ignoring is switched on for both NPCs here and switched off again in
        // Procedure06, after their exit walks.
        martha.UseIgnoreCollision(true, true);
        darkelu.UseIgnoreCollision(true, true);

        rival.TowardToRole(player);

        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        // The player steps 1 left and 1 up only when player.tY is less than rival.tY; otherwise
        // Procedure03 runs at once.
        if (player.tY < rival.tY)
        {
            //玩家在终极反派上方时，先让玩家离开
            MoveCtrlNode ctrlNode = new MoveCtrlNode();

            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1));
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1));

            player.StartMove(ctrlNode, Procedure03);
        }
        else
        {
            Procedure03();
        }

    }

    void Procedure03()
    {
        martha.TowardToRole(player);
        player.TowardToRole(martha);

        darkelu.TowardToRole(rival);
        rival.TowardToRole(darkelu);

        // ld is read before the battle, so the second callback can still record the finish sign in
        // load data when rival compares equal to null.
        NPCLoadData ld = rival.loadData;
        // The first callback continues to Procedure05; the second only sets the finish sign, on
        // the live rival or else in ld.
        StartStroyBattle(() =>
        {
            Procedure05();
        }, () =>
         {
             if (rival != null)
             {
                 rival.AddTaskSign(TaskSignType.FinishM);
             }
             else
             {
                 ld.taskSignType = TaskSignType.FinishM;
             }
             
         }, true);
    }

    void Procedure05()
    {
        // Both NPCs walk at once, on routes of 13 and 14 tiles: 1 or 2 left, then 3 down, 5 right
        // and 4 down. martha's end only hides her, and only darkelu's end leads to Procedure06.
        MoveCtrlNode marthaCtrlNode = new MoveCtrlNode();
        MoveCtrlNode darkeluCtrlNode = new MoveCtrlNode();

        marthaCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1));
        marthaCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 3));
        marthaCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 5));
        marthaCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 4));

        darkeluCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 2));
        darkeluCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 3));
        darkeluCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 5));
        darkeluCtrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 4));

        martha.StartMove(marthaCtrlNode, Procedure05X);
        darkelu.StartMove(darkeluCtrlNode, Procedure06);
    }
    void Procedure05X()
    {
        martha.gameObject.SetActive(false);
    }
    void Procedure06()
    {
        darkelu.gameObject.SetActive(false);
        martha.UseIgnoreCollision(false, false);
        darkelu.UseIgnoreCollision(false, false);

        // Both departing NPCs are set to DoNotLoad. k10004 keeps its current tile and facing, with
        // usePositionSettings set to true.
        NPCLoadData npcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10007");
        npcLoad.loadState = LoadState.DoNotLoad;

        npcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10006");
        npcLoad.loadState = LoadState.DoNotLoad;

        //标志目标NPC在平贬周期重复平衡的位置
        npcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10004");
        npcLoad.loadState = LoadState.LoadAndActive;
        npcLoad.battleState = NPCBattleState.BattleAndSendMissionParam;
        npcLoad.missionId = GetNextMainMissionId();
        npcLoad.x = rival.tX;
        npcLoad.y = rival.tY;
        npcLoad.dir = rival.roleDir;
        npcLoad.usePositionSettings = true;

        // The accept sign goes on the live rival object, matching the next main mission id stored
        // just above.
        rival.AddTaskSign(TaskSignType.AcceptM);

        SetState(MissionState.Handled);
        GameUIControl.Instance.AllowControl();
    }
}
