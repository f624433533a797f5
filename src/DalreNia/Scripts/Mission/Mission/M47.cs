/// <summary>
/// Four missions in a row. Taobo sends the player on to k10058 in MA_T1_H4_L1. Youbei first passes
/// along the next mission and then sets a number-decryption puzzle. A final talk with taobo moves
/// things on again. Solving the puzzle stops youbei loading and gives k10057 the next main mission
/// with a FinishM sign; failing skips SetState and only restores youbei's ContinueM sign and input.
/// </summary>
public class Mission_M_47_1: Mission
{
	NPCBase taobo;
	PlayerControl player;

	public override void HandleParam (MissionParam mp)
	{
		player = PlayerControl.Instance;
		GameUIControl.Instance.NotAllowControl ();

		// taobo's task sign is left in place in this step.
		taobo = ((BattleMissionParam)mp).npc;

		Procedure01 ();
	}

	void Procedure01 ()
	{
		taobo.TowardToRole (player);
		MonoSingleton<UIDialogMenu>.Instance.Open (pickUpDialogId, Procedure02);
	}

	void Procedure02 ()
	{
		NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData ("k10058");
		data.areaType = GameAreaType.MA_T1_H4_L1;
		data.loadState = LoadState.LoadAndActive;
		data.missionId = this.GetNextMainMissionId ();
		data.battleState = NPCBattleState.BattleAndSendMissionParam;
		// k10058 is set up entirely through stored data: area, load state, next mission, battle
		// trigger and a ContinueM sign.
		data.taskSignType = TaskSignType.ContinueM;

		taobo.loadData.battleState = NPCBattleState.DoNotBattle;

		SetState (PerformMissionCode.Success);

		GameUIControl.Instance.AllowControl ();
	}

}

public class Mission_M_47_2: Mission
{
	NPCBase youbei;
	PlayerControl player;

	public override void HandleParam (MissionParam mp)
	{
		player = PlayerControl.Instance;
		GameUIControl.Instance.NotAllowControl ();

		youbei = ((BattleMissionParam)mp).npc;
		youbei.RemoveTaskSign ();

		Procedure01 ();
	}

	void Procedure01 ()
	{
		youbei.TowardToRole (player);
		MonoSingleton<UIDialogMenu>.Instance.Open (pickUpDialogId, Procedure02);
	}

	void Procedure02 ()
	{
		youbei.loadData.missionId = this.GetNextMainMissionId ();
		youbei.AddTaskSign (TaskSignType.ContinueM);

		SetState (PerformMissionCode.Success);

		GameUIControl.Instance.AllowControl ();
	}

}

public class Mission_M_47_3: Mission
{
	NPCBase youbei;
	PlayerControl player;

	public override void HandleParam (MissionParam mp)
	{
		player = PlayerControl.Instance;
		GameUIControl.Instance.NotAllowControl ();

		youbei = ((BattleMissionParam)mp).npc;
		youbei.RemoveTaskSign ();

		Procedure01 ();
	}

	void Procedure01 ()
	{
		youbei.TowardToRole (player);
		MonoSingleton<UIDialogMenu>.Instance.Open (pickUpDialogId, Procedure02);
	}

	void Procedure02 ()
	{
		GameUIControl.Instance.LoadUINP (GameUIType.Panel_Numerical_decryption, go => {
			// The panel gets a fixed string and calls Procedure03 with whether it was solved.
			go.GetComponent<Panel_Numerical_decryption> ().ShowUI ("33412", Procedure03);
		});
	}

	void Procedure03 (bool pass)
	{
		// Only the success branch reaches Procedure04 and SetState.
		if (pass) {
			MonoSingleton<UIDialogMenu>.Instance.Open (successDialogId, Procedure04);
		} else {
			MonoSingleton<UIDialogMenu>.Instance.Open (failureDialogId, Procedure04X);
		}
	}

	void Procedure04X ()
	{
		youbei.AddTaskSign (TaskSignType.ContinueM);
		GameUIControl.Instance.AllowControl ();
	}

	void Procedure04 ()
	{
		//歪歪
		NPCLoadData data = youbei.loadData;
		// youbei's stored data stops it both loading and battling, while its live object is left
		// active.
		data.loadState = LoadState.DoNotLoad;

		data.battleState = NPCBattleState.DoNotBattle;

		//安海尔
		data = DataManager.I.currData.GetTaskNPCLoadData ("k10057");
		data.missionId = this.GetNextMainMissionId ();
		data.battleState = NPCBattleState.BattleAndSendMissionParam;
		data.taskSignType = TaskSignType.FinishM;

		SetState (PerformMissionCode.Success);

		GameUIControl.Instance.AllowControl ();
	}
}

public class Mission_M_47_4: Mission
{
	NPCBase taobo;
	PlayerControl player;

	public override void HandleParam (MissionParam mp)
	{
		player = PlayerControl.Instance;
		GameUIControl.Instance.NotAllowControl ();

		taobo = ((BattleMissionParam)mp).npc;
		taobo.RemoveTaskSign ();

		Procedure01 ();
	}

	void Procedure01 ()
	{
		taobo.TowardToRole (player);
		MonoSingleton<UIDialogMenu>.Instance.Open (pickUpDialogId, Procedure02);
	}

	void Procedure02 ()
	{
		taobo.loadData.missionId = this.GetNextMainMissionId ();

		SetState (PerformMissionCode.Success);

		GameUIControl.Instance.AllowControl ();

		// The dialog reopens after SetState, with taobo's mission id already on the next main
		// mission.
		MonoSingleton<UIDialogMenu>.Instance.Open (taobo);
	}

}
