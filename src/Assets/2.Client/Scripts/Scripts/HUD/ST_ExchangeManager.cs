using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

// The ST exchange table, read from Resources "ST_Exchange" (a JSON list of ST_Exchange).
public class ST_ExchangeManager : MonoSingleton<ST_ExchangeManager>
{
    private TextAsset table;

    public void Init()
    {
        table = Resources.Load<TextAsset>("ST_Exchange");
    }

    public List<ST_Exchange> GetExchangeList()
    {
        return JsonConvert.DeserializeObject<List<ST_Exchange>>(table.text);
    }
}
