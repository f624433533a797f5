/*
 * Serializable records that edit NPC state and start story battles. NPCPairLoadData writes chosen
 * fields into an NPC's load data and can refresh a spawned NPC's task sign. NPCPairTaskSign puts
 * one sign on the spawned NPC or, failing that, into load data. StoryBattle fills BattleMgr with
 * the self player and story or AI opponents and reports whether the left side won. The list
 * helpers apply their entries in order.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class NPCPairLoadData
{
	public bool setPosition;
	public bool setMissionId;
	public bool setLoadState;
	public bool setBattleState;
	public bool setTaskSign;
	public string npcKey;
	public int toMap;
	public int toArea;
	public int toX;
	public int toY;
	public int toDir;
	public int toMissionId;
	public LoadState toLoadState;
	public NPCBattleState toBattleState;
	public TaskSignType toTaskSign;
	public bool isTask = true;

	/// <summary>
	/// Keeps applying after a failure; returns true when at least one entry failed, and false for
	/// an empty list or full success.
	/// </summary>
	public static bool SetLoadDatas (List<NPCPairLoadData> list)
	{
		var loadErr = false;
		for( int i = 0, count = list.Count; i < count; i++ )
		{
			if( !list[i].SetLoadData() )
			{
				if( !loadErr ) loadErr = true;
			}
		}

		return loadErr;
	}

	public bool SetLoadData ()
	{
		// Nothing is changed when the key is empty or there is no current data.
		if( string.IsNullOrEmpty( npcKey ) || DataManager.I == null || DataManager.I.currData == null ) return false;

		NPCLoadData npcData = null;
		var notFind = false;

		if( isTask )
		{
			npcData = DataManager.I.currData.GetTaskNPCLoadData( npcKey );
		}
		else
		{
			// The area lookup uses TransferManager's current area; an exception is logged as a
			// warning and treated as not found.
			try
			{
				npcData = DataManager.I.currData.GetNPCLoadData( npcKey, TransferManager.Instance.currGameArea );
			}
			catch( System.Exception ex )
			{
				npcData = null;
				Debug.LogWarning( ex.Message );
			}
		}
		if( npcData == null )
		{
			notFind = true;
		}

		if( notFind ) return false;

		if( setPosition )
		{
			var hasInitMap = false;
			var hasInitArea = false;
			var hasInitX = false;
			var hasInitY = false;
			var hasInitDir = false;

			// Negative values leave a field unchanged; direction needs 1 or more, so 0 also skips
			// it.
			if( toMap >= 0 )
			{
				npcData.mapType = (MapAreaType)toMap;
				hasInitMap = true;
			}
			if( toArea >= 0 )
			{
				npcData.areaType = (GameAreaType)toArea;
				hasInitArea = true;
			}
			if( toX >= 0 )
			{
				npcData.x = toX;
				hasInitX = true;
			}
			if( toY >= 0 )
			{
				npcData.y = toY;
				hasInitY = true;
			}
			if( toDir >= 1 )
			{
				npcData.dir = (RoleDir)toDir;
				hasInitDir = true;
			}

			// Only a full set turns on usePositionSettings: toMap 2, toArea 5, toX 10, toY 4,
			// toDir 0 writes four fields but leaves the flag as it was.
			if( hasInitMap && hasInitArea && hasInitX && hasInitY && hasInitDir )
			{
				npcData.usePositionSettings = true;
			}
		}

		if( setMissionId )
		{
			npcData.missionId = toMissionId;
		}

		if( setLoadState )
		{
			npcData.loadState = toLoadState;
		}

		if( setBattleState )
		{
			npcData.battleState = toBattleState;
		}

		// Besides the saved sign, a spawned NPC is updated: nullSign removes its sign, and any
		// other sign replaces an existing one.
		if( setTaskSign )
		{
			npcData.taskSignType = toTaskSign;
			var npc = RoleManager.Instance.GetNPCByNameKey( npcKey );
			if( npc != null )
			{
				if( toTaskSign == TaskSignType.nullSign )
				{
					npc.RemoveTaskSign();
				}
				else
				{
					if( npc.taskSign != null )
					{
						npc.RemoveTaskSign();
					}
					npc.AddTaskSign( toTaskSign );
				}
			}
		}

		return true;
	}

}

[System.Serializable]
public class NPCPairTaskSign
{
	public string npcKey;
	public GameAreaType inArea;
	public TaskSignType toSign;

	public static void SetSigns (List<NPCPairTaskSign> list)
	{
		for( int i = 0, count = list.Count; i < count; i++ )
		{
			list[i].SetSign();
		}
	}

	void SetSign ()
	{
		var npc = RoleManager.Instance.GetNPCByNameKey( npcKey );
		// When the NPC is spawned, only the live NPC gets the sign; load data is searched, task
		// list first and then inArea, only when it is not.
		if( npc != null )
		{
			npc.SetTaskSign( toSign );
		}
		else
		{
			var loadData = DataManager.I.currData.GetTaskNPCLoadData( npcKey );
			if( loadData != null )
			{
				loadData.taskSignType = toSign;
			}
			else
			{
				loadData = DataManager.I.currData.GetNPCLoadData( npcKey, inArea );
				if( loadData != null )
				{
					loadData.taskSignType = toSign;
				}
				else
				{
					Debug.LogWarning( string.Format( "[Error] 没有该NPC的加载信息:[{0}][{1}][{2}]", npcKey, (int)inArea, toSign ) );
				}
			}
		}
	}

}

[System.Serializable]
public class StoryBattle
{
	public int hashId;
	public List<string> leftKeys;
	public List<string> rightKeys;
	public List<int> leftAI0;
	public List<int> leftAI1;
	public List<int> rightAI0;
	public List<int> rightAI1;
	public List<int> rightAI2;
	public bool solo;

	public void StartBattle (System.Action<bool> callback)
	{
		if( BattleMgr.CanStartBattle() == false )
		{
			if( callback != null )
				callback( false );
			return;
		}

		var bMgr = MonoSingleton<BattleMgr>.Instance;

		bMgr.AddPlayer( BattlePlayer.GenerateSelfPlayer() );

		// With no rightKeys, right-side slots get plain AI players from the AI lists; otherwise
		// slot n uses rightKeys[n]. Extra slots are added only when their AI list is non-empty, in
		// the order right 0, left 0, right 1, left 1, right 2.
		var no_story = rightKeys.Count == 0;

		if( no_story )
			bMgr.AddPlayer( BattlePlayer.GenerateAIPlayer( rightAI0, false, false ) );
		else
			bMgr.AddPlayer( BattlePlayer.GenerateStoryPlayer( rightKeys[0], rightAI0, false ) );

		// leftKeys must hold index 0 whenever leftAI0 is non-empty, and index 1 for leftAI1.
		if( leftAI0.Count > 0 )
			bMgr.AddPlayer( BattlePlayer.GenerateStoryPlayer( leftKeys[0], leftAI0, true ) );

		if( rightAI1.Count > 0 )
		{
			if( no_story )
				bMgr.AddPlayer( BattlePlayer.GenerateAIPlayer( rightAI1, false, false ) );
			else
				bMgr.AddPlayer( BattlePlayer.GenerateStoryPlayer( rightKeys[1], rightAI1, false ) );
		}

		if( leftAI1.Count > 0 )
			bMgr.AddPlayer( BattlePlayer.GenerateStoryPlayer( leftKeys[1], leftAI1, true ) );

		if( rightAI2.Count > 0 )
		{
			if( no_story )
				bMgr.AddPlayer( BattlePlayer.GenerateAIPlayer( rightAI2, false, false ) );
			else
				bMgr.AddPlayer( BattlePlayer.GenerateStoryPlayer( rightKeys[2], rightAI2, false ) );
		}

		// HP and PP are not reset afterwards; the callback gets result.leftWinner, or false at
		// once when no battle can start.
		bMgr.NotAllResetHPAndPPWhenBattleEnd().StartBattle( BattleMode.Story, FightSceneType.Default, ( result )=> {
			if( callback != null )
				callback( result.leftWinner );
		} );
	}

	public void StartSoloBattle (string key, System.Action<bool> callback)
	{
		if( BattleMgr.CanStartBattle() == false )
		{
			if( callback != null )
				callback( false );
			return;
		}

		var bMgr = MonoSingleton<BattleMgr>.Instance;

		// One to three keys pick a single opponent; four or more report false without a battle.
		var rightCt = rightKeys.Count;
		var no_story = rightCt == 0;

		if( no_story )
		{
			bMgr.AddPlayer( BattlePlayer.GenerateSelfPlayer() );
			bMgr.AddPlayer( BattlePlayer.GenerateAIPlayer( rightAI0, false, false ) );
		}
		else if( rightCt < 4 )
		{
			bMgr.AddPlayer( BattlePlayer.GenerateSelfPlayer() );
			// With a single key the key argument is ignored; with two or three, the matching key's
			// index selects rightAI0, rightAI1 or rightAI2.
			if( rightCt == 1 )
			{
				bMgr.AddPlayer( BattlePlayer.GenerateStoryPlayer( rightKeys[0], rightAI0, false ) );
			}
			else if( rightCt == 2 )
			{
				if( key == rightKeys[0] )
				{
					bMgr.AddPlayer( BattlePlayer.GenerateStoryPlayer( rightKeys[0], rightAI0, false ) );
				}
				else if( key == rightKeys[1] )
				{
					bMgr.AddPlayer( BattlePlayer.GenerateStoryPlayer( rightKeys[1], rightAI1, false ) );
				}
			}
			else
			{
				if( key == rightKeys[0] )
				{
					bMgr.AddPlayer( BattlePlayer.GenerateStoryPlayer( rightKeys[0], rightAI0, false ) );
				}
				else if( key == rightKeys[1] )
				{
					bMgr.AddPlayer( BattlePlayer.GenerateStoryPlayer( rightKeys[1], rightAI1, false ) );
				}
				else if( key == rightKeys[2] )
				{
					bMgr.AddPlayer( BattlePlayer.GenerateStoryPlayer( rightKeys[2], rightAI2, false ) );
				}
			}
		}
		else
		{
			if( callback != null )
				callback( false );
			return;
		}

		bMgr.NotAllResetHPAndPPWhenBattleEnd().StartBattle( BattleMode.Story, FightSceneType.Default, ( result )=> {
			if( callback != null )
				callback( result.leftWinner );
		} );
	}
}
