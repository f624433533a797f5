/*
 * Tracks catches of pokemonId: a matching MonsterID param adds one step, and a GetPokemonNum param
 * adds up to count steps, both capped at the max step. When GetPokemonNum reports finished and the
 * mission is Doing, a backpack panel asks for pokemonCount entries. Process01 accepts only if
 * every chosen entry has pokemonId, removes them from the bag, finishes the mission and sends a
 * param for hashId + 1.
 */
using System.Collections.Generic;

public class CatchMission : Mission
{
	public int pokemonId;
	public int pokemonCount;

	public void Init (int pkmId, int amount)
	{
		pokemonId = pkmId;
		pokemonCount = amount;
	}

	public override void HandleParam (MissionParam mp)
	{
		var mon = mp as MonsterID;
		if( mon != null )
		{
			if( mon.monsterId == pokemonId && GetCurentStep() < GetMaxStep() )
			{
				AddStep();
			}
		}
		else
		{
			var catchMon = mp as GetPokemonNum;
			if( catchMon != null )
			{
				// Example: current step 3, max 5, count 4 adds two steps, then the loop stops.
				for( int i = 0; i < catchMon.count; i++ )
				{
					if( GetCurentStep() >= GetMaxStep() )
						break;
					AddStep();
				}
				if( catchMon.isfinished )
				{
					if( state >= (int)MissionState.Doing )
					{
						Step01();
					}
				}
			}
			else
			{
				UnityEngine.Debug.LogWarning( string.Format( "Side Mission {0} MissionParam is null", hashId ) );
			}
		}
	}
	void Step01 ()
	{
		GameUIControl.Instance.LoadUINoMaskNP( GameUIType.Backpack_SelectPanel, ( go )=> {
			go.GetComponent<Panel_Backpack_SelectPanel>().ShowUI( Process01, pokemonCount, ()=>GameUIControl.Instance.AllowControl() );
		} );
	}

	void Process01 (List<PokemonData> list, System.Action callBack)
	{
		//检测输入数据是否正确
		for( int i = 0; i < list.Count; i++ )
		{
			if( list[i].hashId != pokemonId )
			{
				MonoSingleton<GetAwardsManager>.Instance.SetMallTips( Localization.Get( "k5018" ) );
				return;
			}
		}

		//删除背包数据
		for( int i = 0; i < list.Count; i++ )
		{
			var suc = DataManager.I.currData.BagRemovePokemon( list[i] );
			if( !suc )
				UnityEngine.Debug.LogWarning( string.Format( " Pokemon isn't to delete, please to check code" ) );
		}

		SetState( (int)MissionState.Finished );
		MonoSingleton<MissionManager>.Instance.SendParam( new MissionParam() { hashId = hashId + 1 } );

		callBack();
	}
}
