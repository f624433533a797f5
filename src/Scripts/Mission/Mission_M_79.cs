
/// <summary>
/// Two story steps run as callback chains, with player control switched off on entry.
/// Mission_M_79_1 turns m_DoctorAssistant toward the player, plays the pick-up dialog, then sets
/// task NPC "k16001" to load active in WZ_F1_A1 with the next main mission id. Mission_M_79_2 finds
/// "k16001" in the current area, plays the mark from GetExcalmatoryMark on the player, walks the
/// player up and repeats the dialog. It then stops "k16001" from loading and places "k10004" at
/// tile (123, 80) in FT_T1. Each stage starts only from the callback of the previous move, dialog
/// or animation.
/// </summary>
public class Mission_M_79_1 : Mission
{ //任务开始，第一步

	PlayerControl			player;
	NPCBase					m_DoctorAssistant;

	public override void HandleParam (MissionParam mp)
	{
		player = PlayerControl.Instance;
		// Control comes back only in Procedure02's non-null branch, so it stays off if "k16001"
		// has no task load data.
		GameUIControl.Instance.NotAllowControl();

		m_DoctorAssistant = ((BattleMissionParam)mp).npc;

		m_DoctorAssistant.RemoveTaskSign();
		Procedure01();

		base.HandleParam( mp );
	}

	void Procedure01 ()
	{
		m_DoctorAssistant.TowardToRole( player );
		MonoSingleton<UIDialogMenu>.Instance.Open( pickUpDialogId, () => {
			Procedure02();
		} );
	}

	void Procedure02 ()
	{
		var loadData = DataManager.I.currData.GetTaskNPCLoadData( "k16001" );
		if( loadData != null )
		{
			loadData.battleState = NPCBattleState.BattleAndSendMissionParam;
			loadData.missionId = GetNextMainMissionId();
			loadData.loadState = LoadState.LoadAndActive;

			loadData.areaType = GameAreaType.WZ_F1_A1;
			loadData.mapType = MapAreaType.TM_weizi;

			SetState( (int)MissionState.Doing );
			GameUIControl.Instance.AllowControl();
		}
	}
}

public class Mission_M_79_2 : Mission
{ //任务开始，第二步

	PlayerControl			player;
	NPCBase					m_DoctorAssistant;

	public override void HandleParam (MissionParam mp)
	{
		player = PlayerControl.Instance;
		GameUIControl.Instance.NotAllowControl();

		// The first callback stores the NPC that later steps use; the sequence starts from the
		// second.
		FindNPCInCurrArea( npc => {
			m_DoctorAssistant = npc;
		}, "k16001", () => {
			Procedure01();
		} );
	}

	void Procedure01 ()
	{
		MapManager.Instance.GetExcalmatoryMark().Play( player, () => {
			Procedure02();
		} );
	}

	void Procedure02 ()
	{
		m_DoctorAssistant.RemoveTaskSign();
		var node = new MoveCtrlNode();
		node.moveDatas.Add( new MoveCtrlData( RoleDir.up, 4, 0.1f ) );

		player.StartMove( node, () => {
			Procedure03();
		} );
	}

	void Procedure03 ()
	{
		m_DoctorAssistant.TowardToRole( player );
		player.TowardToRole( m_DoctorAssistant );

		MonoSingleton<UIDialogMenu>.Instance.Open( pickUpDialogId, () => {
			Procedure04();
		} );
	}

	void Procedure04 ()
	{
		var loadData = DataManager.I.currData.GetTaskNPCLoadData( "k16001" );
		if( loadData != null )
		{
			loadData.battleState = NPCBattleState.DoNotBattle;
			loadData.missionId = GetNextMainMissionId();
			loadData.loadState = LoadState.DoNotLoad;

			loadData.areaType = GameAreaType.WZ_F1_A1;
			loadData.mapType = MapAreaType.TM_weizi;
		}

		// Runs whether or not "k16001" data was found.
		Procedur05();
	}

	void Procedur05 ()
	{
		var loadData = DataManager.I.currData.GetTaskNPCLoadData( "k10004" );
		loadData.battleState = NPCBattleState.BattleAndSendMissionParam;
		loadData.missionId = GetNextMainMissionId();
		loadData.loadState = LoadState.LoadAndInactive;

		loadData.areaType = GameAreaType.FT_T1;
		loadData.mapType = MapAreaType.TM_Fighting;

		loadData.taskSignType = TaskSignType.ContinueM;
		loadData.usePositionSettings = true;
		loadData.x = 123;
		loadData.y = 80;

		SetState( (int)MissionState.Doing );
		// SetState happens before the 2.5 second coroutine, which runs on MapManager.Instance;
		// control returns only after the final one-tile move.
		MapManager.Instance.StartCoroutine( Procedur05N() );
	}

	System.Collections.IEnumerator Procedur05N ()
	{
		yield return new UnityEngine.WaitForSeconds( 2.5f );
		Procedur06();
	}

	void Procedur06 ()
	{
		var node = new MoveCtrlNode();
		node.moveDatas.Add( new MoveCtrlData( RoleDir.up, 1, 0.1f ) );

		player.StartMove( node, () => {
			Procedur07();
		} );
	}

	void Procedur07 ()
	{
		GameUIControl.Instance.AllowControl();
	}
}
