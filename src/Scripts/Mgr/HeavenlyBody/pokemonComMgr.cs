using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 精灵混合数据Mgr
/// </summary>
public class pokemonComMgr : ScriptableObject
{
    private pokemonComMgr mgr;

    /// <summary>
    /// 混编数据
    /// </summary>
    [SerializeField]
    List<PokemonCompositionData> datalist;



    /// <summary>
    /// 混编数据
    /// </summary>
    /// <returns></returns>
    public List<PokemonCompositionData> GetData()
    {
        return datalist;
    }
}
