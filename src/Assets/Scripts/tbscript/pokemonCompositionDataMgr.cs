/*
 * Holds the rows of compositing config and hands each column out as an array indexed by row. Start
 * calls InitList, which takes the list from the serialized mgr reference. Each getter walks the
 * rows in order and copies one field per row into a new array of length 6. The getters therefore
 * rely on InitList having run. Before that, the list is empty and every getter returns an array of
 * zeros.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PokemonCompositionData{
    public int hashId;
    public int PokeMonLV;
    public int PokeMonLV2;
    public int Probability;
    public int Lvfactor;
    public float LvWeightedFactor;
    public int GoldConsume;
    public int ComStone;
    public int ComLv;
    public int UpComStoneMax;
    public int UpComProbability;
}

/// <summary>
/// Singleton component whose mgr field must be assigned in the inspector. If it is not, InitList
/// throws a NullReferenceException.
/// </summary>
public class pokemonCompositionDatamgr : MonoSingleton<pokemonCompositionDatamgr>{

	// Use this for initialization
    [SerializeField]
    private pokemonComMgr mgr;

    /// <summary>
    /// Starts empty, so any getter called before Start returns all-zero arrays.
    /// </summary>
    private List<PokemonCompositionData> ComposList = new List<PokemonCompositionData>();

	void Start () {
        InitList();
       
	}

    public void InitList()
    {
        // Replaces the list with the one returned by mgr.GetData(). From then on, every getter
        // reads that data.
        ComposList = mgr.GetData();

  
    }

    public int[] GetPokemonComLv1()
    {
        // The result size is fixed at 6, whatever the row count. With 4 rows, indices 4 and 5 stay
        // 0. A seventh row would throw IndexOutOfRangeException at index 6.
        int[] lv1 =new int[6];
        for (int i = 0;i< ComposList.Count;i ++)
        {
            lv1[i] = ComposList[i].PokeMonLV;

        }
        return lv1;
    }
    public int[] GetPokemonComLv2()
    {
        // data is only a cursor over the rows, and its initial new instance is overwritten on the
        // first pass. The same pattern repeats in every getter below.
        PokemonCompositionData data = new PokemonCompositionData();
        int[] lv2 = new int[6];
        for (int i = 0; i < ComposList.Count; i++)
        {
            data = ComposList[i];

            lv2[i] = data.PokeMonLV2;

        }
        data = null;
        return lv2;
    }

    public int[] GetProbability()
    {
        PokemonCompositionData data = new PokemonCompositionData();
        int[] probability = new int[6];

        for (int i = 0; i < ComposList.Count; i++)
        {
            data = ComposList[i];
            probability[i] = data.Probability;

        } 
        data = null; 
        return probability;
    }
    public int[] GetLvfactor()
    {
        PokemonCompositionData data = new PokemonCompositionData();
        int[] Lvfactor = new int[6];

        for (int i = 0; i < ComposList.Count; i++)
        {
            data = ComposList[i];
            Lvfactor[i] = data.Lvfactor;

        }

        data = null;
        return Lvfactor;
    }

    public float[] GetLvWeightedFactor()
    {
        PokemonCompositionData data = new PokemonCompositionData();
        float[] lvwf = new float [6];

        for (int i = 0; i < ComposList.Count; i++)
        {
            data = ComposList[i];
            lvwf[i] = data.LvWeightedFactor;

        }
        data = null;
        return lvwf;
    }

    public int[] GetGoldConsume()
    {
        PokemonCompositionData data = new PokemonCompositionData();
        int[] gold = new int[6];

        for (int i = 0; i < ComposList.Count; i++)
        {
            data = ComposList[i];
            gold[i] = data.GoldConsume;

        }
        data = null;

        return gold;
    }

    public int[] GetComStone()
    {
        PokemonCompositionData data = new PokemonCompositionData();
        int[] compstone = new int[6];

        for (int i = 0; i < ComposList.Count; i++)
        {
            data = ComposList[i];
            compstone[i] = data.ComStone;

        } 
        data = null;
        return compstone;
    }

    public int[] GetComLv()
    {
        PokemonCompositionData data = new PokemonCompositionData();
        int[] complv = new int[6];

        for (int i = 0; i < ComposList.Count; i++)
        {
            data = ComposList[i];
            complv[i] = data.ComLv;

        }  
        data = null;
        return complv;
    }

    public int[] GetUpComStoneMax()
    {
        PokemonCompositionData data = new PokemonCompositionData();
        int[] upcompstonemax = new int[6];

        for (int i = 0; i < ComposList.Count; i++)
        {
            data = ComposList[i];
            upcompstonemax[i] = data.UpComStoneMax;

        } 
        data = null;
       
        return upcompstonemax;
    }

    public int[] GetUpComProbability()
    {
        PokemonCompositionData data = new PokemonCompositionData();
        int[] upcomprobability = new int[6];

        for (int i = 0; i < ComposList.Count; i++)
        {
            data = ComposList[i];
            upcomprobability[i] = data.UpComProbability;
        }
        data = null;
        
        return upcomprobability;
    }
}
