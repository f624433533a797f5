/*
 * Serialized feeding config, holding creature feed rows and fruit rows. It answers whether a
 * creature can be fed, what a fruit costs and how much experience a fruit gives a given creature.
 * All lookups are linear scans that return the first match or a default value.
 */
using UnityEngine;
using System.Collections.Generic;
public class PokemonFeedDataMgr : ScriptableObject
{
    [SerializeField]
    List<PokemonFeedData> pkfeeddata = new List<PokemonFeedData>();
    [SerializeField]
    List<FruitData> fruitdata = new List<FruitData>();

    /// <summary>
    /// 传说精灵是否可以投食
    /// </summary>
    /// <param name="id">精灵的hashid</param>
    /// <returns></returns>
    public bool CanFeed(int id)
    {
        // Looked up once, outside the loop. The result is true only when a SuperEvolution entry
        // exists, its isOpen is 1, and id appears as a pkid. An empty list gives false.
        SuperEvolution se = SuperEvolutionDataManager.Instance.GetSuperEvolution(id);
        for (int i = 0, maxi = pkfeeddata.Count; i < maxi; i++)
        {
            if (se != null && se.isOpen == 1 && id == pkfeeddata[i].pkid)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 水果的费用
    /// </summary>
    /// <param name="id">水果的数据id</param>
    /// <returns></returns>
    public int FruitCost(int id)
    {
        // Returns the cost of the first row with a matching fid. An unknown id gives 0.
        for (int i = 0, maxi = fruitdata.Count; i < maxi; i++)
        {
            if (id == fruitdata[i].fid)
            {
                return fruitdata[i].cost;
            }
        }
        return 0;
    }

    /// <summary>
    /// 水果加的经验
    /// </summary>
    /// <param name="id">水果的数据id</param>
    /// <param name="pkid">传说精灵的id</param>
    /// <returns></returns>
    public FeedExpData FruitAddExp(int id, int pkid)
    {
        FeedExpData fed = new FeedExpData();
        // Checks every row with the matching pkid. In each row, fruitid, feedexp and fruitkey are
        // parallel lists indexed by j. If nothing matches, a new FeedExpData with default values
        // is returned.
        for (int i = 0, maxi = pkfeeddata.Count; i < maxi; i++)
        {
            if (pkfeeddata[i].pkid == pkid)
            {
                for (int j = 0, maxj = pkfeeddata[i].fruitid.Count; j < maxj; j++)
                {
                    if (pkfeeddata[i].fruitid[j] == id)
                    {
                        fed.addExp = pkfeeddata[i].feedexp[j];
                        fed.fruitKey = pkfeeddata[i].fruitkey[j];
                        return fed;
                    }
                }
            }
        }       
        return fed;
    }
}
