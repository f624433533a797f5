/*
 * Serializable data types, of which only ExpSettings and FishingSettings hold logic: ExpSettings
 * sums per-level experience, and FishingSettings picks an AI id for an area by rod type using each
 * entry's percent odds for that rod.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ActiveLearnSkill
{
    public int levelNeed;
    public int skillId;
}

[Serializable]
public class AIPairOdds
{
    public int aiId;
    public List<int> odds = new List<int>();
}

public class EvolveGroup
{
    public int groupId;
    public List<int> data = new List<int>();
}

[Serializable]
public class ExpSettings
{
    public ExpRare expRare = ExpRare.A;
    public List<int> data = new List<int>();

    public int GetExp(int fromLv, int toLv)
    {
        if (fromLv >= toLv)
        {
            Debug.LogWarning("[Error] toLv must bigger than fromLv, fromLv = " + fromLv + ", toLv = " + toLv);
            return 0;
        }
        int result = 0;
        // Adds data[i - 1] for each level i from fromLv up to toLv - 1, so fromLv 3, toLv 5 sums
        // data[2] and data[3].
        for (int i = fromLv; i < toLv; i++)
        {
            result += data[i - 1];
        }
        return result;
    }
}

[Serializable]
public class FishingSettings  
{
    public int areaId;
    public List<AIPairOdds> setttings = new List<AIPairOdds>();

    public int GetAIId(FishingPole.Enums type)
    {
        int idx = 0;
        switch(type)
        {
            case FishingPole.Enums.Shabby:
                idx = 0;
                break;
            case FishingPole.Enums.Nice:
                idx = 1;
                break;
            case FishingPole.Enums.Best:
                idx = 2;
                break;
        }
        float odds = UnityEngine.Random.value;
        float sum = 0f;
        // Walks entries last to first, adding percents; e.g. odds 30 then 70 for this rod means a
        // roll under 0.7 gives the last entry, else the first. Totals under 100 leave rolls that
        // return -1.
        for (int i = setttings.Count - 1; i >= 0; i--)
        {
            AIPairOdds set = setttings[i];
            sum += 0.01f * set.odds[idx];
            if (odds < sum)
            {
                return set.aiId;
            }
        }
        return -1;
    }
}
