/// <summary>
/// Three steps of one chain. A dialog with sandy closes the first. A battle mission's FinishCount
/// passes the next main mission id to k10053. A second dialog with sandy gives it the next mission
/// and an AcceptM sign.
/// </summary>
public class Mission_M_41_1: Mission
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
		// This step changes no load data; it finishes as soon as the dialog closes.
		SetState (PerformMissionCode.Success);
		GameUIControl.Instance.AllowControl ();
	}
}

public class Mission_M_41_2: BattleMission
{
	public override void FinishCount ()
	{
		NPCBase npc = RoleManager.Instance.GetNPCByNameKey ("k10053");
		NPCLoadData lubiLoadData;

		// k10053 may not be spawned in the current area. When it is, the live NPC gets its FinishM
		// sign at once; otherwise only its stored load data is updated, and no sign is added.
		if (npc != null) {
			npc.AddTaskSign (TaskSignType.FinishM);
			lubiLoadData = npc.loadData;
		} else {
			lubiLoadData = DataManager.I.currData.GetTaskNPCLoadData ("k10053");
		}
		lubiLoadData.missionId = this.GetNextMainMissionId ();
	}
}

public class Mission_M_41_3: Mission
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
		data.missionId = this.GetNextMainMissionId ();

		sandy.AddTaskSign (TaskSignType.AcceptM);

		SetState (PerformMissionCode.Success);
		GameUIControl.Instance.AllowControl ();
	}
}
