/// <summary>
/// Two missions. After taobo's dialog, taobo faces up, goes through a door if one is there and
/// disappears. Kevin then gets the next main mission, and the player is walked left and handed to
/// kevin's dialog. The second mission moves kevin's mission id on once more and reopens his dialog.
/// </summary>
public class Mission_M_48_1: Mission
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
		//靠近门

		taobo.SetDirection (RoleDir.up);
		int x = 0, y = 0;
		// The tile in front of taobo, after it faces up, is where a door is looked for.
		taobo.GetForwardPoint (out x, out y);

		DoorControl door = DoorManager.Instance.GetDoorCtrlInPoint (x, y);

		if (door != null) {
			// With a door, taobo is hidden between the opening and closing animations, and
			// Procedure03 waits for the close. Without one, taobo is hidden and Procedure03 runs
			// at once.
			door.Play (true, false, () => {
				taobo.gameObject.SetActive (false);
				door.Play (false, false, () => {
					Procedure03 ();
				});
			});
		} else {
			taobo.gameObject.SetActive (false);
			Procedure03 ();
		}
	}

	void Procedure03 ()
	{
		taobo.loadData.loadState = LoadState.DoNotLoad;
		taobo.loadData.battleState = NPCBattleState.DoNotBattle;

		// kevin is taken from the spawned NPCs and used without a null check.
		NPCBase kevin = RoleManager.Instance.GetNPCByNameKey ("k10056");
		kevin.loadData.battleState = NPCBattleState.BattleAndSendMissionParam;

		kevin.loadData.missionId = this.GetNextMainMissionId ();

		SetState (PerformMissionCode.Success);

		//需要强制取消长按加速和自行车移动
		Panel_Control.Instance.ResetBicycleBtn (false);
		Panel_Control.Instance.ResetRunBtn (false);
		player.ChangePlayState (PlayState.idle);

		MoveCtrlNode node = new MoveCtrlNode ();

		//将主角向左移动

		if (player.tY < taobo.tY) {
			node.moveDatas.Add (new MoveCtrlData (RoleDir.down, 1, 0.1f));

			node.moveDatas.Add (new MoveCtrlData (RoleDir.left, 7, 0.1f));
		} else {
			node.moveDatas.Add (new MoveCtrlData (RoleDir.down, 2, 0.1f));

			node.moveDatas.Add (new MoveCtrlData (RoleDir.left, 8, 0.1f));
		}

		// Input stays blocked through the walk and returns only when it ends, just before kevin's
		// dialog opens.
		PlayerControl.Instance.StartMove (node, () => {
			GameUIControl.Instance.AllowControl ();
			MonoSingleton<UIDialogMenu>.Instance.Open (kevin);
		});
	}

}

public class Mission_M_48_2: Mission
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
		kevin.loadData.missionId = this.GetNextMainMissionId ();

		SetState (PerformMissionCode.Success);

		GameUIControl.Instance.AllowControl ();

		// The dialog opens after SetState and AllowControl, with kevin's mission id already moved
		// to the next main mission.
		MonoSingleton<UIDialogMenu>.Instance.Open (kevin);
	}

}
