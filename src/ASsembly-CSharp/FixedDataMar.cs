using System.Collections.Generic;
using UnityEngine;

// Fixed map data (Resources "FixedDataMar"): the mutable objects of each map.
public class FixedDataMar : ScriptableObject
{
    public List<MutableObjData> mutObjDatas = new List<MutableObjData>();

    public void GetMutObjData(ref List<MutableObjData> datas)
    {
        datas = mutObjDatas;
    }
}
