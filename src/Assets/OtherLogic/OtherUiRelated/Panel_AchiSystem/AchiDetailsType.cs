// What an achievement counts.
public enum AchiDetailsType
{
    /// <summary>
    /// There are no explicit values, so pmNum is 0 and each later name counts up by one, ending
    /// with FruitPkm at 20.
    /// </summary>
    pmNum, parNum, high, super, ultra, level, fullLevel, evolutionNum, npc, badgeNum, temporal, PkmBrawl, mainMission,
    branchMission, pmFish, pmFishEvo, pmFishSuper, box, Fruittrees, TreeSeeds, FruitPkm
}
