/*
 * Two missions. A talk with lubi sets k10054 to load in WZ_F6_A1 with the next main mission. That
 * mission then plays a scripted scene with a story battle. Its last step retires k10054, sets
 * k10003 up in FI_T1 with a fixed mission id and opens the challenge panel. Before the panel, it
 * shows a tip for any creature that appears in the team or storage across the SetState call.
 */
using System.Collections.Generic;

public class Mission_M_43_1: Mission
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
		data.battleState = NPCBattleState.DoNotBattle;

		data = DataManager.I.currData.GetTaskNPCLoadData ("k10054");
		data.areaType = GameAreaType.WZ_F6_A1;
		data.loadState = LoadState.LoadAndActive;
		data.missionId = this.GetNextMainMissionId ();
		data.battleState = NPCBattleState.BattleAndSendMissionParam;

		SetState (PerformMissionCode.Success);

		GameUIControl.Instance.AllowControl ();
	}
}

public class Mission_M_43_2: Mission
{
	NPCBase sinaike;
	PlayerControl player;

	public override void HandleParam (MissionParam mp)
	{
		player = PlayerControl.Instance;
		GameUIControl.Instance.NotAllowControl ();

		// Input stays blocked while k10054 is searched for in the current area; the scene starts
		// only once it is found.
		FindNPCInCurrArea (npc => {
			sinaike = npc;
		}, "k10054", Procedure01);
	}

	void Procedure01 ()
	{
		MoveCtrlNode node = new MoveCtrlNode ();
		node.moveDatas.Add (new MoveCtrlData (RoleDir.up, 1, 0.1f));
		// Every move in this scene is chained through callbacks. The player steps up, the dialog
		// plays, sinaike steps left, the player steps up and right, then the battle starts.
		player.StartMove (node, Procedure02);
	}

	void Procedure02 ()
	{
		MonoSingleton<UIDialogMenu>.Instance.Open (pickUpDialogId, Procedure03);
	}

	void Procedure03 ()
	{
		MoveCtrlNode node = new MoveCtrlNode ();
		node.moveDatas.Add (new MoveCtrlData (RoleDir.left, 1, 0.1f));
		node.moveDatas.Add (new MoveCtrlData (RoleDir.right, 0, 0.1f));
		sinaike.StartMove (node, Procedure04);
	}

	void Procedure04 ()
	{
		MoveCtrlNode node = new MoveCtrlNode ();
		node.moveDatas.Add (new MoveCtrlData (RoleDir.up, 1, 0.1f));
		node.moveDatas.Add (new MoveCtrlData (RoleDir.right, 1, 0.1f));
		node.moveDatas.Add (new MoveCtrlData (RoleDir.left, 0, 0.1f));
		player.StartMove (node, Procedure05);
	}

	void Procedure05 ()
	{
		StartStroyBattle (Procedure06);
	}

	void Procedure06 ()
	{
		MoveCtrlNode node = new MoveCtrlNode ();
		node.moveDatas.Add (new MoveCtrlData (RoleDir.down, 1, 0.1f));
		node.moveDatas.Add (new MoveCtrlData (RoleDir.right, 1, 0.1f));
		node.moveDatas.Add (new MoveCtrlData (RoleDir.down, 5, 0.1f));
		// sinaike switches to the indoor moving layer before its walk of 1 down, 1 right and 5
		// down; it is hidden when the walk ends.
		sinaike.ChangeMoveLayer (MapLayer.InDoorRoleMovingLayer);
		sinaike.StartMove (node, Procedure07);
	}

	void Procedure07 ()
	{
		sinaike.gameObject.SetActive (false);

		NPCLoadData data = sinaike.loadData;
		data.loadState = LoadState.DoNotLoad;
		data.battleState = NPCBattleState.DoNotBattle;

		data = DataManager.I.currData.GetTaskNPCLoadData ("k10003");
		data.areaType = GameAreaType.FI_T1;
		data.loadState = LoadState.LoadAndActive;
		data.missionId = 2100;
		data.battleState = NPCBattleState.BattleAndSendMissionParam;
		data.taskSignType = TaskSignType.AcceptM;

		GameData currData = DataManager.I.currData;

		// Team and storage are gathered before SetState and again after it; entries in the second
		// list beyond the first count as new.
		List<PokemonData> pds = currData.GetPokemons ();
		pds.AddRange (currData.GetStore ());

		SetState (PerformMissionCode.Success);

		List<PokemonData> nowPds = currData.GetPokemons ();
		nowPds.AddRange (currData.GetStore ());
		// List.Remove drops one matching entry for each old item, so duplicates cancel one for
		// one. Before [A, B] and after [A, B, C] leaves [C].
		for (int i = 0, count = pds.Count; i < count; i++) {
			nowPds.Remove (pds [i]);
		}

		// Only the first new creature is shown, as a clone. The challenge panel opens when that
		// tip closes, or at once if nothing was added.
		if (nowPds.Count > 0) {
			GameUIControl.Instance.LoadUINP (GameUIType.Panel_GetCeleMonsterData, go => {
				go.GetComponent<UICapturedTip> ().Open (CapturedTitle.GetANewPkm, nowPds [0].Clone (), () => {
					GameUIControl.Instance.LoadUINP (GameUIType.Panel_ToChallenge, null);
				}, true);
			});
		} else {
			GameUIControl.Instance.LoadUINP (GameUIType.Panel_ToChallenge, null);
		}
	}

}
