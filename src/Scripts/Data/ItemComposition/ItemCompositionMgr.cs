/*
 * Holds the serialized crafting recipe list as an asset and hands out that same list.
 */
using UnityEngine;
using System.Collections.Generic;



public class ItemCompositionMgr : ScriptableObject{
    private ItemCompositionMgr mgr;

    [SerializeField]
    private List<ItemCompositonInData> datalist;

    public List<ItemCompositonInData> GetData()
    {

        return datalist;
    }
}
