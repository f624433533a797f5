/*
 * Two story missions run as callback chains, with player control off until each chain ends.
 * Mission_M_80_1 finds "k10004", plays the GetExcalmatoryMark mark on the player and places that
 * NPC at (123, 90). It walks the NPC to the player, runs the pick-up dialog, rewrites load data
 * for "k10004", "k16002" and "k16105", then walks the NPC off and hides it. Mission_M_81_1 does
 * the same with "k16002", but stores the current step in m_St and skips or shortens walks once
 * m_St is 1 or more. Its confirmation box splits into an accept path (Procedure04C, 05, 06) and a
 * decline path (Procedure04CF, 07).
 */
using UnityEngine;

public class Mission_M_80_1 : Mission
{ //挑战对手

	PlayerControl			player;
	NPCBase					NPC_Rival;
	MoveCtrlNode			node;

	public override void HandleParam (MissionParam mp)
	{
		Debug.Log("2168");
		player = PlayerControl.Instance;
		GameUIControl.Instance.NotAllowControl();

		FindNPCInCurrArea( npc => {
			NPC_Rival = npc;
		}, "k10004", () => {
			Procedure00();
		} );

		base.HandleParam( mp );
	}

	void Procedure00()
	{
		MapManager.Instance.GetExcalmatoryMark().Play( player, () => {
			Procedure01();
		} );
	}

	void Procedure01 ()
	{
		NPC_Rival.gameObject.SetActive(true);
		NPC_Rival.SetRolePoint(123, 90);
		NPC_Rival.RemoveTaskSign();
		node = new MoveCtrlNode();
		// Example: at column 123 with player.tY 95, the NPC moves 95 - 90 - 1 = 4, one fewer than
		// the row gap because it shares the player's column; at column 122 it moves the full 5 and
		// ends beside the player. In any other column the node stays empty.
		if (player.tX == 123){
			node.moveDatas.Add( new MoveCtrlData( RoleDir.up, player.tY - NPC_Rival.tY - 1, 0.1f ) );
		} else if (player.tX == 122){
			node.moveDatas.Add( new MoveCtrlData( RoleDir.up, player.tY - NPC_Rival.tY, 0.1f ) );
		}
		NPC_Rival.StartMove( node, () => {
			Procedure02();
		} );
	}

	void Procedure02 ()
	{
		NPC_Rival.TowardToRole( player );
		player.TowardToRole( NPC_Rival );

		MonoSingleton<UIDialogMenu>.Instance.Open( pickUpDialogId, () => {
			Procedur03();
		} );
	}

	void Procedur03 ()
	{
		//修改剧情NPC
		var loadData = DataManager.I.currData.GetTaskNPCLoadData( "k10004" );
		if( loadData != null )
		{
			loadData.battleState = NPCBattleState.DoNotBattle;
			loadData.missionId = GetNextMainMissionId();
			loadData.loadState = LoadState.LoadAndInactive;

			loadData.areaType = GameAreaType.FT_T1;
			loadData.mapType = MapAreaType.TM_Fighting;

			loadData.taskSignType = TaskSignType.FinishM;
		}

		loadData = DataManager.I.currData.GetTaskNPCLoadData("k16002");
		if (loadData != null)
		{
			loadData.battleState = NPCBattleState.BattleAndSendMissionParam;
			loadData.missionId = GetNextMainMissionId();
			loadData.loadState = LoadState.LoadAndActive;

			loadData.areaType = GameAreaType.FT_T1_H4_L1;
			loadData.mapType = MapAreaType.TM_Fighting;

			loadData.taskSignType = TaskSignType.ContinueM;

			// The mission reaches Doing only when "k16002" data exists; otherwise only the log
			// runs.
			SetState( (int)MissionState.Doing );
		}
		else
		{
			Debug.Log("NPC不存在！！！");
		}

		// Uses GetNPCLoadData instead of the task list and changes only load state, area and map.
		loadData = DataManager.I.currData.GetNPCLoadData("k16105");
		if (loadData != null){
			loadData.loadState = LoadState.LoadAndInactive;
			loadData.areaType = GameAreaType.FT_T1_H4_L1;
			loadData.mapType = MapAreaType.TM_Fighting;
		}

		// Starts the walk-off at once, without waiting for another dialog.
		Procedur04();
	}

