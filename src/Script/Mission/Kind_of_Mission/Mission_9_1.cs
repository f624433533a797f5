/// <summary>
/// 任务9，任务I
/// 此类任务的开始是分主线任务
/// </summary>
public class Mission_M_9_1 : Mission
{
    NPCBase rival;
    NPCBase cline;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        // rival comes from mp, which must be a BattleMissionParam; cline is found by key k10008,
        // and Procedure01 follows that lookup.
        rival = (mp as BattleMissionParam).npc;

        FindNPCInCurrArea(npc =>
        {
            cline = npc;
        }, "k10008", Procedure01);

        rival.RemoveTaskSign();

    }

    void Procedure01()
    {
        // cline is activated, and the rival faces up before the mark plays over it.
        cline.gameObject.SetActive(true);
        rival.SetDirection(RoleDir.up);
        MapManager.Instance.GetExcalmatoryMark().Play(rival, Procedure02);
    }
    void Procedure02()
    {
        rival.TowardToRole(player);

        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure03);
    }

    void Procedure03()
    {
        MoveCtrlNode ctrlNode = new MoveCtrlNode();
        // Both routes add up to 6 left and 7 up: 1 up, 6 left, 6 up, or 3 left, 2 up, 3 left, 5
        // up. The branch taken depends on whether player.tX is less than rival.tX.
        if (player.tX < rival.tX)
        {
            //玩家在剧情对象左，往上 > 往左到克莱因正下方 > 往上
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1));
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 6));
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 6));
        }
        else
        {
            //玩家在剧情对象右，往左3 > 往上2 > 往左3 > 往上5
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 3));
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 2));
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 3));
            ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, 5));
        }

        rival.StartMove(ctrlNode, Procedure04);
    }

    void Procedure04()
    {
        // The rival and cline face each other, and the rival is set idle before its tile and
        // facing are saved.
        rival.TowardToRole(cline);
        cline.TowardToRole(rival);

        rival.ChangePlayState(PlayState.idle);
        NPCLoadData npcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10004");
        // k10004 is stored loaded but inactive and out of battle, at the tile where the walk
        // ended; no sign or next mission id is set for it here.
        npcLoad.loadState = LoadState.LoadAndInactive;
        npcLoad.battleState = NPCBattleState.DoNotBattle;
        npcLoad.x = rival.tX;
        npcLoad.y = rival.tY;
        npcLoad.dir = rival.roleDir;

        SetState(MissionState.Handled);
        GameUIControl.Instance.AllowControl();


    }
}
