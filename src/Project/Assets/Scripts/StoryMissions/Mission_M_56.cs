/*
 * Three story missions. Mission_M_56_1 runs a scripted scene as a chain of callbacks: the player
 * walks, an effect bundle loads and plays near them, the player moves down once the effect ends,
 * an exclamation mark plays, then the next NPC is set up. Mission_M_56_2 and Mission_M_57_1 follow
 * a talk pattern instead. Each one locks input, turns the NPC that triggered it toward the player
 * and shows the pick-up dialog. In the dialog callback it configures follow-up NPC load data, sets
 * state 3 and unlocks input.
 */
using DG.Tweening;
using LitJson;

/// <summary>
/// DIFFERENT出现异样的场景
/// </summary>
public class Mission_M_56_1 : Mission
{
    /// <summary>
    /// The particle system of the loaded effect is kept as a field so IsFxEnd can poll it and MoveB
    /// can destroy its GameObject.
    /// </summary>
    UnityEngine.ParticleSystem fx;

    public override void HandleParam(MissionParam mp)
    {
        // Input stays locked through the whole chain MoveF → LoadFx → Boom → MoveB → Tips → End;
        // only End unlocks it, after the NPC data is set.
        GameUIControl.Instance.NotAllowControl();

        MoveF();
    }

    void MoveF()
    {
        MoveCtrlNode moveData = new MoveCtrlNode();
        moveData.moveDatas.Add(new MoveCtrlData(RoleDir.up, 7, 0.1f));

        // The move has one step, up 7 tiles, with 0.1f as its third argument; LoadFx runs when the
        // move completes.
        PlayerControl.Instance.StartMove(moveData, LoadFx);
    }

    void LoadFx()
    {
        // Loading is callback-driven: Boom receives the loaded GameObject.
        MonoSingleton<ABundleLoad>.Instance.LoadABundleByName("boom_2129.unity3d","boom_2129", Boom);
    }

    void Boom(UnityEngine.GameObject go)
    {
        fx = go.GetComponent<UnityEngine.ParticleSystem>();
        // The effect is stopped first so the shader reset and the repositioning both happen before
        // playback restarts with Play.
        fx.Stop();
        UnifiedChange.ResetShader(go.transform);

        fx.transform.position = GetFxPos();
        fx.Play();

        // IsFxEnd is polled until the particle system stops playing, then MoveB runs.
        LogicHelper.WaitUntil(IsFxEnd, MoveB);
    }

    UnityEngine.Vector3 GetFxPos()
    {
        // The effect position comes from the event map tile at (player.tX, player.tY + 2).
        return MapManager.Instance.currMap.eventMap.GetTilePosition(PlayerControl.Instance.tX, PlayerControl.Instance.tY + 2, 9);
    }

    bool IsFxEnd()
    {
        return !fx.isPlaying;
    }

    void MoveB()
    {
        // The effect object is destroyed once it has finished, so nothing stays in the scene after
        // the cutscene.
        UnityEngine.Object.Destroy(fx.gameObject);
        // moveFinish is assigned before the move starts so Tips runs when it ends; Tips clears it
        // again so a later move doesn't call Tips a second time.
        PlayerControl.Instance.moveFinish = Tips;
        PlayerControl.Instance.MoveRoleDR(RoleDir.down);
    }

    void Tips()
    {
        PlayerControl.Instance.moveFinish = null;
        MapManager.Instance.GetExcalmatoryMark().Play(PlayerControl.Instance, End);
    }

    void End()
    {
        // The NPC keyed k10057 is placed at (70, 245) facing down in MA_T1_H1_L1 of the machinery
        // map, with the next main mission and a FinishM sign.
        NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData("k10057");
        if (data != null)
        {
            data.loadState = LoadState.LoadAndActive;
            data.missionId = GetNextMainMissionId();
            data.battleState = NPCBattleState.BattleAndSendMissionParam;
            data.taskSignType = TaskSignType.FinishM;
            data.x = 70;
            data.y = 245;
            data.dir = RoleDir.down;
            data.usePositionSettings = true;
            data.mapType = MapAreaType.TM_Machinery;
            data.areaType = GameAreaType.MA_T1_H1_L1;

            SetState(3);
            GameUIControl.Instance.AllowControl();
        }
        else
        {
            UnityEngine.Debug.LogWarning("[Error] Not found task npc load data, key = k10057");
        }
    }
}
/// <summary>
/// 去帕赛岛寻找失踪的艾古人
/// </summary>
public class Mission_M_56_2 : Mission
{
    public override void HandleParam(MissionParam mp)
    {
        GameUIControl.Instance.NotAllowControl();

        NPCBase gyfu = (mp as BattleMissionParam).npc;
        gyfu.TowardToRole(PlayerControl.Instance);
        gyfu.RemoveTaskSign();
        gyfu.loadData.battleState = NPCBattleState.DoNotBattle;

        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, () =>
        {
            // Two NPCs are set up in PS_F3_A1 on the Pasai map. k10067 gets the next main mission
            // at (114, 118). k10068 loads at (115, 103) with missionId -1, no sign and
            // DoNotBattle. State 3 and unlocking happen only when both entries exist, and each
            // missing one logs its own warning.
            NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData("k10067");
            if (data != null)
            {
                data.loadState = LoadState.LoadAndActive;
                data.battleState = NPCBattleState.BattleAndSendMissionParam;
                data.missionId = GetNextMainMissionId();
                data.taskSignType = TaskSignType.FinishM;
                data.areaType = GameAreaType.PS_F3_A1;
                data.x = 114;
                data.y = 118;
                data.dir = RoleDir.down;
                data.mapType = MapAreaType.TM_Pasai;
                data.usePositionSettings = true;

                // The data variable is reused for the second NPC; the first NPC's fields are
                // already fully written at this point.
                data = DataManager.I.currData.GetTaskNPCLoadData("k10068");
                if (data != null)
                {
                    data.loadState = LoadState.LoadAndActive;
                    data.areaType = GameAreaType.PS_F3_A1;
                    data.mapType = MapAreaType.TM_Pasai;
                    data.usePositionSettings = true;
                    data.x = 115;
                    data.y = 103;
                    data.dir = RoleDir.down;
                    data.missionId = -1;
                    data.taskSignType = TaskSignType.nullSign;
                    data.battleState = NPCBattleState.DoNotBattle;

                    SetState(3);
                    GameUIControl.Instance.AllowControl();
                }
                else
                {
                    UnityEngine.Debug.LogWarning("[Error] Not found task npc load data, key = k10068");
                }
            }
            else
            {
                UnityEngine.Debug.LogWarning("[Error] Not found task npc load data, key = k10067");
            }
        });
    }
}
/// <summary>
/// 回到入侵者聚居地和法古人讨论收集异常的事件
/// </summary>
public class Mission_M_57_1 : Mission
{
    public override void HandleParam(MissionParam mp)
    {
        GameUIControl.Instance.NotAllowControl();

        NPCBase npc = (mp as BattleMissionParam).npc;
        npc.TowardToRole(PlayerControl.Instance);
        npc.RemoveTaskSign();
        npc.loadData.battleState = NPCBattleState.DoNotBattle;

        // This follows the same talk-and-complete pattern as Mission_M_55_2, with no follow-up NPC
        // configured.
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, () =>
        {
            SetState(3);
            GameUIControl.Instance.AllowControl();
        });
    }
}
