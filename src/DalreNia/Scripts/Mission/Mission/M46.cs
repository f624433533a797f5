/// <summary>
/// Two dialog missions. Kevin's dialog turns off his battle trigger and gives the live NPC k10057
/// the next main mission with a FinishM sign. Taobo's dialog gives taobo the next main mission and
/// reopens its dialog once input is back.
/// </summary>
public class Mission_M_46_1: Mission
{
	NPCBase kevin;
	PlayerControl player;

	public override void HandleParam (MissionParam mp)
	{
		player = PlayerControl.Instance;
		GameUIControl.Instance.NotAllowControl ();

		kevin = ((BattleMissionParam)mp).npc;

		Procedure01 ();
	}

	void Procedure01 ()
	{
		kevin.TowardToRole (player);
		MonoSingleton<UIDialogMenu>.Instance.Open (pickUpDialogId, Procedure02);
	}

	void Procedure02 ()
	{
		kevin.loadData.battleState = NPCBattleState.DoNotBattle;

		// k10057 is taken from the NPCs currently spawned and used without a null check, so it
		// must be present when this dialog ends.
		NPCBase kane = RoleManager.Instance.GetNPCByNameKey ("k10057");
		NPCLoadData data = kane.loadData;

		data.missionId = this.GetNextMainMissionId ();
		data.battleState = NPCBattleState.BattleAndSendMissionParam;
		kane.AddTaskSign (TaskSignType.FinishM);

		SetState (PerformMissionCode.Success);

		GameUIControl.Instance.AllowControl ();
	}

}

public class Mission_M_46_2: Mission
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

		// The dialog reopens only after SetState and AllowControl, with taobo's mission id already
		// moved on.
		MonoSingleton<UIDialogMenu>.Instance.Open (taobo);
	}

}
