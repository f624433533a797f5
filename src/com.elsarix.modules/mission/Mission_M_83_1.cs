/// <summary>
/// Stages an arena scene and a story battle with three NPCs, k16003, k16016 and k10004, found one
/// after another through nested search callbacks before the scene starts. Every other NPC in the
/// FT_T1_H3_L1 fighting area is hidden, and the player walks to the k16003 NPC with running
/// switched off. The camera follows, and three dialogs play while k10004 is placed and walks in.
/// After the battle is won, load records are rewritten for the next main mission, and k16003 and
/// k16016 walk off and are set to not load. The player's running setting and input are then
/// restored.
/// </summary>
public class Mission_M_83_1 : Mission
{
    private NPCBase m_LegionElite;
    private NPCBase m_LegionMember;
    private NPCBase m_Rival;
    private PlayerControl player;

    private MoveCtrlNode node;
    /// <summary>
    /// Running flag saved before the scripted walk so Procedure08 can switch it back on.
    /// </summary>
    private bool isRun;

    public Mission_M_83_1()
    {
    }

    public override void HandleParam(MissionParam mp)
    {
        UnityEngine.Debug.Log(2170);
        player = PlayerControl.Instance;
        GameUIControl.Instance.NotAllowControl();

        FindNPCInCurrArea((NPCBase npce) =>
        {
            m_LegionElite = npce;
        }, "k16003", () =>
        {
            FindNPCInCurrArea((NPCBase npcm) =>
            {
                m_LegionMember = npcm;
            }, "k16016", () =>
            {
                FindNPCInCurrArea((NPCBase npcr) =>
                {
                    m_Rival = npcr;
                }, "k10004", Procedure00);
            });
        });

        base.HandleParam(mp);
    }

    private void Procedure00()
    {
        HideNpc();
        MoveCtrlNode mcn = new MoveCtrlNode();
        // Step counts come from tile positions: an NPC at (15, 20) and a player at (10, 8) give up
        // 20 - 8 - 6 = 6 steps, then right 15 - 10 = 5.
        mcn.moveDatas.Add(new MoveCtrlData(RoleDir.up, m_LegionElite.tY - player.tY - 6, 0.1f));
        mcn.moveDatas.Add(new MoveCtrlData(RoleDir.right, m_LegionElite.tX - player.tX, 0.1f));

        isRun = player.bRun;
        if (isRun)
            player.bRun = false;

        player.StartMove(mcn, Procedure01);
    }

    void HideNpc()
    {
        // Hides every NPC listed for this area except k16003 and k16016, so k10004 is hidden too
        // until Procedure04 reactivates it; a null list gives a count of zero and nothing is
        // hidden.
        System.Collections.Generic.List<NPCCData> list = RoleManager.Instance.GetNPCCData(MapAreaType.TM_Fighting, GameAreaType.FT_T1_H3_L1);
        int len = 0;
        if (list != null)
        {
            len = list.Count;
        }
        for (int i = 0; i < len; i++)
        {
            string key = list[i].nameKey;
            if (!key.Equals("k16003")
                && !key.Equals("k16016"))
            {
                // Each listed key has to resolve to an NPC, since the lookup result is used
                // without a check.
                RoleManager.Instance.GetNPCByNameKey(key).gameObject.SetActive(false);
            }
        }
    }

    private void Procedure01()
    {
        m_LegionElite.RemoveTaskSign();
        player.SetDirection(RoleDir.up);
        // The camera targets a point 3 rows below the NPC's tY, and the next step waits for it to
        // arrive.
        MapCameraControl.Instance.Come(m_LegionElite.tX, m_LegionElite.tY - 3, Procedure02);
    }

