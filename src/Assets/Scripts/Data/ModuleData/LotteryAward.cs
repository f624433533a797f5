/*
 * Serializable lottery prize entry; Clone returns an independent copy with the same five field
 * values.
 */
using UnityEngine;
using System;
[Serializable]
public class LotteryAward
{
    public int id;
    public int boxAwardId;
    public int hashId;
    public int amount;
    public int weight;

    public LotteryAward Clone()
    {
        return new LotteryAward
        {
            id = id,
            boxAwardId = boxAwardId,
            hashId = hashId,
            amount = amount,
            weight = weight
        };
    }
}
