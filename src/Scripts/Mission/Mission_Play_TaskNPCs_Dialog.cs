/*
 * DialogMission stores a dialog id and NPC key; Step01 copies area, load state, battle state and
 * mission id from stepInfo into the task load data of stepInfo's NPC, doing nothing when stepInfo,
 * its key or that data is missing.
 */
using UnityEngine;

public class DialogMission : Mission
{
	public int dialogId;
	public string npcKey;

	public StepInfo stepInfo;

	public void Init (int dlgId, string npcKey)
	{
		dialogId = dlgId;
		this.npcKey = npcKey;
	}

	public void Step01 ()
	{
		UnityEngine.Debug.Log( "Step01" );

		if( stepInfo == null || string.IsNullOrEmpty( stepInfo.npcKey ) ) return;

		var npcLoadData = DataManager.I.currData.GetTaskNPCLoadData( stepInfo.npcKey );
		if( npcLoadData != null )
		{
			npcLoadData.areaType = stepInfo.area;
			npcLoadData.loadState = stepInfo.loadState;
			npcLoadData.battleState = stepInfo.state;
			npcLoadData.missionId = stepInfo.missionId;

			UnityEngine.Debug.Log( "missionId =" + npcLoadData.missionId );
		}
	}
}

[System.Serializable]
public class StepInfo
{
	public string npcKey;
	public GameAreaType area;
	public LoadState loadState;
	public NPCBattleState state;
	public int missionId;
}
