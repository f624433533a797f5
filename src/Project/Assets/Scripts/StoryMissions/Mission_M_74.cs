/// <summary>
/// 回报
/// </summary>
public class Mission_M_74_1 : Mission
{
    /// <summary>
    /// This is the triggering NPC, set in HandleParam and read again in both procedures after the
    /// dialog.
    /// </summary>
    NPCBase stnpc;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();

        stnpc = (mp as BattleMissionParam).npc;
        stnpc.RemoveTaskSign();
        Procedure01();
    }

    void Procedure01()
    {
        stnpc.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        stnpc.loadData.battleState = NPCBattleState.DoNotBattle;

        // k10078 gets only the next main mission, the battle state and a FinishM sign. Its area
        // and load state aren't changed here, so it keeps its current placement.
        NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData("k10078");
        data.missionId = GetNextMainMissionId();
        data.battleState = NPCBattleState.BattleAndSendMissionParam;
        data.taskSignType = TaskSignType.FinishM;

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
/// <summary>
/// 接受无名界碑的召唤
/// </summary>
public class Mission_M_74_2 : Mission
{
    NPCBase houtu;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();

        // This is the triggering NPC. It both drops its sign now and receives the next mission in
        // Procedure02.
        houtu = (mp as BattleMissionParam).npc;
        houtu.RemoveTaskSign();
        Procedure01();
    }

    void Procedure01()
    {
        houtu.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        // The k15022 NPC is retired: it is set to DoNotBattle and DoNotLoad.
        NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData("k15022");
        data.battleState = NPCBattleState.DoNotBattle;
        data.loadState = LoadState.DoNotLoad;

        // The triggering NPC itself carries the next mission, with an AcceptM sign rather than
        // FinishM.
        houtu.loadData.missionId = GetNextMainMissionId();
        houtu.AddTaskSign(TaskSignType.AcceptM);

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
/// <summary>
/// 侵蚀的真相2：进入和平岛寻找SINKE
/// </summary>
public class Mission_M_75_1 : Mission
{
    NPCBase houtu;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();

        houtu = (mp as BattleMissionParam).npc;
        houtu.RemoveTaskSign();
        Procedure01();
    }

    void Procedure01()
    {
        houtu.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        // The player steps down 1 and left 1, then takes a right step with a count of 0. houtu's
        // walk starts only after this path completes.
        MoveCtrlNode moveData = new MoveCtrlNode();
        moveData.moveDatas.Add(new MoveCtrlData(RoleDir.down, 1, 0.1f));
        moveData.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
        moveData.moveDatas.Add(new MoveCtrlData(RoleDir.right, 0, 0.1f));

        player.StartMove(moveData, Procedure03);
    }

    void Procedure03()
    {
        MoveCtrlNode moveData = new MoveCtrlNode();
        moveData.moveDatas.Add(new MoveCtrlData(RoleDir.down, 4, 0.1f));
        moveData.moveDatas.Add(new MoveCtrlData(RoleDir.right, 3, 0.1f));
        moveData.moveDatas.Add(new MoveCtrlData(RoleDir.down, 3, 0.1f));

        // houtu walks down 4, right 3 and down 3, then Procedure04 hides it.
        houtu.StartMove(moveData, Procedure04);
    }

    void Procedure04()
    {
        // The object is hidden at once. Its load data then moves it to area SO_HI_H1_L2 with
        // LoadAndActive, and it stays at DoNotBattle there.
        houtu.gameObject.SetActive(false);

        NPCLoadData h_loadData = houtu.loadData;
        h_loadData.battleState = NPCBattleState.DoNotBattle;
        h_loadData.areaType = GameAreaType.SO_HI_H1_L2;
        h_loadData.loadState = LoadState.LoadAndActive;

        // k10054 loads in the same area with the next main mission and a FinishM sign.
        NPCLoadData s_loadData = DataManager.I.currData.GetTaskNPCLoadData("k10054");
        s_loadData.areaType = GameAreaType.SO_HI_H1_L2;
        s_loadData.loadState = LoadState.LoadAndActive;
        s_loadData.missionId = GetNextMainMissionId();
        s_loadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        s_loadData.taskSignType = TaskSignType.FinishM;
        // usePositionSettings is false and no x or y is written, unlike the missions that place
        // NPCs on exact tiles.
        s_loadData.usePositionSettings = false;

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
/// <summary>
/// 战斗1，沉默说出之门的地址（可寻找VARGEN）
/// </summary>
public class Mission_M_75_2 : Mission
{
    NPCBase sinke;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        sinke = (mp as BattleMissionParam).npc;
        sinke.RemoveTaskSign();
        Procedure01();
    }

    void Procedure01()
    {
        sinke.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        // As in Mission_M_73_1, the load data is captured so the second callback can still set
        // FinishM if sinke is null.
        NPCLoadData ld = sinke.loadData;
        StartStroyBattle(Procedure03,
            () => { if (sinke != null) { sinke.AddTaskSign(TaskSignType.FinishM); } else { ld.taskSignType = TaskSignType.FinishM; } }, true);
    }

    void Procedure03()
    {
        MoveCtrlNode moveData = new MoveCtrlNode();
        // The exit path depends on the player's side. If player.tX < sinke.tX, sinke goes up 2,
        // left 6, up 1; otherwise it goes left 6, up 3. Both paths end 6 tiles left and 3 up.
        if (player.tX < sinke.tX)
        {
            moveData.moveDatas.Add(new MoveCtrlData(RoleDir.up, 2, 0.1f));
            moveData.moveDatas.Add(new MoveCtrlData(RoleDir.left, 6, 0.1f));
            moveData.moveDatas.Add(new MoveCtrlData(RoleDir.up, 1, 0.1f));
        }
        else
        {
            moveData.moveDatas.Add(new MoveCtrlData(RoleDir.left, 6, 0.1f));
            moveData.moveDatas.Add(new MoveCtrlData(RoleDir.up, 3, 0.1f));
        }

        sinke.StartMove(moveData, Procedure04);
    }

    void Procedure04()
    {
        
        // sinke is hidden, then set to DoNotBattle and DoNotLoad so it is neither interactive nor
        // loaded again.
        sinke.gameObject.SetActive(false);

        sinke.loadData.battleState = NPCBattleState.DoNotBattle;
        sinke.loadData.loadState = LoadState.DoNotLoad;

        // The live NPC keyed k10078 is changed directly, getting the next main mission,
        // BattleAndSendMissionParam and a FinishM sign.
        NPCBase houtu = RoleManager.Instance.GetNPCByNameKey("k10078");
        houtu.loadData.missionId = GetNextMainMissionId();
        houtu.loadData.battleState = NPCBattleState.BattleAndSendMissionParam;
        houtu.AddTaskSign(TaskSignType.FinishM);

        SetState(3);
        GameUIControl.Instance.AllowControl();
    }
}
/// <summary>
/// 战斗2，寻找免死之法
/// </summary>
public class Mission_M_76_1 : Mission
{
    NPCBase houtu;
    PlayerControl player;

    public override void HandleParam(MissionParam mp)
    {
        player = PlayerControl.Instance;

        GameUIControl.Instance.NotAllowControl();

        houtu = (mp as BattleMissionParam).npc;
        houtu.RemoveTaskSign();
        Procedure01();
    }

    void Procedure01()
    {
        houtu.TowardToRole(player);
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, Procedure02);
    }

    void Procedure02()
    {
        // k15047 loads active in area SO_T1 of the soil map with the next main mission. houtu is
        // set to DoNotBattle and DoNotLoad. All of this, plus state 3 and unlocking, happens only
        // inside the null check.
        NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData("k15047");
        if(data != null)
        {
            data.loadState = LoadState.LoadAndActive;
            data.battleState = NPCBattleState.BattleAndSendMissionParam;
            data.missionId = GetNextMainMissionId();
            data.taskSignType = TaskSignType.FinishM;
            data.mapType = MapAreaType.TM_Soil;
            data.areaType = GameAreaType.SO_T1;

            houtu.loadData.battleState = NPCBattleState.DoNotBattle;
            houtu.loadData.loadState = LoadState.DoNotLoad;

            SetState(3);
            GameUIControl.Instance.AllowControl();
        }
    }
}
/// <summary>
/// 战斗3，寻找伪王，禁断者的手记
/// </summary>
public class Mission_M_77_1 : Mission
{
    public override void HandleParam(MissionParam mp)
    {
        GameUIControl.Instance.NotAllowControl();

        NPCBase houtu = (mp as BattleMissionParam).npc;
        houtu.RemoveTaskSign();
        houtu.TowardToRole(PlayerControl.Instance);

        // The lambda captures the local houtu and runs as the dialog callback.
        System.Action fi = () =>
        {
            // houtu gets DoNotBattle and missionId -1, and k15017 gets the next main mission in
            // SO_T1_H2_L2, only when the k15017 entry exists.
            NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData("k15017");
            if(data != null)
            {
                houtu.loadData.battleState = NPCBattleState.DoNotBattle;
                houtu.loadData.missionId = -1;

                data.loadState = LoadState.LoadAndActive;
                data.battleState = NPCBattleState.BattleAndSendMissionParam;
                data.missionId = GetNextMainMissionId();
                data.taskSignType = TaskSignType.FinishM;
                data.mapType = MapAreaType.TM_Soil;
                data.areaType = GameAreaType.SO_T1_H2_L2;

                SetState(3);
                GameUIControl.Instance.AllowControl();
            }
        };
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, fi);
    }
}
/// <summary>
/// 战斗4，寻找用自由换取勇气的故事
/// </summary>
public class Mission_M_77_2 : Mission
{
    public override void HandleParam(MissionParam mp)
    {
        GameUIControl.Instance.NotAllowControl();

        NPCBase houtu = (mp as BattleMissionParam).npc;
        houtu.RemoveTaskSign();
        houtu.TowardToRole(PlayerControl.Instance);

        System.Action fi = () =>
        {
            // k10079 moves to area WO_F2_A1 on the wood map with the next main mission. houtu's
            // missionId is cleared to -1 and it stops battling.
            NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData("k10079");
            if (data != null)
            {
                data.missionId = GetNextMainMissionId();
                data.mapType = MapAreaType.TM_Wood;
                data.areaType = GameAreaType.WO_F2_A1;
                data.taskSignType = TaskSignType.FinishM;
                data.battleState = NPCBattleState.BattleAndSendMissionParam;
                data.loadState = LoadState.LoadAndActive;

                houtu.loadData.battleState = NPCBattleState.DoNotBattle;
                houtu.loadData.missionId = -1;

                SetState(3);
                GameUIControl.Instance.AllowControl();
            }
        };
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, fi);
    }
}
/// <summary>
/// 阻止小女孩出门转身 寻找阿尔巴（可与阿尔巴进行战斗）
/// </summary>
public class Mission_M_78_1 : Mission
{
    public override void HandleParam(MissionParam mp)
    {
        GameUIControl.Instance.NotAllowControl();

        NPCBase houtu = (mp as BattleMissionParam).npc;
        houtu.RemoveTaskSign();
        houtu.TowardToRole(PlayerControl.Instance);

        System.Action fi = () =>
        {
            // State 3 and unlocking run before Procedure01, so the follow-up NPC is configured
            // after the mission state has already changed.
            houtu.loadData.battleState = NPCBattleState.DoNotBattle;
            houtu.loadData.missionId = -1;

            SetState(3);
            GameUIControl.Instance.AllowControl();

            Procedure01();
        };
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, fi);
    }

    void Procedure01()
    {
        // k10078 loads active in SO_T1_H7_L1 of the soil map with the next main mission and a
        // FinishM sign. If the entry is missing, nothing here changes.
        NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData("k10078");
        if(data != null)
        {
            data.battleState = NPCBattleState.BattleAndSendMissionParam;
            data.loadState = LoadState.LoadAndActive;
            data.missionId = GetNextMainMissionId();
            data.taskSignType = TaskSignType.FinishM;
            data.mapType = MapAreaType.TM_Soil;
            data.areaType = GameAreaType.SO_T1_H7_L1;
        }
    }
}
