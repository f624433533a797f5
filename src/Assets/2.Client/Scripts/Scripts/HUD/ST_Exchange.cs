using System;

// A row of the ST exchange table: the award id got, how many, and the ST (item 3101) it costs.
[Serializable]
public class ST_Exchange
{
    public int exchangeId;
    public int getAmount;
    public int amount;
}
