/*
 * Unless an ExchangeScript is assigned in the Inspector, Init must run before GetExchangeList,
 * because GetExchangeList reads mgr directly. Init loads the asset named "ExchangeScript" from
 * Resources, and GetExchangeList caches and returns that asset's list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Exchangedata
{
    public int ver;
    public int id = 1;
    public int exchangeItemId = 2;
    public int NeedItemID = 3;
    public int NeedItemNum = 4;
    public int exchangeItemNum = 5;
}
public class ExchangeFightDataMgr : MonoSingleton<ExchangeFightDataMgr>
{
    [SerializeField]
    private ExchangeScript mgr;

    private List<Exchangedata> list = new List<Exchangedata>();
    public void Init()
    {
        if (mgr == null)
        {
            mgr = Resources.Load<ExchangeScript>("ExchangeScript");
        }
    }

    
    //獲取資料
    public List<Exchangedata> GetExchangeList()
    {
        list = mgr.GetData();
        return list;
    }
}
