/*
 * Picks a reward by weighted roll, where probability holds a percentage for each item of reward at
 * the same index.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TreasureReward
{
    public List<Reward> reward = new List<Reward>();
    public List<int> probability = new List<int>();

    public Reward GetReward()
    {
        int index = RandomRewardIndex();
        return reward[index];
    }

    private int RandomRewardIndex()
    {
        // Rolls 1 to 100 and walks the weights: with [50,30,20] a roll of 65 passes 50, leaves 15
        // within 30, and gives index 1. A roll above the total returns -1.
        int ran = Random.Range(1, 101);
        for (int i = 0, max = probability.Count; i < max; i++)
        {
            if (ran <= probability[i])
                return i;
            else
                ran -= probability[i];
        }
        return -1;
    }
}

[System.Serializable]
public class Reward
{
    public string rewardName;
    public int rewardId;
    public int amount;
}
