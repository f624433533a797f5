/*
 * Holds one area's spawn table and uses it to pick wild AI ids, rare-spawn odds, runaway chance
 * and immunities, and turns a timestamp string into a weekday for MapManager. aiSettings,
 * areaTypes and aiSettingsWeight are read as parallel lists with shared indexes. The last
 * dateCount entries form a reserved tail: GetPokemonAIId only draws from the entries before it,
 * while GetRareElvesAppearProbability and GetRareElvPkmId read from the tail. SetImmune adds to
 * the serialized abnormalStateList and returns that same list, so results build up across calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

[Serializable]
public class PokemonAreaSettings 
{
    public int areaId;
    public float odds;
    public List<int> aiSettings = new List<int>();
    public List<int>  areaTypes = new List<int>();
    /// <summary>
    /// Only its count and first element are read: the count sets the size of the reserved tail, and
    /// the first element is the week GetAssetsWeek reports.
    /// </summary>
    public List<int>  dateOfEmergence;
    public List<int> aiSettingsWeight = new List<int>();
    [Range(0, 1)]
    public List<float> runawayProbability;//逃走率
    public List<AbnormalState> abnormalStateList =new List<AbnormalState>();
    public List<RareElfImmuneState> elveCharacteristic; //异常抗性

    private float m_Probability;
    private int m_GetWeek;
    private GameData m_GameDate;

    public int dateCount
    {
        get
        {
            return dateOfEmergence.Count;
        }
    }

    /// <summary>
    /// Checks the area type at the last index of aiSettings against areaType and returns the last
    /// AI id on a match, -1 otherwise.
    /// </summary>
    public int GetRareElvPkmId(int areaType = -100)
    {
        int size = areaTypes[aiSettings.Count - 1];

        if (size == areaType)
        return aiSettings[aiSettings.Count - 1];

        return -1;
    }

    public int GetFightSceneType()
    {   
        return areaTypes[areaTypes.Count - 1];
    }

    public float GetRareElvesAppearProbability()
    {
        // Reads the weight at index Count - dateCount, the first tail entry; with 5 weights and 2
        // dates that is index 3.
        if (dateCount > 0)
            return aiSettingsWeight[aiSettingsWeight.Count - dateCount];

        return 0;
    }

    public int GetAssetsWeek()
    {
        if (dateOfEmergence.Count > 0) return dateOfEmergence[0];
        return 0;
    }

    /// <summary>
    /// Drops the first two characters, reads the rest as a millisecond timestamp, and stores its
    /// weekday in m_GetWeek and MapManager.Instance.date; an empty string changes nothing.
    /// </summary>
    public void GetStampTime(string str)
    {
        if (str != string.Empty)
        {
            string strTime = str.Substring(2);
            m_GetWeek = Convert.ToInt32(TimeToChange(ToChangeType.Week, strTime));
            MapManager.Instance.date = m_GetWeek;
        }
    }
    private int TimeToChange(ToChangeType type,string time)
    {
        int week = 0;

        switch (type)
        {
            case ToChangeType.Week:
                // Zeller's congruence: c and y are the century and two-digit year from the yyyy
                // text, and the else branch turns January and February into months 13 and 14 of
                // the previous year.
                string[] str = StampToDateTime(time).ToString("yyyy/MM/dd").Split('/');
                int c = Convert.ToInt32(str[0].Substring(0, 2));
                int y = Convert.ToInt32(str[0].Substring(2, 2));
                int m = Convert.ToInt32(str[1]);
                int d = Convert.ToInt32(str[2]);

                if (m >= 3 && m <= 14)
                {

                } 
                else
                {
                    y--;
                    m += 12;
                }
                // Once reduced mod 7, 0 is Sunday; the -2c term can make the sum negative, and
                // that case returns its absolute value without the mod.
                week = y + y / 4 + c / 4 - 2 * c + 26 * (m + 1) / 10 + d - 1;

                if (week < 0)
                {
                    return week = Mathf.Abs(week);
                }
                else
                {
                    return week = week % 7;
                }

            default:
                break;
        }
        return week;
    }
    private DateTime StampToDateTime(string timeStamp)
    {
        DateTime dateTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // Four appended zeros multiply by 10,000, turning milliseconds into 100-nanosecond ticks:
        // a stamp of 1500 becomes 15,000,000 ticks, 1.5 seconds.
        long m_timeStamp = long.Parse(timeStamp + "0000");
        TimeSpan toNow = new TimeSpan(m_timeStamp);
        return dateTime.Add(toNow);
    }

    public float ElvesRunWayRate(int truns)
    {
        // With base 0.1, step 0.05 and truns 3 the rate is 0.1 + 0.05 * 2 = 0.2, rounded to two
        // decimals through the f2 string; a base of 1 or more returns exactly 1.
        m_Probability = runawayProbability[0];
        if (m_Probability < 1 && runawayProbability.Count > 0)
        {
            m_Probability = float.Parse((m_Probability + runawayProbability[1] * (truns - 1)).ToString("f2"));
        }
        else if (m_Probability >= 1)
        {
            m_Probability = 1;
        }
        return m_Probability;
    }

    /// <summary>
    /// None and concrete immunities pass through unchanged; RandomState picks an element of
    /// elveCharacteristic from index 1 to the last, because integer Random.Range excludes its upper
    /// bound.
    /// </summary>
    public RareElfImmuneState GetElvesCharacteristic(RareElfImmuneState state)
    {
        switch (state)
        {
            case RareElfImmuneState.None:
            case RareElfImmuneState.ImmuneSleep:
            case RareElfImmuneState.ImmuneBound:
            case RareElfImmuneState.ImmunePoisoning:
            case RareElfImmuneState.ImmuneBurn:
            case RareElfImmuneState.ImmunePalsy:
            case RareElfImmuneState.ImmuneFrozen:
            case RareElfImmuneState.ImmuneChaos:
            case RareElfImmuneState.ImmuneAfraid:
                return state;
            case RareElfImmuneState.RandomState:
                return elveCharacteristic[UnityEngine.Random.Range(1, elveCharacteristic.Count - 0)];
            default:
                break;
        }
        return RareElfImmuneState.None;
    }

    private List<AbnormalState> AddToList(AbnormalState state)
    {
        if (!abnormalStateList.Contains(state))
        {
            abnormalStateList.Add(state);
        }
        return abnormalStateList;
    }

    private List<AbnormalState> GetAbnEnmuList()
    {
        List<AbnormalState> abnListTmp = new List<AbnormalState>();
        // RandomState entries roll a new value on every call, and the first entry that resolves to
        // None makes the whole result null.
        for (int i = 0; i < elveCharacteristic.Count; i++)
        {
            RareElfImmuneState tmpState = GetElvesCharacteristic(elveCharacteristic[i]);
            if ((int)tmpState == 0)
            {
                return null;
            }
            switch (tmpState)
            {
                case RareElfImmuneState.ImmuneSleep:
                    // After the first match abnListTmp is the abnormalStateList field itself; only
                    // when nothing matches is a new empty list returned.
                    abnListTmp = AddToList(AbnormalState.Sleep);
                    break;
                case RareElfImmuneState.ImmuneBound:
                    abnListTmp = AddToList(AbnormalState.None); // not use.
                    break;
                case RareElfImmuneState.ImmunePoisoning:
                    abnListTmp = AddToList(AbnormalState.Poisoning);
                    break;
                case RareElfImmuneState.ImmuneBurn:
                    abnListTmp = AddToList(AbnormalState.Burn);
                    break;
                case RareElfImmuneState.ImmunePalsy:
                    abnListTmp = AddToList(AbnormalState.Palsy);
                    break;
                case RareElfImmuneState.ImmuneFrozen:
                    abnListTmp = AddToList(AbnormalState.Frozen);
                    break;
                case RareElfImmuneState.ImmuneChaos:
                    abnListTmp = AddToList(AbnormalState.Chaos);
                    break;
                case RareElfImmuneState.ImmuneAfraid:
                    abnListTmp = AddToList(AbnormalState.Afraid);
                    break;
                default:
                    break;
            }
        }
        return abnListTmp;
    }
  
    public List<AbnormalState> SetImmune()
    {
        return GetAbnEnmuList();
    }

    public float GetOddsInArea()
    {
        return odds;
    }

    public int GetPokemonAIId(int areaType = -100)
    {
        // Only entries before the reserved tail are candidates: with 6 AI ids and 2 dates, indexes
        // 0 to 3.
        int length = aiSettings.Count - dateCount;
        if (length <= 0)
            return -1;

        // Without an area type the pick is uniform and the weights are ignored.
        if (areaType == -100)  // 默认返回
        return aiSettings[UnityEngine.Random.Range(0, length)];

        length = aiSettings.Count - dateCount;
        List<int> ais = new List<int>();
        List<int> weights = new List<int>();

        for (int i = 0; i < length; i++)
        {
            int type = areaTypes[i];

            if (type == areaType)
            {
                ais.Add(aiSettings[i]);
                weights.Add(aiSettingsWeight[i]);
            }
        }
        length = ais.Count;

        if (length == 0)
            return -1;

        // WeightPM returns the chosen AI id, not its position.
        int index = WeightPM(ais, weights);

        return index;
    }

    public int GetMaxLvInArea()
    {
        int result = 0;
        PokemonMgr mgr = PokemonMgr.Instance;
        // Scans every AI id, tail included; ids without AI settings are skipped, giving 0 when
        // none resolve.
        for (int i = 0, size = aiSettings.Count; i < size; i++)
        {
            PokemonAISettings settings = mgr.GetPokemonAISettings(aiSettings[i]);

            if (settings != null)
            {
                int lv = settings.GetMaxLv();
                if (result < lv)
                    result = lv;
            }
        }

        return result;
    }

    private int WeightPM(List<int> aiSi, List<int> aiSiWeight)
    {
        int totalLength = 0;
        for (int i = 0; i < aiSiWeight.Count; i++)
        {
            totalLength += aiSiWeight[i];
        }

        int weightIndex = Mathf.CeilToInt(UnityEngine.Random.value * totalLength);

        int result = 0;
        // Walks down from the last weight, subtracting each from the total, and stops at the first
        // index whose remaining total is below weightIndex: with weights 2, 3, 5 and weightIndex 4
        // the totals are 5 then 2, so index 1 wins. weightIndex ranges 0 to the total, and 0 never
        // breaks, leaving index 0.
        for (int i = aiSiWeight.Count - 1; i >= 0; i--)
        {
            totalLength -= aiSiWeight[i];
            if (totalLength < weightIndex)
            {
                result = i;
                break;
            }
        }
        return aiSi[result];
    }
}
