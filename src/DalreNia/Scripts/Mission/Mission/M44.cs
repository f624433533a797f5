/// <summary>
/// Two dialog missions. Betsy's dialog turns off her battle trigger and sets k10055 to load in
/// FI_T2 with the next main mission and a FinishM sign. Heidi's dialog stops k10003 loading and
/// gives heidi the next main mission. It then reopens heidi's dialog right after input returns.
/// </summary>
public class Mission_M_44_1: Mission
{
	NPCBase betsy;
	PlayerControl player;

	public override void HandleParam (MissionParam mp)
	{
		player = PlayerControl.Instance;
		GameUIControl.Instance.NotAllowControl ();

		betsy = ((BattleMissionParam)mp).npc;
		betsy.RemoveTaskSign ();

		Procedure01 ();
	}

	void Procedure01 ()
	{
		betsy.TowardToRole (player);
		MonoSingleton<UIDialogMenu>.Instance.Open (pickUpDialogId, Procedure02);
	}

	void Procedure02 ()
	{
		// Only the battle trigger changes on betsy; her load state and task sign are left as they
		// are.
		betsy.loadData.battleState = NPCBattleState.DoNotBattle;
		NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData ("k10055");
		data.areaType = GameAreaType.FI_T2;
		data.loadState = LoadState.LoadAndActive;
		data.missionId = this.GetNextMainMissionId ();
		data.battleState = NPCBattleState.BattleAndSendMissionParam;
		data.taskSignType = TaskSignType.FinishM;

		SetState (PerformMissionCode.Success);

		GameUIControl.Instance.AllowControl ();
	}

}

public class Mission_M_44_2: Mission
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
		NPCLoadData data = DataManager.I.currData.GetTaskNPCLoadData ("k10003");
		data.loadState = LoadState.DoNotLoad;

		heidi.loadData.missionId = this.GetNextMainMissionId ();

		SetState (PerformMissionCode.Success);

		GameUIControl.Instance.AllowControl ();

		// The dialog opens after SetState and AllowControl, with heidi's mission id already moved
		// to the next main mission.
		MonoSingleton<UIDialogMenu>.Instance.Open (heidi);
	}

}
