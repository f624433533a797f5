
/// <summary>
/// Counts a step for each MonsterID param matching monsterId; once the mission is Doing, it calls
/// the empty FinishCount hook at once and shows the "k130009" box after BattleMgr stops battling.
/// </summary>
public class BattleMission : Mission
{
	public int monsterId;

	public void Init (int pkmId)
	{
		monsterId = pkmId;
	}

	public override void HandleParam (MissionParam mp)
	{
		var bp = mp as MonsterID;
		if( bp != null && monsterId == bp.monsterId )
		{
			AddStep();

			if( state >= (int)MissionState.Doing )
			{
				LogicHelper.WaitUntil( () => !MonoSingleton<BattleMgr>.Instance.battling, () => {
					UISingleton<UIConfirmationBox>.Instance.Show( Localization.Get("k130009"), null );
				} );

				FinishCount();
			}
		}
	}

	public virtual void FinishCount ()
	{
	}
}
