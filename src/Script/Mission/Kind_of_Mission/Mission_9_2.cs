/// <summary>
/// 任务9，任务I
/// 此类任务的开始是剧情任务
/// </summary>
public class Mission_M_9_2 : Mission
{
    NPCBase rival;
    NPCBase cline;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        // The lookups are nested, so rival is found and activated before cline. Each activation is
        // skipped when the found NPC is null, and Procedure01 follows the second lookup.
        FindNPCInCurrArea(npc1 =>
        {
            rival = npc1;
            if (rival != null)
            {
                rival.gameObject.SetActive(true);
            }
        }, "k10004", () =>
        {
            FindNPCInCurrArea(npc2 =>
            {
                cline = npc2;
                if (cline != null)
                {
                    cline.gameObject.SetActive(true);
                }
            }, "k10008", Procedure01);
        });

    }

    void Procedure01()
    {
        MapManager.Instance.GetExcalmatoryMark().Play(player, Procedure02);
    }

    void Procedure02()
    {
        // Counts use positions before moving: player (14, 3) and cline (10, 8) give 4 left and 4
        // up, one short of cline's tY.
        MoveCtrlNode ctrlNode = new MoveCtrlNode();
       ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, player.tX - cline.tX));
       ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.up, cline.tY - player.tY - 1));

        player.StartMove(ctrlNode, Procedure03);
    }

    void Procedure03()
    {
        cline.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure03X);
    }

    void Procedure03X()
    {
        MoveCtrlNode ctrlNode = new MoveCtrlNode();

        // The player steps 1 right, and a 0-tile left entry ends the node; only after it does
        // cline start its 7-tile walk down.
        ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.right, 1));
        ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.left, 0));
        player.StartMove(ctrlNode, Procedure04);
    }

    void Procedure04()
    {
        MoveCtrlNode ctrlNode = new MoveCtrlNode();
        //往下走7格
        ctrlNode.moveDatas.Add(new MoveCtrlData(RoleDir.down, 7));

        cline.StartMove(ctrlNode, Procedure05);
    }

    void Procedure05()
    {
        //剧情对象移动至玩家面前，然后立即消失
        cline.gameObject.SetActive(false);
        // cline is hidden at once and its load entry set to DoNotLoad.
        NPCLoadData kcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10008");
        kcLoad.loadState = LoadState.DoNotLoad;

        NPCLoadData npcLoad = DataManager.I.currData.GetTaskNPCLoadData("k10004");
        // k10004 is armed to battle with a mission param for the next main mission, and the live
        // rival found at the start gets the accept sign.
        npcLoad.loadState = LoadState.LoadAndActive;
        npcLoad.battleState = NPCBattleState.BattleAndSendMissionParam;
        npcLoad.missionId = GetNextMainMissionId();

        rival.AddTaskSign(TaskSignType.AcceptM);

        SetState(MissionState.Handled);
        GameUIControl.Instance.AllowControl();
    }
}