	void Procedur04 ()
	{
		NPC_Rival.RemoveTaskSign();
		node = new MoveCtrlNode();
		// Same column test as Procedure01: from 123 the path is left 1, up 3, right 10; from 122
		// it is up 2, right 10.
		if (player.tX == 123){
			node.moveDatas.Add( new MoveCtrlData( RoleDir.left, 1, 0.1f ) );
			node.moveDatas.Add( new MoveCtrlData( RoleDir.up, 3, 0.1f ) );
			node.moveDatas.Add( new MoveCtrlData( RoleDir.right, 10, 0.1f ));
		} else if (player.tX == 122){
			node.moveDatas.Add( new MoveCtrlData( RoleDir.up, 2, 0.1f ) );
			node.moveDatas.Add( new MoveCtrlData( RoleDir.right, 10, 0.1f ) );
		}
		NPC_Rival.StartMove( node, () => {
			// Control returns and the NPC is hidden only when this walk completes.
			node = null;
			GameUIControl.Instance.AllowControl();
			NPC_Rival.gameObject.SetActive(false);
		} );
	}
} //挑战对手


public class Mission_M_81_1 : Mission
{ //途中意外

	private PlayerControl player;
	private NPCBase m_GoldGirl;
	private MoveCtrlNode node;
	private MoveCtrlNode nodePlayer;
	/// <summary>
	/// Offsets from Procedure01, reused by Procedure04C and Procedure04CF for the walk back; they
	/// stay 0 when Procedure01's first branch did not run or Procedure01 was skipped.
	/// </summary>
	private int disX;
	private int disY;
	private NPCBase m_GGoldGirl;
	private int m_St;
	/// <summary>
	/// Whether the player was running before the scripted walk, so Procedure06 can switch running
	/// back on.
	/// </summary>
	private bool isRun;

	public override void HandleParam(MissionParam mp)
	{
		Debug.Log("2169");
		// Read once; every later m_St test uses this value, and below 1 takes the path that
		// includes the approach walk.
		m_St = GetCurentStep();
		player = PlayerControl.Instance;
		GameUIControl.Instance.NotAllowControl();

		FindNPCInCurrArea(npc =>
		{
			m_GoldGirl = npc;
			m_GoldGirl.gameObject.SetActive(true);
		}, "k16002", () =>
		{
			if (m_St < 1){
				Procedure00();
			} else {
				Procedure02();
			}
		});
		m_GoldGirl.RemoveTaskSign();
		base.HandleParam(mp);
	}

	void Procedure00()
	{
		// "k16105" is hidden during this scene; Procedure06 and Procedure07 later set its load
		// state to LoadAndInactive.
		m_GGoldGirl = RoleManager.Instance.GetNPCByNameKey("k16105");
		m_GGoldGirl.gameObject.SetActive(false);
		MapManager.Instance.GetExcalmatoryMark().Play(m_GoldGirl, () =>
		{
			Procedure01();
		});
	}

