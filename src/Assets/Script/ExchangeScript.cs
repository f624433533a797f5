/*
 * Asset holding an Inspector-serialized Exchangedata list; GetData returns that same list
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExchangeScript : ScriptableObject
{

    private ExchangeScript mgr;

    [SerializeField]
    private List<Exchangedata> datalist;

    public List<Exchangedata> GetData()
    {
        return datalist;
    }
}
