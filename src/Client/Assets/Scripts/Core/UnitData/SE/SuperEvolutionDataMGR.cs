/*
 * ScriptableObject asset whose GetData hands out its serialized list of SuperEvolution rows.
 */
using System.Collections.Generic;
using UnityEngine;



public class SuperEvolutionDataMGR : ScriptableObject
{
    [SerializeField]
    private List<SuperEvolution> dataList;

    public List<SuperEvolution> GetData()
    {
        return dataList;
    }
}
