/*
 * After a dialog with the NPC from the mission parameter, makes that NPC follow the player and
 * rearranges story NPCs for the next chapter. Procedure02 resets the run button, idles the player
 * and sets the NPC as henchman. It also stops k10004's entry from loading and places k10006,
 * k10007 and k10008 in area nextAreaID. Finally it activates k12117 in WO_F1_A1, selects the next
 * main mission as the story mission and saves a henchman record. Mission_M_7_2 later reads
 * player.henchman back and clears that record.
 */
using System.Collections.Generic;
/// <summary>
/// 任务7，任务G，战斗任务
/// </summary>
public class Mission_M_7_1 : Mission
{
    NPCBase rival;
    PlayerControl player;
    /// <summary>
    /// Cast to GameAreaType for the three task NPCs moved in Procedure02.
    /// </summary>
    int nextAreaID = 16;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        rival = (mp as BattleMissionParam).npc;

        Procedure01();

        //修改地图限制区域，开启传送功能
        List<GameAreaType> gas = TransferManager.Instance.GetGameAreas(new int[] { 0, 1 }, new int[] { 0 });
        // The list is built from the index arrays {0, 1} and {0}; Mission_M_7_2 passes {0, 1, 2}
        // as its first array.
        MapManager.Instance.ResetRestrictArea(gas);

        //移除play前的excalmatoryMark标识
        rival.RemoveTaskSign();
    }

    void Procedure01()
    {
        rival.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        GameData gameData = DataManager.I.currData;
        //关闭跑鞋
        if (Panel_Control.Instance != null)
        {
            // Panel_Control may be absent, so the run-button reset is guarded by a null check.
            Panel_Control.Instance.ResetRunBtn(false);
        }

        //玩家停止移动，拖隋任务目标NPC
        player.ChangePlayState(PlayState.idle);
        // The player is set idle before the rival is attached as henchman.
        player.SetHenchman(rival);

        //任务目标NPC，任务发生得摆设情况
        NPCLoadData finishNpcLoad = gameData.GetTaskNPCLoadData("k10004");
        finishNpcLoad.battleState = NPCBattleState.DoNotBattle;
        finishNpcLoad.loadState = LoadState.DoNotLoad;
  
        //另外4位剧情NPC的安置
        NPCLoadData assistantNpcLoad = gameData.GetTaskNPCLoadData("k10006");
        assistantNpcLoad.areaType = (GameAreaType)nextAreaID;
        assistantNpcLoad.loadState = LoadState.LoadAndActive;

        NPCLoadData sisterNpcLoad = gameData.GetTaskNPCLoadData("k10007");
        sisterNpcLoad.areaType = (GameAreaType)nextAreaID;
        sisterNpcLoad.loadState = LoadState.LoadAndActive;

        NPCLoadData villainNpcLoad = gameData.GetTaskNPCLoadData("k10008");
        villainNpcLoad.areaType = (GameAreaType)nextAreaID;
        // k10008 is placed in the new area but loaded inactive, unlike the two entries above.
        villainNpcLoad.loadState = LoadState.LoadAndInactive;

        NPCLoadData villan2= gameData.GetNPCLoadData("k12117", GameAreaType.WO_F1_A1);
        villan2.areaType = GameAreaType.WO_F1_A1;
        villan2.loadState = LoadState.LoadAndActive;

        //下一剧情任务
        MonoSingleton<MissionManager>.Instance.SetStoryingMission(MonoSingleton<MissionManager>.Instance.GetMission(GetNextMainMissionId()));

        //任务关闭后，任务目标NPC的继续随队存储
        HenchmanLoadData henchman = new HenchmanLoadData();
        // The record is stored in gameData.henchmanData; Mission_M_7_2 sets that field back to
        // null once the rival is placed.
        henchman.key = rival.nameKey;
        henchman.mapArea = TransferManager.Instance.currMapArea;
        henchman.gameArea = TransferManager.Instance.currGameArea;
        gameData.henchmanData = henchman;

        SetState(MissionState.Handled);
        GameUIControl.Instance.AllowControl();
    }
}
