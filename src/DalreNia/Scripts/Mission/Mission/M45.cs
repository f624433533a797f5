/// <summary>
/// Three dialog missions. The first gives heidi the next main mission with a ContinueM sign. The
/// second opens a lock panel after heidi's dialog: passing plays the success dialog, stops heidi's
/// battle trigger and loads k10056 and k10057 into MA_T1, while failing plays the failure dialog
/// and only restores the sign and input. The third gives kevin the next mission, reopens his dialog
/// and rewrites load data for a group of NPCs in FI_T2 and its sub-areas.
/// </summary>
public class Mission_M_45_1: Mission
{
	NPCBase heidi;
	PlayerControl player;

	public override void HandleParam (MissionParam mp)
	{
		player = PlayerControl.Instance;
		GameUIControl.Instance.NotAllowControl ();

		// The task sign is not removed here; Procedure02 adds a ContinueM sign once the dialog
		// closes.
		heidi = ((BattleMissionParam)mp).npc;

		Procedure01 ();
	}

	void Procedure01 ()
	{
		heidi.TowardToRole (player);
		MonoSingleton<UIDialogMenu>.Instance.Open (pickUpDialogId, Procedure02);
	}

	void Procedure02 ()
	{
		heidi.loadData.missionId = this.GetNextMainMissionId ();
		heidi.AddTaskSign (TaskSignType.ContinueM);

		SetState (PerformMissionCode.Success);

		GameUIControl.Instance.AllowControl ();
	}

}

public class Mission_M_45_2: Mission
{
	NPCBase heidi;
	PlayerControl player;

	public override void HandleParam (MissionParam mp)
	{
		player = PlayerControl.Instance;
		GameUIControl.Instance.NotAllowControl ();

		heidi = ((BattleMissionParam)mp).npc;
		heidi.RemoveTaskSign ();

		Procedure01 ();
	}

	void Procedure01 ()
	{
		heidi.TowardToRole (player);
		MonoSingleton<UIDialogMenu>.Instance.Open (pickUpDialogId, Procedure02);
	}

	void Procedure02 ()
	{
		GameUIControl.Instance.LoadUINP (GameUIType.Panel_AnimalLock, go => {
			// The panel reports its result through End, which gets whether the lock was passed.
			go.GetComponent<Panel_AnimalLock> ().End = Procedure03;
		});
	}

	void Procedure03 (bool pass)
	{
		// Both outcomes open a dialog, but only the success path reaches Procedure04 and SetState.
		if (pass) {
			MonoSingleton<UIDialogMenu>.Instance.Open (successDialogId, Procedure04);
		} else {
			MonoSingleton<UIDialogMenu>.Instance.Open (failureDialogId, Procedure04X);
		}
	}

	void Procedure04X ()
	{
		// On failure the mission is not marked a success; heidi gets its ContinueM sign back and
		// input returns.
		heidi.AddTaskSign (TaskSignType.ContinueM);
		GameUIControl.Instance.AllowControl ();
	}

	void Procedure04 ()
	{
		NPCLoadData data = heidi.loadData;
		data.battleState = NPCBattleState.DoNotBattle;

		data = DataManager.I.currData.GetTaskNPCLoadData ("k10056");
		data.areaType = GameAreaType.MA_T1;
		data.loadState = LoadState.LoadAndActive;
		data.missionId = this.GetNextMainMissionId ();
		data.battleState = NPCBattleState.BattleAndSendMissionParam;
		data.taskSignType = TaskSignType.FinishM;

		//安海尔，歪歪
		data = DataManager.I.currData.GetTaskNPCLoadData ("k10057");
		data.areaType = GameAreaType.MA_T1;
		data.loadState = LoadState.LoadAndActive;

		SetState (PerformMissionCode.Success);

		GameUIControl.Instance.AllowControl ();
	}

}

public class Mission_M_45_3: Mission
{
	NPCBase kevin;
	PlayerControl player;

	public override void HandleParam (MissionParam mp)
	{
		player = PlayerControl.Instance;
		GameUIControl.Instance.NotAllowControl ();

		kevin = ((BattleMissionParam)mp).npc;
		kevin.RemoveTaskSign ();

		Procedure01 ();
	}

	void Procedure01 ()
	{
		kevin.TowardToRole (player);
		MonoSingleton<UIDialogMenu>.Instance.Open (pickUpDialogId, Procedure02);
	}

	void Procedure02 ()
	{
		//heidi
		NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData ("k10055");
		data.loadState = LoadState.DoNotLoad;

		kevin.loadData.missionId = this.GetNextMainMissionId ();

		SetState (PerformMissionCode.Success);

		GameUIControl.Instance.AllowControl ();

		// kevin's dialog opens before the NPC writes below. Those writes change stored load data
		// and do not depend on the dialog.
		MonoSingleton<UIDialogMenu>.Instance.Open (kevin);

		//加载豪彼德NPC
		data = DataManager.I.currData.GetTaskNPCLoadData ("k12095");
		data.loadState = LoadState.LoadAndActive;
		data.areaType = GameAreaType.FI_T2;
		data.battleState = NPCBattleState.DoNotBattle;

		//加载豪布托NPC
		data = DataManager.I.currData.GetTaskNPCLoadData ("k12029");
		data.loadState = LoadState.LoadAndActive;
		data.areaType = GameAreaType.FI_T2;
		// k12029 and, further down, k10055 get fixed mission ids instead of GetNextMainMissionId.
		data.missionId = 30076;
		data.battleState = NPCBattleState.BattleAndSendMissionParam;

		//加载老太太豪尼NPC
		data = DataManager.I.currData.GetTaskNPCLoadData ("k12108");
		data.loadState = LoadState.LoadAndActive;
		data.areaType = GameAreaType.FI_T2_H3_L1;
		data.battleState = NPCBattleState.DoNotBattle;

		//加载lucy NPC
		data = DataManager.I.currData.GetTaskNPCLoadData ("k11045");
		data.loadState = LoadState.LoadAndActive;
		data.areaType = GameAreaType.FI_T2_H1_L1;
		data.battleState = NPCBattleState.DoNotBattle;

		//加载花朵 NPC
		data = DataManager.I.currData.GetTaskNPCLoadData ("k12080");
		data.loadState = LoadState.LoadAndActive;
		data.areaType = GameAreaType.FI_T2_H2_L1;
		data.battleState = NPCBattleState.DoNotBattle;

		//加载多米诺防止
		data = DataManager.I.currData.GetTaskNPCLoadData ("k12089");
		data.loadState = LoadState.LoadAndActive;
		data.areaType = GameAreaType.FI_T2;
		data.battleState = NPCBattleState.DoNotBattle;

		//加载Heidi
		data = DataManager.I.currData.GetTaskNPCLoadData ("k10055");
		data.loadState = LoadState.LoadAndActive;
		data.areaType = GameAreaType.FI_T2;
		data.missionId = 30084;
		data.battleState = NPCBattleState.BattleAndSendMissionParam;
	}
}
