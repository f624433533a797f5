/// <summary>
/// 任务8，任务H
/// 此类任务的开始是分主线任务
/// </summary>
public class Mission_M_8_1 : Mission
{
    NPCBase rival;
    NPCBase darkelu;
    NPCBase martha;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();
        // The three lookups are nested, so rival, darkelu and martha are found in that order, and
        // Procedure01 is the continuation of the last one.
        FindNPCInCurrArea(npc1 =>
        {
            rival = npc1;
        }, "k10004", () =>
        {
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
        });
    }

    void Procedure01()
    {
        MapManager.Instance.GetExcalmatoryMark().Play(player, Procedure02);
    }

    void Procedure02()
    {
        // Counts use positions before moving: player (15, 4) and martha (11, 9) give 4 left and 4
        // up, one less than the tY gap.
        MoveCtrlNode ctrlNode = new MoveCtrlNode();
        //往左走玩家、剧情NPC的x轴距离
        ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, player.tX - martha.tX));

        //往上走玩家、剧情NPC的y轴距离-1
        ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, martha.tY - player.tY - 1));

        player.StartMove(ctrlNode, Procedure03);

    }

    void Procedure03()
    {
        // Only forwards to Procedure04.
        Procedure04();

    }
    void Procedure04()
    {
        // The two NPCs turn to face each other, not the player, before the dialog.
        darkelu.TowardToRole(martha);
        martha.TowardToRole(darkelu);

        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure05);
    }

    void Procedure05()
    {
        // k10004 is armed to battle with a mission param for the next main mission; the finish
        // sign goes on the live rival found at the start.
        NPCLoadData npcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10004");
        npcLoad.loadState = LoadState.LoadAndActive;
        npcLoad.battleState = NPCBattleState.BattleAndSendMissionParam;
        npcLoad.missionId = GetNextMainMissionId();

        rival.AddTaskSign(TaskSignType.FinishM);

        SetState(MissionState.Handled);
        GameUIControl.Instance.AllowControl();
    }
}