    private void Procedure02()
    {
        NPCLoadData ldr16 = DataManager.I.currData.GetTaskNPCLoadData("k16003");
        if (ldr16 != null)
        {
            ldr16.battleState = NPCBattleState.DoNotBattle;
            ldr16.missionId = GetNextMainMissionId();
            ldr16.loadState = LoadState.LoadAndActive;
            ldr16.areaType = GameAreaType.FT_T1_H3_L1;
            ldr16.mapType = MapAreaType.TM_Fighting;
        }

        m_LegionMember.SetDirection(RoleDir.right);
        m_LegionElite.SetDirection(RoleDir.left);
        // 弹布布不会？开窃香节方？
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogIds[0], Procedure03);
    }

    private void Procedure03()
    {
        m_LegionElite.SetDirection(RoleDir.down);
        m_LegionMember.SetDirection(RoleDir.down);
        // 弹窗你马怎么现在才来
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogIds[1], Procedure04);
    }

    private void Procedure04()
    {
        // Places k10004 10 rows below k16016 and only then shows it; the walk distance below is
        // read after this placement.
        m_Rival.SetRolePoint(m_LegionMember.tX, m_LegionMember.tY - 10);
        m_Rival.gameObject.SetActive(true);

        node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.up, player.tY - m_Rival.tY, 0.1f));
        m_Rival.RemoveTaskSign();
        m_Rival.StartMove(node, Procedure05);
    }

    private void Procedure05()
    {
        //"开白备逢堆愣帖受保先墓粪，墓粪啊慷粪窃腐啊瞒粪。"
        MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogIds[2], Procedure06);
    }

    private void Procedure06()
    {
        node = new MoveCtrlNode();
        node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 4, 0.1f));
        // The same four-step path drives both the rival and the player; only the player's move
        // carries the callback that continues the scene.
        m_Rival.StartMove(node, null);
        player.StartMove(node, () =>
        {
            MapCameraControl.Instance.Come(player.tX, player.tY, ProcedureFight);
        });
    }

    private void ProcedureFight()
    {
        // Load data is captured before the battle so the sign can still be recorded if m_Rival is
        // null when the other callback runs.
        NPCLoadData ld = m_Rival.loadData;
        StartStroyBattle(Procedure07, () =>
        {
            if (m_Rival != null)
                m_Rival.AddTaskSign(TaskSignType.ContinueM);
            else
                ld.taskSignType = TaskSignType.ContinueM;
        });
    }

    private void Procedure07()
    {
        NPCLoadData ldr = DataManager.I.currData.GetNPCLoadData("k16105", GameAreaType.FT_T1_H4_L1);
        if (ldr != null)
        {
            ldr.loadState = LoadState.LoadAndActive;
        }
        ldr = DataManager.I.currData.GetTaskNPCLoadData("k16002");
        if (ldr != null)
        {
            ldr.battleState = NPCBattleState.DoNotBattle;
            ldr.loadState = LoadState.LoadAndInactive;
            ldr.areaType = GameAreaType.FT_T1_H4_L1;
            ldr.mapType = MapAreaType.TM_Fighting;
        }
        // Called directly rather than through a callback, so the record changes above and the
        // walk-off in Procedure08 happen in one step.
        Procedure08();
    }

    private void Procedure08()
    {
        NPCLoadData m_ldr = DataManager.I.currData.GetTaskNPCLoadData("k10004");
        if (m_ldr != null)
        {
            m_ldr.battleState = NPCBattleState.BattleAndSendMissionParam;
            m_ldr.missionId = GetNextMainMissionId();
            m_ldr.areaType = GameAreaType.FT_T1_H3_L1;
            m_ldr.mapType = MapAreaType.TM_Fighting;
            SetState(2);
        }

        MoveCtrlNode node101 = new MoveCtrlNode();
        MoveCtrlNode node102 = new MoveCtrlNode();
        node101.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
        node101.moveDatas.Add(new MoveCtrlData(RoleDir.down, 7, 0.1f));
        node102.moveDatas.Add(new MoveCtrlData(RoleDir.right, 1, 0.1f));
        node102.moveDatas.Add(new MoveCtrlData(RoleDir.down, 7, 0.1f));
        // The two NPCs step out to opposite sides, then down 7, and are deactivated when their
        // walks end.
        m_LegionElite.StartMove(node101, () =>
        {
            m_LegionElite.gameObject.SetActive(false);
        });
        m_LegionMember.StartMove(node102, () =>
        {
            // Deactivates k16003 here as well, so it is hidden whichever of the two walks finishes
            // first.
            m_LegionElite.gameObject.SetActive(false);
            m_LegionMember.gameObject.SetActive(false);
            m_Rival.SetDirection(RoleDir.right);
            player.SetDirection(RoleDir.left);

            MonoSingleton<UIDialogMenu>.Instance.Open(m_Rival, null);
            GameUIControl.Instance.AllowControl();
        });

        NPCLoadData ldr16 = DataManager.I.currData.GetTaskNPCLoadData("k16003");
        NPCLoadData ldr17 = DataManager.I.currData.GetTaskNPCLoadData("k16016");
        if (ldr17 != null)
        {
            ldr17.battleState = NPCBattleState.DoNotBattle;
            // DoNotLoad keeps both NPCs out of the area from now on.
            ldr17.loadState = LoadState.DoNotLoad;
            ldr17.areaType = GameAreaType.FT_T1_H3_L1;
            ldr17.mapType = MapAreaType.TM_Fighting;
        }
        if (ldr16 != null)
        {
            ldr16.battleState = NPCBattleState.DoNotBattle;
            ldr16.loadState = LoadState.DoNotLoad;
            ldr16.areaType = GameAreaType.FT_T1_H3_L1;
            ldr16.mapType = MapAreaType.TM_Fighting;
        }

        if (isRun)
            player.bRun = true;

        // Runs after the conditional SetState(2), so the state is 3 when this method returns.
        SetState(3);
    }
}
