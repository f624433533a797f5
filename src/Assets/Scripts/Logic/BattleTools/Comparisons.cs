/// <summary>
/// Comparison methods for list sorts, each returning a negative value when x should come earlier.
/// Most order records ascending by a single key such as hashId, and SortMission uses a three-level
/// key. The two action comparers decide turn order: a larger MainAction value goes first. Among
/// skill actions, a priority skill goes before the rest, and so does, for BattleAction only, a unit
/// whose firstAttack is 1. Inside each of those groups, the faster actor goes first.
/// </summary>
public static class Comparisons
{
    public static int SortFruitLandData(FruitLandData x, FruitLandData y)
    {
        return x.hashId.CompareTo(y.hashId);
    }

    public static int SortPokemonData(PokemonData x, PokemonData y)
    {
        return x.hashId.CompareTo(y.hashId);
    }

    public static int SortSkillDataInDB(SkillDataInDB x, SkillDataInDB y)
    {
        return x.hashId.CompareTo(y.hashId);
    }

    public static int SortItemData(ItemData x, ItemData y)
    {
        return x.hashId.CompareTo(y.hashId);
    }

    public static int SortSkillData(SkillData x, SkillData y)
    {
        return x.hashId.CompareTo(y.hashId);
    }

    public static int HashIdSortPkmDB(PokemonDataInDB x, PokemonDataInDB y)
    {
        return x.hashId.CompareTo(y.hashId);
    }
    /// <summary>
    /// Orders by the evolved field ascending, using that field's own CompareTo.
    /// </summary>
    public static int EvolveSortPkmDB(PokemonDataInDB x, PokemonDataInDB y)
    {
        return x.evolved.CompareTo(y.evolved);
    }

    public static int SortMission(Mission x, Mission y)
    {
        // Missions are grouped first by main type, in ascending enum order.
        int xMainType = (int)x.mainType;
        int yMainType = (int)y.mainType;

        if (xMainType != yMainType)
        {
            return xMainType.CompareTo(yMainType);
        }

        if (x.state == y.state)
        {
            return x.hashId.CompareTo(y.hashId);
        }
        else
        {
            // Negated so that a higher state sorts earlier within the same main type; equal states
            // fall back to ascending hashId.
            return -x.state.CompareTo(y.state);
        }
    }

    public static int SortBattlePkm(BattlePkm x, BattlePkm y)
    {
        // Orders units by bag index, so a team sorts back into bag order.
        return x.inBagIndex.CompareTo(y.inBagIndex);
    }

    /// <summary>
    /// 排序lAction,让动作优先级>速度优先级
    /// </summary>
    public static int SortLBattleAction(LBattleAction x, LBattleAction y)
    {
        int xMainAction = (int)x.mainAction;
        int yMainAction = (int)y.mainAction;

        // A larger MainAction value sorts first, because returning 1 places x after y. Example:
        // with x at 1 and y at 3, x comes after y.
        if (xMainAction < yMainAction)
        {
            return 1;
        }
        else if (xMainAction == yMainAction)
        {
            // Both actions share a main action here, so checking x alone tells whether both are
            // skills.
            if (x.mainAction == MainAction.Skill)
            {
                // Any missing actioner, unit or skill record skips the speed checks and ends in a
                // tie.
                if (x.actioner != null && y.actioner != null)
                {
                    LBattlePkm xPkm = x.actioner.LGetBattlePkm();
                    LBattlePkm yPkm = y.actioner.LGetBattlePkm();
                    if (xPkm != null && yPkm != null)
                    {
                        SkillDataMgr skDataMgr = SkillDataMgr.Instance;
                        SkillDataInDB xSk = skDataMgr.GetData(x.skillId);
                        SkillDataInDB ySk = skDataMgr.GetData(y.skillId);
                        if (xSk != null && ySk != null)
                        {
                            // A priority skill (actionAtFirst) beats a non-priority one whatever
                            // the speeds; speed only decides between two actions of the same kind.
                            if (xSk.actionAtFirst)
                            {
                                if (ySk.actionAtFirst) //双方都是先制技
                                {
                                    //比速度
                                    xMainAction = xPkm.speed;
                                    yMainAction = yPkm.speed;
                                    // Higher speed sorts first. Example: speeds 80 for x and 100
                                    // for y return 1, so the faster y acts before x.
                                    if (xMainAction < yMainAction)
                                    {
                                        return 1;
                                    }
                                    else if (xMainAction > yMainAction)
                                    {
                                        return -1;
                                    }
                                }
                                else //只有自己是先制技
                                {
                                    return -1;
                                }
                            }
                            else
                            {
                                if (ySk.actionAtFirst) //只有对手是先制技
                                {
                                    return 1;
                                }
                                else //双方都不是
                                {
                                    //比速度
                                    xMainAction = xPkm.speed;
                                    yMainAction = yPkm.speed;
                                    if (xMainAction < yMainAction)
                                    {
                                        return 1;
                                    }
                                    else if (xMainAction > yMainAction)
                                    {
                                        return -1;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Equal speeds, same-kind non-skill actions and missing data all compare as equal, so
            // their relative order depends on the sort used.
            return 0;
        }
        else
        {
            // x has the larger MainAction, so it goes first.
            return -1;
        }
    }

    /// <summary>
    /// 排序Action,让动作优先级>速度优先级
    /// </summary>
    public static int SortBattleAction(BattleAction x, BattleAction y)
    {
        int xMainAction = (int) x.mainAction;
        int yMainAction = (int) y.mainAction;

        if (xMainAction < yMainAction)
        {
            return 1;
        }
        else if (xMainAction == yMainAction)
        {
            if (x.mainAction == MainAction.Skill)
            {
                if (x.actioner != null && y.actioner != null)
                {
                    BattlePkm xPkm = x.actioner.GetBattlePkm();
                    BattlePkm yPkm = y.actioner.GetBattlePkm();
                    if (xPkm != null && yPkm != null)
                    {
                        SkillDataMgr skDataMgr = SkillDataMgr.Instance;
                        SkillDataInDB xSk = skDataMgr.GetData(x.skillId);
                        SkillDataInDB ySk = skDataMgr.GetData(y.skillId);
                        if (xSk != null && ySk != null)
                        {
                            // Besides the skill flag, a firstAttack value of exactly 1 on the
                            // acting unit also counts as priority; this is the only rule that
                            // differs from SortLBattleAction.
                            if (xSk.actionAtFirst || xPkm.firstAttack == 1)
                            {
                                if (ySk.actionAtFirst || yPkm.firstAttack == 1) //双方都是先制技
                                {
                                    //比速度
                                    xMainAction = xPkm.speed;
                                    yMainAction = yPkm.speed;
                                    if (xMainAction < yMainAction)
                                    {
                                        return 1;
                                    }
                                    else if (xMainAction > yMainAction)
                                    {
                                        return -1;
                                    }
                                }
                                else //只有自己是先制技
                                {
                                    return -1;
                                }
                            }
                            else
                            {
                                if (ySk.actionAtFirst  || yPkm.firstAttack == 1) //只有对手是先制技
                                {
                                    return 1;
                                }
                                else //双方都不是
                                {
                                    //比速度
                                    xMainAction = xPkm.speed;
                                    yMainAction = yPkm.speed;
                                    if (xMainAction < yMainAction)
                                    {
                                        return 1;
                                    }
                                    else if (xMainAction > yMainAction)
                                    {
                                        return -1;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Ties and missing data compare as equal, as in SortLBattleAction.
            return 0;
        }
        else
        {
            return -1;
        }
    }
}
