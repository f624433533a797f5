/*
 * Serializable lottery box definition with a Clone that copies scalar fields and rebuilds the pool
 * id list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
[Serializable]
public class Lottery_box
{
    public int id;
    public LotteryBoxType box_type;
    public LotteryPayType payType;
    public HideValue amount = (HideValue)0;
    //默认奖池ID
    public List<int> boxAwardIds;

    public Lottery_box Clone()
    {
        Lottery_box box = new Lottery_box();
        box.id = id;
        box.box_type = box_type;
        box.payType = payType;
        box.amount = amount;
        // Copying through an array gives the clone its own list, so adding or removing ids on it
        // leaves the original untouched; boxAwardIds must not be null here.
        int[] temp = boxAwardIds.ToArray();
        box.boxAwardIds = new List<int>();
        box.boxAwardIds.AddRange(temp);
        return box;
    }
}
