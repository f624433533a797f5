/// <summary>
/// Three scenes around sandy and the NPCs k10052, k10007 and k10006. The first dialog places all
/// three in WZ_F5_A1. The second looks them up there, walks the player over and runs a story
/// battle, then sends two of them off and stops them loading. The third gives k10052's NPC the next
/// main mission. Each step keeps input blocked until its last callback calls SetState and
/// AllowControl.
/// </summary>
public class Mission_M_42_1: Mission
{
	NPCBase sandy;
	PlayerControl player;

	public override void HandleParam (MissionParam mp)
	{
		player = PlayerControl.Instance;
		GameUIControl.Instance.NotAllowControl ();

		sandy = ((BattleMissionParam)mp).npc;
		sandy.RemoveTaskSign ();

		Procedure01 ();
	}

	void Procedure01 ()
	{
		sandy.TowardToRole (player);
		MonoSingleton<UIDialogMenu>.Instance.Open (pickUpDialogId, Procedure02);
	}

	void Procedure02 ()
	{
		NPCLoadData data = sandy.loadData;
		data.battleState = NPCBattleState.DoNotBattle;

		GameData currData = DataManager.I.currData;
		// All three NPCs get the same area and a load state, which the next mission relies on when
		// it searches the current area for them.
		data = currData.GetTaskNPCLoadData ("k10052");
		data.areaType = GameAreaType.WZ_F5_A1;
		data.loadState = LoadState.LoadAndActive;

		data = currData.GetTaskNPCLoadData ("k10007");
		data.areaType = GameAreaType.WZ_F5_A1;
		data.loadState = LoadState.LoadAndActive;

		data = currData.GetTaskNPCLoadData ("k10006");
		data.areaType = GameAreaType.WZ_F5_A1;
		data.loadState = LoadState.LoadAndActive;

		SetState (PerformMissionCode.Success);

		GameUIControl.Instance.AllowControl ();
	}
}

public class Mission_M_42_2: Mission
{
	NPCBase lubi;
	NPCBase darkelu;
	NPCBase martha;

	PlayerControl player;

	public override void HandleParam (MissionParam mp)
	{
		player = PlayerControl.Instance;
		GameUIControl.Instance.NotAllowControl ();

		// The lookups are nested so that Procedure01 runs only after all three fields are filled;
		// each callback just stores the NPC it receives.
		FindNPCInCurrArea (npc1 => {
			lubi = npc1;
		}, "k10052", () => {
			FindNPCInCurrArea (npc2 => {
				darkelu = npc2;
			}, "k10007", () => {
				FindNPCInCurrArea (npc3 => {
					martha = npc3;
				}, "k10006", Procedure01);
			});
		});
	}

	void Procedure01 ()
	{
		//露比，Sandy，玛莎停下，人物走向露比
		MoveCtrlNode node = new MoveCtrlNode ();
		node.moveDatas.Add (new MoveCtrlData (RoleDir.down, 2, 0.1f));
		// The player walks right lubi.tX - player.tX - 1 tiles and stops one tile left of lubi.
		// With lubi.tX 12 and player.tX 5, that is 6 tiles.
		node.moveDatas.Add (new MoveCtrlData (RoleDir.right, lubi.tX - player.tX - 1, 0.1f));
		node.moveDatas.Add (new MoveCtrlData (RoleDir.down, 2, 0.1f));
		player.StartMove (node, Procedure02);
	}

	void Procedure02 ()
	{
		MonoSingleton<UIDialogMenu>.Instance.Open (pickUpDialogId, Procedure03);
	}

	void Procedure03 ()
	{
		// The story battle has to end before the two NPCs walk off in Procedure04.
		StartStroyBattle (Procedure04);
	}

	void Procedure04 ()
	{
		//玛莎走开，Sandy走开
		MoveCtrlNode node = new MoveCtrlNode ();
		node.moveDatas.Add (new MoveCtrlData (RoleDir.right, 4, 0.1f));
		// Both walks start together. martha's callback only hides her, while darkelu's 5-tile walk
		// alone drives Procedure05 and the rest of the mission.
		martha.StartMove (node, Procedure04X);

		node = new MoveCtrlNode ();
		node.moveDatas.Add (new MoveCtrlData (RoleDir.right, 5, 0.1f));
		darkelu.StartMove (node, Procedure05);
	}

	void Procedure04X ()
	{
		martha.gameObject.SetActive (false);
	}

	void Procedure05 ()
	{
		darkelu.gameObject.SetActive (false);

		//修改变量
		NPCLoadData data = lubi.loadData;
		data.missionId = this.GetNextMainMissionId ();
		data.battleState = NPCBattleState.BattleAndSendMissionParam;

		lubi.AddTaskSign (TaskSignType.FinishM);

		//隐藏NPC
		data = martha.loadData;
		// Setting DoNotLoad keeps martha and darkelu out of later loads, beyond hiding their
		// current game objects.
		data.loadState = LoadState.DoNotLoad;

		data = darkelu.loadData;
		data.loadState = LoadState.DoNotLoad;

		SetState (PerformMissionCode.Success);
		GameUIControl.Instance.AllowControl ();
	}
}

public class Mission_M_42_3: Mission
{
	NPCBase lubi;
	PlayerControl player;

	public override void HandleParam (MissionParam mp)
	{
		player = PlayerControl.Instance;
		GameUIControl.Instance.NotAllowControl ();

		lubi = ((BattleMissionParam)mp).npc;
		lubi.RemoveTaskSign ();

		Procedure01 ();
	}

	void Procedure01 ()
	{
		lubi.TowardToRole (player);
		MonoSingleton<UIDialogMenu>.Instance.Open (pickUpDialogId, Procedure02);
	}

	void Procedure02 ()
	{
		NPCLoadData data = lubi.loadData;
		data.missionId = this.GetNextMainMissionId ();

		// lubi keeps its live object, now with the next main mission and an AcceptM sign.
		lubi.AddTaskSign (TaskSignType.AcceptM);

		SetState (PerformMissionCode.Success);
		GameUIControl.Instance.AllowControl ();
	}
}