	void Procedure01()
	{
		node = new MoveCtrlNode();
		// Example: girl at (150, 190), player at (158, 186) gives disX = 158 - 150 - 1 = 7 and
		// disY = 186 - 190 = -4; the -1 stops her one column short of the player.
		if (player.tX != m_GoldGirl.tX && player.tY < m_GoldGirl.tY)
		{
			disX = player.tX - m_GoldGirl.tX - 1;
			disY = player.tY - m_GoldGirl.tY;
			node.moveDatas.Add(new MoveCtrlData(RoleDir.up, disY, 0.1f));
			node.moveDatas.Add(new MoveCtrlData(RoleDir.right, disX, 0.1f));
		}

		// On the player's row, only a zero-distance entry toward the player's side is added.
		if (player.tY == m_GoldGirl.tY)
		{
			if (player.tX > m_GoldGirl.tX)
			{
				node.moveDatas.Add(new MoveCtrlData(RoleDir.right, 0, 0.1f));
			}
			else
			{
				node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 0, 0.1f));
			}
		}

		m_GoldGirl.StartMove(node, () =>
		{
			Procedure02();
		});
	}

	void Procedure02()
	{
		m_GoldGirl.TowardToRole(player);
		player.TowardToRole(m_GoldGirl);

		MonoSingleton<UIDialogMenu>.Instance.Open(pickUpDialogId, () =>
		{
			Procedure03();
		});
	}

	void Procedure03()
	{
		//修改剧情NPC
		var loadData = DataManager.I.currData.GetTaskNPCLoadData("k10004");
		if (loadData != null)
		{
			loadData.battleState = NPCBattleState.DoNotBattle;
			loadData.missionId = GetNextMainMissionId();
			loadData.loadState = LoadState.LoadAndInactive;

			loadData.areaType = GameAreaType.FT_T1;
			loadData.mapType = MapAreaType.TM_Fighting;

			loadData.taskSignType = TaskSignType.FinishM;
		}
		// The first callback passes true to Procedure04, the second false.
		UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k21637"), () => { Procedure04(true); }, () => { Procedure04(false); });
	}

	void Procedure04(bool isTake)
	{
		if (isTake)
		{
			MonoSingleton<UIDialogMenu>.Instance.Open(successDialogId, () => { Procedure04C(); });
		} else {
			MonoSingleton<UIDialogMenu>.Instance.Open(undoneDialogId, () => { Procedure04CF(); });
		}
	}

	void Procedure04C()
	{
		if (m_St < 1)
		{
			// In the player's column, or on row 185 level with her, she moves up 2; otherwise she
			// walks back by disX and disY - 2, and the player follows one column further left.
			node = new MoveCtrlNode();
			if (player.tX == m_GoldGirl.tX)
			{
				node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 2, 0.1f));
				node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 0, 0.1f));
			}
			else if (player.tY == m_GoldGirl.tY && player.tY == 185)
			{
				node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 2, 0.1f));
				node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 0, 0.1f));
			}
			else
			{
				node.moveDatas.Add(new MoveCtrlData(RoleDir.left, disX, 0.1f));
				node.moveDatas.Add(new MoveCtrlData(RoleDir.down, disY - 2, 0.1f));
				nodePlayer = new MoveCtrlNode();
				nodePlayer.moveDatas.Add(new MoveCtrlData(RoleDir.left, disX + 1, 0.1f));
				nodePlayer.moveDatas.Add(new MoveCtrlData(RoleDir.down, disY - 2, 0.1f));
			}
			m_GoldGirl.StartMove(node, () => { Procedure05(); });
			// Running is forced off for the scripted walk; Procedure06 restores it from isRun.
			isRun = player.bRun;
			if (isRun) { player.bRun = false; }
			// The player's walk has no callback; the chain continues when the girl's walk ends.
			player.StartMove(nodePlayer);
		}
		else
		{
			node = new MoveCtrlNode();
			node.moveDatas.Add(new MoveCtrlData(RoleDir.up, 2, 0.1f));
			node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 0, 0.1f));
			m_GoldGirl.StartMove(node, () => { Procedure05(); });
			node = null;
		}
	}

	void Procedure04CF()
	{
		if (m_St < 1)
		{
			node = new MoveCtrlNode();
			if (player.tX == m_GoldGirl.tX)
			{
				node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 0, 0.1f));
			}
			else if (player.tY < 183)
			{
				node.moveDatas.Add(new MoveCtrlData(RoleDir.left, disX, 0.1f));
				node.moveDatas.Add(new MoveCtrlData(RoleDir.down, disY, 0.1f));
			}
			// Separate from the if/else above, so a zero-distance down entry can follow a
			// left/down pair.
			if (player.tY == m_GoldGirl.tY && player.tX >= 159)
			{
				node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 0, 0.1f));
			}
			m_GoldGirl.StartMove(node, () => { Procedure07(); });
			node = null;
		}
		else
		{
			Procedure07();
		}
	}

	void Procedure05()
	{
		var loadData = DataManager.I.currData.GetTaskNPCLoadData("k16002");
		if (loadData != null)
		{
			loadData.battleState = NPCBattleState.DoNotBattle;
			loadData.missionId = GetNextMainMissionId();
			loadData.loadState = LoadState.LoadAndActive;

			loadData.areaType = GameAreaType.FT_T1_H4_L1;
			loadData.mapType = MapAreaType.TM_Fighting;
			// "k16002" is stored at fixed tile (155, 187) for its next load.
			loadData.usePositionSettings = true;
			loadData.x = 155;
			loadData.y = 187;
		}
		node = new MoveCtrlNode();
		node.moveDatas.Add(new MoveCtrlData(RoleDir.left, 1, 0.1f));
		node.moveDatas.Add(new MoveCtrlData(RoleDir.down, 0, 0.1f));
		m_GoldGirl.StartMove(node, () => { Procedure06(); });
		node = null;
		nodePlayer = null;
	}

	void Procedure06()
	{
		m_GoldGirl.SetDirection(RoleDir.down);
		var loadData1 = DataManager.I.currData.GetTaskNPCLoadData("k16003");
		var loadData2 = DataManager.I.currData.GetTaskNPCLoadData("k16016");
		var loadData3 = DataManager.I.currData.GetTaskNPCLoadData("k10004");
		// Of the three NPCs, only "k16003" existing sets the mission to Doing, restores running
		// and returns control.
		if (loadData3 != null)
		{
			loadData3.battleState = NPCBattleState.BattleAndSendMissionParam;
			loadData3.missionId = GetNextMainMissionId();
			loadData3.loadState = LoadState.LoadAndInactive;

			loadData3.areaType = GameAreaType.FT_T1_H3_L1;
			loadData3.mapType = MapAreaType.TM_Fighting;
		}
		if (loadData2 != null)
		{
			loadData2.battleState = NPCBattleState.BattleAndSendMissionParam;
			loadData2.missionId = GetNextMainMissionId();
			loadData2.loadState = LoadState.LoadAndActive;

			loadData2.areaType = GameAreaType.FT_T1_H3_L1;
			loadData2.mapType = MapAreaType.TM_Fighting;
		}
		if (loadData1 != null)
		{
			loadData1.battleState = NPCBattleState.BattleAndSendMissionParam;
			loadData1.missionId = GetNextMainMissionId();
			loadData1.loadState = LoadState.LoadAndActive;

			loadData1.areaType = GameAreaType.FT_T1_H3_L1;
			loadData1.mapType = MapAreaType.TM_Fighting;

			loadData1.taskSignType = TaskSignType.ContinueM;
			if (isRun) { player.bRun = true; }
			SetState((int)MissionState.Doing);
			GameUIControl.Instance.AllowControl();
		}

		loadData1 = DataManager.I.currData.GetNPCLoadData("k16105");
		loadData1.loadState = LoadState.LoadAndInactive;
	}

	void Procedure07()
	{
		// Decline path end: after a full approach she faces down with a ContinueM sign, otherwise
		// she faces right with FinishM.
		if (m_St < 1)
		{
			m_GoldGirl.SetDirection(RoleDir.down);
			m_GoldGirl.AddTaskSign(TaskSignType.ContinueM);
		}
		else
		{
			m_GoldGirl.SetDirection(RoleDir.right);
			m_GoldGirl.AddTaskSign(TaskSignType.FinishM);
		}
		var loadData = DataManager.I.currData.GetNPCLoadData("k16105");
		loadData.loadState = LoadState.LoadAndInactive;
		GameUIControl.Instance.AllowControl();
	}
}
