/// <summary>
/// Two dialog missions that hand the story from one NPC to the next. Each class blocks player input
/// and takes its NPC from the battle parameter. It turns that NPC toward the player and waits for
/// the pickup dialog to close. Then it rewrites saved NPC load data, marks the mission a success
/// and returns input.
/// </summary>
public class Mission_M_40_1: Mission
{
	NPCBase lubi;
	PlayerControl player;

	public override void HandleParam (MissionParam mp)
	{
		player = PlayerControl.Instance;
		GameUIControl.Instance.NotAllowControl ();

		// The cast throws InvalidCastException unless the mission was started with a
		// BattleMissionParam; the NPC's task sign is cleared before the scene plays.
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
		data.battleState = NPCBattleState.DoNotBattle;

		// k10053 is changed through its stored load data rather than a live object, which points
		// it at the next main mission with a FinishM sign in WZ_F4_A1.
		data = DataManager.I.currData.GetTaskNPCLoadData ("k10053");
		data.areaType = GameAreaType.WZ_F4_A1;
		data.loadState = LoadState.LoadAndActive;
		data.missionId = this.GetNextMainMissionId ();
		data.battleState = NPCBattleState.BattleAndSendMissionParam;
		data.taskSignType = TaskSignType.FinishM;

		// SetState runs before AllowControl, so input comes back only once the mission is already
		// marked a success.
		SetState (PerformMissionCode.Success);

		GameUIControl.Instance.AllowControl ();
	}
}

public class Mission_M_40_2: Mission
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
		// sandy keeps its live object but now carries the next main mission, shown by the AcceptM
		// sign added next.
		data.missionId = this.GetNextMainMissionId ();
		sandy.AddTaskSign (TaskSignType.AcceptM);

		//隐藏露比
		data = DataManager.I.currData.GetTaskNPCLoadData ("k10052");
		data.loadState = LoadState.DoNotLoad;

		SetState (PerformMissionCode.Success);

		GameUIControl.Instance.AllowControl ();
	}

}
