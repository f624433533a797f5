/*
 * Holds the battle tuning tables, loaded as a ScriptableObject asset, and computes values from
 * them: type-effectiveness factors, rank lookups for ability, accuracy and critical odds, capture
 * odds, a running run-away value and per-hit damage. Instance loads the asset from Resources on
 * first use, and Init must run after BADS is filled and before GetBADS is called. Damage is built
 * in stages: skill power is raised by buffs, global attribute scale and skill-specific rules, then
 * fed into a base formula. The result is then scaled by critical, same-attribute bonus,
 * effectiveness, a random roll, atk/def scales, skill-specific damage rules and attribute append
 * factors. Parallel method sets exist for BattlePkm and LBattlePkm and share the base formula and
 * several scale steps, while capture and run-away counters are static and cleared by DataRest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class BattleDataMgr : ScriptableObject
{
    /// <summary>
    /// These skill ids are compared against skill.hashId in the damage switches to select
    /// skill-specific rules; Skill_1228 is also passed to IsInBuffs as a buff id.
    /// </summary>
    private const int SKILL_1014 = 1014;
    private const int SKILL_1062 = 1062;
    private const int SKILL_1078 = 1078;
    private const int SKILL_1020 = 1020;
    private const int SKILL_1142 = 1142;
    private const int SKILL_1154 = 1154;
    private const int SKILL_1156 = 1156;
    private const int SKILL_1158 = 1158;
    private const int SKILL_1173 = 1173;
    private const int SKILL_1176 = 1176;
    private const int SKILL_1227 = 1227;
    private const int Skill_1228 = 1228;
    private const int Skill_1241 = 1241;
    private const int Skill_1235 = 1235;
    private const int Skill_1239 = 1239;
    private const int Skill_1246 = 1246;
    private const int Skill_1232 = 1232;
    private const int Skill_1249 = 1249;
    private const int Skill_1255 = 1255;
    private const int Skill_1256 = 1256;
    private const int Skill_1259 = 1259;
    private const int Skill_1265 = 1265;
    private const int Skill_1266 = 1266;
    private const int Skill_1270 = 1270;
    /// <summary>
    /// Cached asset; stays null until Instance is first read.
    /// </summary>
    private static BattleDataMgr _instance = null;
    public bool sjWait;

    public static BattleDataMgr Instance
    {
        get
        {
            // Resources.Load returns null when no asset of this name exists under a Resources
            // folder, and in that case every later read of Instance tries loading again.
            if (_instance == null)
            {
                _instance = Resources.Load<BattleDataMgr>("BattleDataMgr");
            }

            return _instance;
        }
    }

    public static float xScale;//X轴方向比例
    public static float yScale;//Y轴方向比例

    /// <summary>
    /// Flat list of 100 effectiveness factors that Init copies into the matrix; fewer than 100
    /// entries makes the list indexer in Init throw.
    /// </summary>
    public List<float> BADS = new List<float>();//读取 属性表 伤害系数

    /// <summary>
    /// 10 by 10 matrix indexed [defender attribute - 1, attacker attribute - 1]; it is null until
    /// Init runs.
    /// </summary>
    private float[,] _BADS;
    /// <summary>
    /// Rank-to-multiplier pairs searched front to back by GetAbilityScale and LGetAbilityScale; the
    /// first pair with a matching rank wins.
    /// </summary>
    public List<RankPairScale> abRanks = new List<RankPairScale>();
    /// <summary>
    /// Rank-to-odds pairs used by GetDexterityOdds, searched linearly the same way.
    /// </summary>
    public List<RankPairOdds> dexRanks = new List<RankPairOdds>();
    /// <summary>
    /// Rank-to-odds pairs used by GetCriticalOdds; the critical steps look up ranks 0 to 6.
    /// </summary>
    public List<RankPairOdds> criRanks = new List<RankPairOdds>();
    public bool nextTrunDmg;
    public  List<string> waitSJSkill= new List<string>() { "skillfx1235", "skillfx1239", "skillfx1244","skillfx1250" };
    #region 捕获机率计算




    //整型的捕获机率公式的百分比数值转换的浮点数值
    public List<Vector2> range = new List<Vector2>();

    /// <summary>
    /// Counts CaculateCaptureOdds calls since the last DataRest; the capture helpers receive it as
    /// the throw count, and a value of exactly 1 enables the first-throw factor.
    /// </summary>
    private static int m_PkmBallUserNum ;
    /// <summary>
    /// Raised by EveryTrunsValuesAdd for each matching value entry when isUser is true, and
    /// compared with or multiplied by the cap table depending on mode.
    /// </summary>
    private static int m_BalluseNum ;
    /// <summary>
    /// Length of the current run of throws with the same ball type in TargetRunWayRate; it restarts
    /// when the type changes.
    /// </summary>
    private static int m_BallRunWayNum ;
    /// <summary>
    /// Accumulated run-away value that TargetRunWayRate adds to on each matching throw.
    /// </summary>
    public static float  runAWayNum;
    /// <summary>
    /// Ball type from the previous TargetRunWayRate call; it is 0 after DataRest, which cannot
    /// cause a wrong reset because the streak counter is also 0 then.
    /// </summary>
    private static int m_BallType;

    /// <summary>
    /// Integer percentages. Ball rates are indexed by ball type, rarity by rare + 3, and the level
    /// and HP brackets by 8 + bracket index, as laid out in CaculateCaptureOdds.
    /// </summary>
    public List<int> captureOdds = new List<int>();//读取 捕获机率表
    /// <summary>
    /// Entries are matched by index against (int)ball.type, and the factor in values multiplies the
    /// odds on the first throw.
    /// </summary>
    public List<TrunsPairValues> firstTrunsParamList = new List<TrunsPairValues>();//读取 第几回合捕获机率表
    public List<SpecialBallParam> trunsAddNum = new List<SpecialBallParam>();//读取 每回合捕获机率表
    public List<SpecialBallParam> useTrunsMax = new List<SpecialBallParam>();//读取 每回合捕获机率上限表
    public List<SpecialBallParam> useAddNum = new List<SpecialBallParam>();//读取 使用此ball时捕获机率增加表
    public List<SpecialBallParam> useNumMax = new List<SpecialBallParam>();//读取 使用此ball时捕获机率上限表
    /// <summary>
    /// For each ball type, the rarities that qualify for the addParam bonus in GradeParaHandle.
    /// </summary>
    public List<RareGrade> gradeList = new List<RareGrade>();//读取 RARE等级表
    public List<SpecialBallParam> addParam = new List<SpecialBallParam>();//读取 RARE相关捕获机率加成表
    /// <summary>
    /// Per-ball factor applied to the number of UltraRare entries in the player's collection in
    /// SuperAboutAdd.
    /// </summary>
    public List<SpecialBallParam> superAdd = new List<SpecialBallParam>();//读取 ULTRARARE相关捕获机率加成表
    /// <summary>
    /// Per-ball run-away percentages; each throw of the same type in a row adds a larger multiple.
    /// </summary>
    public List<TrunsPairValues> runWayList = new List<TrunsPairValues>();//读取 捕获ball 逃跑机率表
 

    /// <summary>
    /// Clears every static capture and run-away counter; because they are static, they otherwise
    /// keep growing across calls on any instance.
    /// </summary>
    public static void DataRest()
    {
        m_PkmBallUserNum = 0;
        m_BalluseNum = 0;
        m_BallRunWayNum = 0;
        runAWayNum = 0;
        m_BallType = 0;
    }
    #endregion

    #region 属性伤害计算

    public void Init()
    {
        // Attributes 1 to 10 map to indices 0 to 9.
        _BADS = new float[10, 10];
        // i walks BADS in order while x is the outer loop, so each block of ten entries belongs to
        // one attacker attribute; for example, attacker 3 against defender 5 reads BADS[24].
        for (int i = 0, x = 0, xmax = 10; x < xmax; ++x)
        {
            for (int y = 0, ymax = 10; y < ymax; ++y, ++i)
                _BADS[y, x] = BADS[i];
        }
    }

    public float GetBADS(int atk, int def)
    {
        // Any attribute outside 1 to 10, such as 0 or 11, is treated as neutral with factor 1;
        // in-range calls need Init to have run first.
        if (atk < 1 || atk > 10 || def < 1 || def > 10)
        {
            return 1;
        }
        return _BADS[def - 1, atk - 1];//得到受击者属性的数据
    }
    /// <summary>
    ///  获得能力等级倍率值
    /// </summary>
    /// <param name="rank">能力等级</param>
    /// <param name="left">左队 or 右队</param>
    /// <returns>能力等级加成倍率</returns>
    public float GetAbilityScale(int rank, bool left)
    {
        // The left team clamps to -6..4 and the right team to -4..6, so rank 5 becomes 4 on the
        // left but stays 5 on the right.
        int r = Mathf.Clamp(rank, left ? -6 : -4, left ? 4 : 6);
        for (int i = 0, imax = abRanks.Count; i < imax; ++i)
        {
            RankPairScale pair = abRanks[i];
            if (pair.rank == r)
                return pair.scale;
        }
        // This is reached when no pair matches the clamped rank, for example when the table is
        // empty, and it falls back to a neutral 1.
        Debug.LogWarning("[Error] 你貌似忘記了導入能力等級表");
        return 1f;
    }
    /// <summary>
    /// color头部
    /// </summary>
    /// <param name="rank"></param>
    /// <returns></returns>
    public float LGetAbilityScale(int rank)
    {
        // Same lookup as the left-team branch of GetAbilityScale, with the range fixed at -6..4.
        int r = Mathf.Clamp(rank, -6, 4);
        for (int i = 0, imax = abRanks.Count; i < imax; ++i)
        {
            RankPairScale pair = abRanks[i];
            if (pair.rank == r)
                return pair.scale;
        }
        Debug.LogWarning("[Error] 你貌似忘記了導入能力等級表");
        return 1f;
    }


    /// <summary>
    /// 得到命中率百分比
    /// </summary>
    /// <param name="rank"></param>
    /// <returns></returns>
    public float GetDexterityOdds(int rank)
    {
        // Ranks are clamped to 1..10, and a missing entry falls back to 1.
        int r = Mathf.Clamp(rank, 1, 10);
        for (int i = 0, imax = dexRanks.Count; i < imax; ++i)
        {
            RankPairOdds pair = dexRanks[i];
            if (pair.rank == r)
                return pair.odds;
        }
        Debug.LogWarning("[Error] 你貌似忘記了導入能力等級表");
        return 1f;
    }
    /// <summary>
    /// 得到会心几率
    /// </summary>
    /// <param name="rank"></param>
    /// <returns></returns>
    public float GetCriticalOdds(int rank)
    {
        // Ranks are clamped to 0..7; when no pair matches, the fallback is 0.06 rather than 1.
        int r = Mathf.Clamp(rank, 0, 7);
        for (int i = 0, imax = criRanks.Count; i < imax; ++i)
        {
            RankPairOdds pair = criRanks[i];
            if (pair.rank == r)
                return pair.odds;
        }
        Debug.LogWarning("[Error] 你貌似忘記了導入能力等級表");
        return 0.06f;
    }
    #endregion

    #region 捕获机率计算

    /// <summary>
    /// 捕获成功算法，根据球类型计算 (球的捕获机率)*（Rare等级）*（Lv段）*（HP比例）
    /// </summary>
    /// <param name="ball"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    public float CaculateCaptureOdds(PokemonBall ball, BattlePkm target)
    {
        // odds starts at 0, so any ball type not listed below other than Diamond ends at 0 after
        // every multiplier. The rarity factor that follows reads captureOdds[rare + 3] as a
        // percent.
        float odds = 0; 
        // The counter rises before the switch, so Diamond throws count too.
        m_PkmBallUserNum++;//记录使用ball的次数
        //--------------球类加成----------------
        switch (ball.type)
        {
            case PokemonBall.Enums.Dream:
            case PokemonBall.Enums.Rainbow:
            case PokemonBall.Enums.Eternal:
            case PokemonBall.Enums.Fate:
            case PokemonBall.Enums.Hunt:
            case PokemonBall.Enums.Overawe:
            case PokemonBall.Enums.Normal:
            case PokemonBall.Enums.Good:
            case PokemonBall.Enums.High:
                // Table values are integer percents; for example, 40 becomes 0.4.
                odds += captureOdds[(int)ball.type] * 0.01f; // 基础捕获球的捕获机率转换成小数
                break;
            case PokemonBall.Enums.Diamond:
                // Diamond returns 1 at once and skips the rarity, level and HP factors.
                return 1f;
        }
        //---------------等级加成---------------
        odds *= captureOdds[(int)target.rare + 3] * 0.01f; //稀有度把整数的百分比数值转换成小数
        //------------HP比例加成--------------
        float healthRate = target.GetHealthRate();
        //------------Lv段加成------------------
        int lv = target.level;
        // Only range[0..4] are level brackets, rounded and half-open [lower, upper). The first
        // match multiplies by captureOdds[8..12], and a level outside every bracket leaves odds
        // unchanged.
        for (int i = 0, imax = 5; i < imax; ++i)
        {
            Vector2 lvp = range[i];
            int lowerLV = Mathf.RoundToInt(lvp.x);
            int upperLV = Mathf.RoundToInt(lvp.y);
            if (lv >= lowerLV && lv < upperLV)
            {
                odds *= captureOdds[8 + i] * 0.01f;
                break;
            }
        }
        // range[5..8] hold HP percents compared with healthRate as a fraction, using
        // captureOdds[13..16]; a rate equal to a bracket's upper bound falls outside that bracket.
        for (int i = 5, imax = 9; i < imax; ++i)
        {
            Vector2 hpp = range[i];
            if (healthRate >= hpp.x * 0.01f && healthRate < hpp.y * 0.01f)
            {
                odds *= captureOdds[8 + i] * 0.01f;
                break;
            }
        }
        // Example: ball 40, rarity 50, level 100 and HP 150 give 0.4 × 0.5 × 1.0 × 1.5 = 0.3.
        return odds;
    }

    /// <summary>
    /// Every helper receives the original captureOdd and the same throw count, so their results are
    /// summed rather than compounded.
    /// </summary>
    private int GetOddSum(PokemonBall ball, BattlePkm target, int captureOdd)
    {
        //捕获机率改变
        int firstCaptureOdd = CaptureOddsChange(ball, captureOdd, m_PkmBallUserNum);
        //每回合捕获机率上升
        int everyTrunsAdd = (int)EveryTrunsValuesAdd(useAddNum, useNumMax, ball, m_PkmBallUserNum, true);
        //使用此球每回合捕获机率上升
        int useOddsAdd = (int)EveryTrunsValuesAdd(useAddNum, useNumMax, ball, m_PkmBallUserNum, true);
        //RARE等级处理求对应的扩大比率，返回一个对应值，再乘于扩大比率
        int gradeParaHandle = GradeParaHandle(ball, m_PkmBallUserNum, target, captureOdd);
        //Ultra稀有度球类的捕获机率加成
        int superAboutAdd = SuperAboutAdd(ball, captureOdd);

        // SuperAboutAdd already includes captureOdd for a matching ball, so the sum can hold the
        // base value more than once.
        captureOdd = firstCaptureOdd + everyTrunsAdd + useOddsAdd + gradeParaHandle + superAboutAdd;

        return captureOdd;
    }
    /// <summary>
    /// 1.捕获机率改变
    /// </summary>
    /// <param name="ball"></param>
    /// <param name="captureOdd">捕获机率值</param>
    /// <param name="userNUm">使用次数</param>
    /// <returns></returns>
    private int CaptureOddsChange(PokemonBall ball, int captureOdd, int userNUm)
    {
        // Applies only on the first throw since the last DataRest. Each matching entry multiplies
        // again and truncates; for example, a factor of 1.5 on 30 gives 45.
        if (userNUm == 1)
        {
            for (int i = 0; i < firstTrunsParamList.Count; i++)
            {
                if (firstTrunsParamList[i].index == (int)ball.type)
                {
                    captureOdd = (int)(firstTrunsParamList[i].values * captureOdd);
                }
            }
        }

        return captureOdd;
    }
    /// <summary>
    /// 2.每回合捕获机率上升
    /// </summary>
    /// <param name="ball"></param>
    /// <param name="truns">回合次数</param>
    /// <param name="captureOdd">捕获机率值</param>
    /// <returns></returns>
    private int EveryTrunsAdd(PokemonBall ball, int truns, int captureOdd)
    {

        // The incoming captureOdd is ignored; the result comes only from trunsAddNum and
        // useTrunsMax with isUser false.
        captureOdd = (int)EveryTrunsValuesAdd(trunsAddNum, useTrunsMax, ball, truns);
        return captureOdd;
    }
    /// <summary>
    /// 每次使用道具，捕获机率的提升值。要考虑使用次数及总回合数的比例
    /// </summary>
    /// <param name="valuesList">值</param>
    /// <param name="maxList">上限值</param>
    /// <param name="ball">ball类型</param>
    /// <param name="truns">回合数</param>
    /// <param name="isUser">isUser为true 为使用次数，false则总回合数</param>
    /// <returns></returns>
    private float EveryTrunsValuesAdd(List<SpecialBallParam> valuesList, List<SpecialBallParam> maxList, PokemonBall ball, int truns, bool isUser = false)
    {
        // Total of the bonus from every matching cap entry; it stays 0 when no value entry
        // matches, because values is then 0.
        float oldVlue = 0;
        //关联使用次数的道具捕获机率加成 基础数值
        float values = 0;
        // The last matching value entry sets values, and when isUser is true each matching entry
        // raises m_BalluseNum, even after the cap is exceeded.
        for (int i = 0; i < valuesList.Count; i++)
        {
            if (valuesList[i].index == (int)ball.type)
            {
                values = valuesList[i].param;
                if (isUser)
                {
                    m_BalluseNum++;
                }
            }
        }
        for (int i = 0; i < maxList.Count; i++)
        {
            if (maxList[i].index == (int)ball.type)
            {
                // With isUser true, the use counter is checked against the cap and truns is the
                // multiplier. For example, a use count of 3, cap 5, truns 2 and value 4 add 8;
                // with isUser false the two roles swap.
                if ((isUser ? m_BalluseNum : (int)truns) <= maxList[i].param)
                {
                    oldVlue += (isUser ? (int)truns : m_BalluseNum) * values;
                }
            }
        }
        return oldVlue;
    }
    /// <summary>
    ///  rare度球类的捕获机率加成
    /// </summary>
    /// <param name="ball"></param>
    /// <param name="truns"></param>
    /// <param name="target"></param>
    /// <param name="captureOdd"></param>
    /// <returns></returns>
    private int GradeParaHandle(PokemonBall ball, int truns, BattlePkm target, int captureOdd)
    {
        // Flag set when the ball's gradeList entry contains the target's rarity.
        bool addGrade = false;
        int rerGradeAdd = 0;
        for (int i = 0; i < gradeList.Count; i++)
        {
            if (gradeList[i].index == (int)ball.type)
            {
                for (int j = 0; j < gradeList[i].rareGradeList.Count; j++)
                {
                    // The inner loop repeats the same Contains test for each element, so the flag
                    // depends only on membership, and an empty list leaves it false.
                    if (gradeList[i].rareGradeList.Contains(target.rare))
                    {
                        addGrade = true;
                    }
                }
            }
        }

        for (int i = 0; i < addParam.Count; i++)
        {
            if (addParam[i].index == (int)ball.type && addGrade)
            {
                // Rounded up and overwritten by any later matching entry; for example, 30 × 0.25 =
                // 7.5 becomes 8.
                rerGradeAdd = Mathf.CeilToInt(captureOdd * addParam[i].param);
            }
        }

        return rerGradeAdd;
    }
    /// <summary>
    /// ultraRare度球类的捕获机率加成
    /// </summary>
    /// <param name="ball"></param>
    /// <param name="captureOdd"></param>
    /// <returns></returns>
    private int SuperAboutAdd(PokemonBall ball, int captureOdd)
    {
        int superAddNum = 0;
        int floatSuperAddNum = 0;

        // Counts UltraRare entries in the current save data's pokemon list by their database
        // rarity.
        for (int j = 0; j < DataManager.I.currData.pokemons.Count; j++)
        {
            if (DataManager.I.currData.pokemons[j].GetDatabase().rare.Equals(PkmRare.UltraRare))
            {
                superAddNum++;
            }
        }
        for (int i = 0; i < superAdd.Count; i++)
        {
            if (superAdd[i].index == (int)ball.type)
            {
                // ceil(count × param) + captureOdd, with the last matching entry winning. For
                // example, 3 UltraRares, param 0.5 and odds 30 give 2 + 30 = 32, and a ball with
                // no entry returns 0.
                floatSuperAddNum = Mathf.CeilToInt(superAddNum * superAdd[i].param) + captureOdd;
            }
        }
        return floatSuperAddNum;

    }
    #endregion

    #region 逃跑机率计算

    public void TargetRunWayRate(PokemonBall ball, BattlePkm target)
    {
        for (int z = 0; z < runWayList.Count; z++)
        {
            // A second entry for the same ball type would raise the streak and add again within
            // one call.
            if (runWayList[z].index == (int)ball.type)
            {
                // Switching ball type restarts the streak, so only uninterrupted throws of one
                // type escalate.
                if (m_BallType != (int)ball.type)
                {
                    m_BallRunWayNum = 0;
                    
                }
                 
                m_BallRunWayNum++;
                // With values 10, three throws of the same ball in a row add 0.1, 0.2 and 0.3, for
                // 0.6 in total.
                runAWayNum += m_BallRunWayNum * runWayList[z].values / 100f;
                
            }
           
        }
        // Updated even when no entry matches, so an unlisted ball still breaks the streak of the
        // previous type.
        m_BallType = (int)ball.type;
    }
    #endregion

    #region 伤害计算

    private static int GetBasicDamage(int attackerLv, int skPower, int basicAtk, int basicDef)
    {
        // Computed in float because the first factor is float. For example, level 50, power 80,
        // atk 120 and def 100 give floor(42.24) + 2 = 44, and zero power still yields 2.
        return Mathf.FloorToInt(((attackerLv*0.4f+2)*skPower*basicAtk/basicDef)*0.02f)+2;//得到基础的伤害数值
    }

    private static void ClampPower0(ref int power)
    {
        // Negative power from skill rules becomes 0 before the base formula.
        if (power < 0)
            power = 0;
    }

    private static void ClampPower1(ref int power)
    {
        // Raises zero or negative power to 1.
        if (power <= 0)
            power = 1;
    }

    private static void ClampDamage0(ref int dmg)
    {
        // Stops a negative base result from flipping sign in later multipliers.
        if (dmg < 0)
            dmg = 0;
    }

    private static void ClampDamage1(ref int dmg)
    {
        // Guarantees at least 1 damage per hit.
        if (dmg <= 0)
            dmg = 1;
    }

    private static void ApplyDamageScale_Random(ref int dmg)
    {
        // Random.Range with floats includes both ends, so the factor lies in [0.85, 1]; 44 becomes
        // a value between 37 and 44.
        dmg = Mathf.FloorToInt(dmg * UnityEngine.Random.Range(0.85f, 1f));
    }

    private static void ApplyDamageScale_Weak(ref int dmg, int skAttr, List<int> defAttr, DmgInfo dinfo)
    {
        // Factors multiply over every defender attribute, so an attribute listed twice counts
        // twice, and factors 2 and 0.5 cancel to 1 with no tag added.
        float scale = 1f;
        for (int i = 0, imax = defAttr.Count; i < imax; ++i)
        {
            scale *= BattleDataMgr.Instance.GetBADS(skAttr, defAttr[i]);//检查技能类型和目标属性列表属性的伤害数值关系，反馈为多少
        }
        if (scale > 1f)
        {
            dinfo.dmgTypes.Add(DmgType.Restraint);
        }
        else if (scale < 1f)
        {
            dinfo.dmgTypes.Add(DmgType.AttWeak);
        }
        dmg = Mathf.FloorToInt(dmg * scale);
    }

    private static void ApplySkillInvincible(BattlePkm actioner)
    {
        // Above four uses the lapse chance is 80%, and a failed roll there drops into the default
        // case, which clears the flag.
        if (actioner.SkillCount > 4 && UnityEngine.Random.value < 0.8f)
        {
            actioner.skilllapse = true;
        }
        else
        {
            // For counts 1 to 4 the chances are 30%, 55%, 70% and 80%, and a failed roll leaves
            // skilllapse as it was; a count of zero or less clears it.
            switch (actioner.SkillCount)
            {
                case 1:
                    if (UnityEngine.Random.value < 0.30f)
                    {
                        actioner.skilllapse = true;
                    }
                    break;
                case 2:
                    if (UnityEngine.Random.value < 0.55f)
                    {
                        actioner.skilllapse = true;

                    }
                    break;
                case 3:
                    if (UnityEngine.Random.value < 0.7f)
                    {
                        actioner.skilllapse = true;

                    }
                    break;
                case 4:
                    if (UnityEngine.Random.value < 0.8f)
                    {
                        actioner.skilllapse = true;

                    }
                    break;
                default:
                    actioner.skilllapse = false;
                    break;
            }
        }
    }

    private static void ApplySkillFaile(BattlePkm actioner)
    {
        // Lapse chance is 1 - 1/2^n, where n is SkillMissHitDeal.Instance.skillUseNum: n = 0 gives
        // 0%, 1 gives 50% and 2 gives 75%. This method never clears the flag.
        float dmgScale = 1 / Mathf.Pow(2, SkillMissHitDeal.Instance.skillUseNum);
        float rnum = UnityEngine.Random.value;
        if (rnum < 1 - dmgScale)
        {
            actioner.skilllapse = true;
        }
    }

    private static void ApplyDamageScale_SameSkAttr(ref int dmg, int skAttr, int atkAttr, DmgInfo dinfo)
    {
        // Attribute 11 never gets the bonus. The 15% bonus floors, so 44 becomes 50 from 50.6.
        if (skAttr != 11 && skAttr == atkAttr)
        {
            dmg = Mathf.FloorToInt(dmg * 1.15f);
            dinfo.dmgTypes.Add(DmgType.AttUpDmg);
        }
    }

    private static void ApplyDamageScale_Skillfx(ref int dmg, BattlePkm atkpkm, BattlePkm defPkm)
    {
        // Two separate floors are applied in the order atk then def, while the LBattlePkm version
        // uses def then atk. With damage 10, atk 1.15 and def 0.9, this order gives 9 and the
        // other gives 10.
        dmg = Mathf.FloorToInt(dmg * atkpkm.atkscale);
        dmg = Mathf.FloorToInt(dmg * defPkm.defscale);
    }

    private static void LApplyDamageScale_Skillfx(ref int dmg, LBattlePkm atkpkm, LBattlePkm defPkm)
    {
        dmg = Mathf.FloorToInt(dmg * defPkm.defScale);
        dmg = Mathf.FloorToInt(dmg * atkpkm.AtkScale);
    }
    #region color
    /// <summary>
    /// color
    /// </summary>
    public static void LGetBasicAtkAndDef(DamageType dmgType, LBattlePkm attacker, LBattlePkm defencer, out int basicAtk, out int basicDef, DmgInfo dinfo)
    {
        // Damage types other than Physical and Specific get 0 for both stats and add no tag.
        switch (dmgType)
        {
            case DamageType.Physical:
                basicAtk = attacker.attack;
                basicDef = defencer.defence;
                dinfo.dmgTypes.Add(DmgType.Physical);
                break;
            case DamageType.Specific:
                basicAtk = attacker.specificAttack;
                basicDef = defencer.specificDefence;
                dinfo.dmgTypes.Add(DmgType.Specific);
                break;
            default:
                basicAtk = 0;
                basicDef = 0;
                break;
        }
    }

    /// <summary>
    /// color
    /// </summary>
    public static void LGetSkillAttribute(LBattlePkm attacker, int skillId, out int realAttribute)
    {
        // The attacker resolves the skill's attribute, which may differ from the skill's stored
        // one.
        realAttribute = attacker.GetBattleSkillAttr(skillId);
    }

    /// <summary>
    /// color头部
    /// </summary>
    /// <param name="power"></param>
    /// <param name="attacker"></param>
    private static void LApplyPowerUp_Buff(ref int power, LBattlePkm attacker)
    {
        // Added before global scaling, so the buff bonus is also scaled.
        power += attacker.GetSkillPowerUpFromBuff();
    }

    /// <summary>
    /// color
    /// </summary>
    /// <param name="dmg"></param>
    private static void LApplyDamageScale_SkAttr(ref int dmg, int skAttr, LBattlePkm attacker)
    {
        // Attributes 1 to 11 index appendNum directly, so it needs at least 12 entries; results
        // round up, so 37 × 1.1 = 40.7 becomes 41.
        if (skAttr >= 1 && skAttr <= 11)
        {
            dmg = Mathf.CeilToInt(dmg * attacker.appendNum[skAttr]);
        }
    }

    private static void LApplyPowerScale_GlobalSkAttr(ref int power, int skAttr, LBattlePkm attacker)
    {
        // DmgScale supplies a factor per attribute and team side, and the result rounds to
        // nearest.
        power = Mathf.RoundToInt(power * DmgScale.Get(skAttr, attacker.teamLeft));
    }

    /// <summary>
    /// color
    /// </summary>
    private static void LApplyDamageScale_Critical(ref int dmg, int skCriRank, bool forceCritical, LBattlePkm attacker, DmgInfo dinfo)
    {
        int criRank = 0;
        if (forceCritical)
        {
            // Forced critical uses rank 6, beyond the 0..5 clamp for normal hits, so its odds come
            // from the criRanks rank-6 entry.
            criRank = 6;
        }
        else
        {
            criRank = Mathf.Clamp(skCriRank + attacker.GetModifyRanks().CRI, 0, 5);
        }

        // A hit is critical when the table odds are at least Random.value, which includes 1.0, so
        // odds of 1 are certain to pass.
        bool yes = Instance.GetCriticalOdds(criRank) >= UnityEngine.Random.value;
        if (yes == true)
        {
            switch (attacker.abnormal)//异常状态影响
            {
                // A confused attacker still rolls, but gets no doubling; only the failure tag is
                // recorded.
                case AbnormalState.Chaos://混乱
                                         //不会产生会心一击
                    dinfo.dmgTypes.Add(DmgType.CriticalFailedFromChaos);
                    break;
                default://在除混乱状态外的所有情况下，伤害+1倍
                    // Integer doubling, applied before the same-attribute and effectiveness
                    // scales.
                    dmg *= 2;
                    if (forceCritical)
                    {
                        dinfo.dmgTypes.Add(DmgType.ForceCritical);
                    }
                    else
                    {
                        dinfo.dmgTypes.Add(DmgType.Critical);
                    }
                    break;
            }


        }
    }

    private static void LApplySkillInvincible(LBattlePkm actioner)
    {
        // Same lapse table as ApplySkillInvincible, applied to LBattlePkm.
        if (actioner.SkillCount > 4 && UnityEngine.Random.value < 0.8f)
        {
            actioner.skilllapse = true;
        }
        else
        {
            switch (actioner.SkillCount)
            {
                case 1:
                    if (UnityEngine.Random.value < 0.30f)
                    {
                        actioner.skilllapse = true;
                    }
                    break;
                case 2:
                    if (UnityEngine.Random.value < 0.55f)
                    {
                        actioner.skilllapse = true;

                    }
                    break;
                case 3:
                    if (UnityEngine.Random.value < 0.7f)
                    {
                        actioner.skilllapse = true;

                    }
                    break;
                case 4:
                    if (UnityEngine.Random.value < 0.8f)
                    {
                        actioner.skilllapse = true;

                    }
                    break;
                default:
                    actioner.skilllapse = false;
                    break;
            }
        }
    }

    private static void LApplySkillFaile(LBattlePkm actioner)
    {
        // Shares SkillMissHitDeal's use count with the BattlePkm version, so both flows see the
        // same lapse chance.
        float dmgScale = 1 / Mathf.Pow(2, SkillMissHitDeal.Instance.skillUseNum);
        float rnum = UnityEngine.Random.value;
        if (rnum < 1 - dmgScale)
        {
            actioner.skilllapse = true;
        }
    }
    /// <summary>
    /// 致伤技巧对应效果 威力2倍
    /// </summary>
    private static void LApplySkillAffect_1062(ref int power, LBattlePkm defencer, DmgInfo dinfo)
    {
        // Doubles power against a defender flagged below half HP.
        if (defencer.lessThanHalfHp)
        {
            power *= 2;
            dinfo.dmgTypes.Add(DmgType.Double);
        }
    }

    /// <summary>
    /// 焦火颚 1020  状态异常时威力2倍
    /// </summary>
    private static void LApplySkillAffect_1020(ref int power, LBattlePkm attacker, DmgInfo dinfo)
    {
        // Any of the three listed abnormal states doubles power; other states leave it alone.
        if (attacker.abnormal == AbnormalState.Poisoning ||
            attacker.abnormal == AbnormalState.Palsy ||
            attacker.abnormal == AbnormalState.Burn)
        {
            power *= 2;
            dinfo.dmgTypes.Add(DmgType.Double);
        }
    }

    /// <summary>
    /// 蒸发 1142 自身hp低时 1.lowerQuarter 威力*4 2.lowHalf 威力*2
    /// </summary>
    private static void LApplySkillAffect_1142(ref int power, LBattlePkm attacker, DmgInfo dinfo)
    {
        // The quarter test comes first, so a unit flagged for both gets ×4 rather than ×2.
        if (attacker.lessThanQuarterHp)
        {
            power *= 4;
            dinfo.dmgTypes.Add(DmgType.Double);
        }
        else if (attacker.lessThanHalfHp)
        {
            power *= 2;
            dinfo.dmgTypes.Add(DmgType.Double);
        }
    }

    /// <summary>
    /// 痛击 1265 敌人先攻击时 攻击威力*2
    /// </summary>
    private static void LApplySkillAffect_1265(ref int power, LBattlePkm attacker)
    {
        // Doubles power when the attacker has already been hit this turn, with no tag added.
        if (attacker.isBeAtk)
        {
            power *= 2;
        }
    }
    /// <summary>
    /// 牵制射击 1246 使用次数* +10  最大值150
    /// </summary>
    private static void LApplySkillAffect_1246(ref int power, int num, int skillId, bool limitDmgValue = false)
    {

        // Adds 10 per use count. The cap of 150 applies only when limitDmgValue is true, and the
        // damage methods here call this without it.
        power += 10 * num;
        if (limitDmgValue)
        {
            if (power > 150)
            {
                power = 150;
            }
        }
    }

    /// <summary>
    /// 连续攻击 1266 敌方处于异常状态时 威力+40
    /// </summary>
    private static void LApplySkillAffect_1266(ref int power, LBattlePkm defencer)
    {
        // Only abnormal values 1 to 7 count as a status; 0 and anything above 7 add nothing.
        if ((int)(defencer.abnormal) <= 7 && (int)(defencer.abnormal) > 0)
        {
            power += 40;
        }
    }
    /// <summary>
    /// 电击 1158  10%概率 威力*2
    /// </summary>
    private static void LApplySkillAffect_1158(ref int power, DmgInfo dinfo)
    {
        // The roll uses <=, so a value of exactly 0.1 also doubles.
        if (UnityEngine.Random.value <= 0.1f)
        {
            power *= 2;
            dinfo.dmgTypes.Add(DmgType.Double);
        }
    }
    /// <summary>
    /// 火球 1173 烧伤 威力加成5% 
    /// </summary>
    private static void LApplySkillAffect_1173(ref int power, LBattlePkm attacker)
    {
        if (attacker.abnormal == AbnormalState.Burn)
        {
            // The 5% bonus rounds up, so power 50 becomes 53 from 2.5 rounded to 3.
            power += Mathf.CeilToInt(power * 0.05f);
        }
    }
    /// <summary>
    /// 电电含量
    /// </summary>
    private static void LApplySkillAffect_1176(ref int power, LBattlePkm attacker, LBattlePkm defencer)
    {
        // Only a positive speed gap helps; a gap of 7 adds ceil(10.5) = 11, and equal speed adds
        // nothing.
        int speedDValue = attacker.speed - defencer.speed;
        if (speedDValue > 0)
        {
            power += Mathf.CeilToInt(speedDValue * 1.5f);
        }
    }

    /// <summary>
    /// 1014 地球上投
    /// </summary>
    private static void LApplySkillAffect_1014(ref int dmg, LBattlePkm defencer, DmgInfo dinfo)
    {
        // Caps damage so the defender keeps 1 HP. With 1 HP left the cap is 0, which ClampDamage1
        // later raises to 1.
        int hpRemainOne = (int)(defencer.health - 1);
        if (dmg >= hpRemainOne)
        {
            dmg = hpRemainOne;
            dinfo.dmgTypes.Add(DmgType.RemainOneHp);
        }
    }

    /// <summary>
    /// 1078 断头台
    /// </summary>
    private static void LApplySkillAffect_1078(ref int dmg, LBattlePkm attacker, LBattlePkm defencer, DmgInfo dinfo)
    {
        // No effect when the attacker's level is lower; otherwise, 5% of the time damage becomes
        // current health.
        if (attacker.level < defencer.level)
        {
            return;
        }
        if (UnityEngine.Random.value < 0.05f)
        {
            dmg = (int)(defencer.health);
            dinfo.dmgTypes.Add(DmgType.OneHitKill);
        }
    }

    /// <summary>
    /// 铁尾 1156 攻击增加50
    /// </summary>
    private static void LApplySkillAffect_1156(ref int dmg)
    {
        // A flat 50 added at the damage stage, after every multiplier except the append factor.
        dmg += 50;
    }

    /// <summary>
    /// 1241 燕返
    /// </summary>
    private static void LApplySkillAffect_1241(ref int dmg, LBattlePkm attacker, LBattlePkm defencer)
    {
        // Callers pass power here, so the 30% bonus, rounded up, scales power when the attacker is
        // strictly faster.
        int speedDValue = attacker.speed - defencer.speed;
        if (speedDValue > 0)
        {
            dmg = Mathf.CeilToInt(dmg * 1.3f);
        }
    }



    #endregion
    private static void GetBasicAtkAndDef(DamageType dmgType, BattlePkm attacker, BattlePkm defencer, out int basicAtk, out int basicDef, DmgInfo dinfo)
    {
        // Picks the stat pair by damage type and records Physical or Specific on the hit info.
        switch (dmgType)
        {
            case DamageType.Physical:
                basicAtk = attacker.attack;
                basicDef = defencer.defence;
                dinfo.dmgTypes.Add(DmgType.Physical);
                break;
            case DamageType.Specific:
                basicAtk = attacker.specificAttack;
                basicDef = defencer.specificDefence;
                dinfo.dmgTypes.Add(DmgType.Specific);
                break;
            default:
                basicAtk = 0;
                basicDef = 0;
                break;
        }
    }

    private static void GetSkillAttribute(BattlePkm attacker, int skillId, out int realAttribute)
    {
        realAttribute = attacker.GetBattleSkillAttr(skillId);
    }

    private static void ApplyPowerUp_Buff(ref int power, BattlePkm attacker)
    {
        //第1步
        power += attacker.GetSkillPowerUpFromBuff();//取得技能威力增加对应技能威力
       
    }

    //第4步
    private static void ApplyDamageScale_SkAttr(ref int dmg, int skAttr, BattlePkm attacker)
    {
        // Same append-factor step as the LBattlePkm version, rounded up.
        if (skAttr >= 1 && skAttr <= 11)
        {
            dmg = Mathf.CeilToInt(dmg * attacker.appendNum[skAttr]);
        }
    }

    //第1步附表
    private static void ApplyPowerScale_GlobalSkAttr(ref int power, int skAttr, BattlePkm attacker)
    {
        // Rounds to nearest after multiplying by the side-specific attribute factor.
        power = Mathf.RoundToInt(power * DmgScale.Get(skAttr, attacker.teamLeft));
    }
    //第5步
    private static void ApplyDamageScale_Critical(ref int dmg, int skCriRank, bool forceCritical, BattlePkm attacker, DmgInfo dinfo)
    {
        int criRank = 0;
        if (forceCritical)
        {
            // Rank 6 applies only to forced criticals; normal ranks clamp to 0..5.
            criRank = 6;
        }
        else
        {
            criRank = Mathf.Clamp(skCriRank + attacker.GetModifyRanks().CRI, 0, 5);
        }

        // Critical check on the attacker's modified CRI rank plus the skill's rank.
        bool yes = Instance.GetCriticalOdds(criRank) >= UnityEngine.Random.value;
        if (yes == true)
        {
            switch (attacker.abnormal)//异常状态影响
            {
                case AbnormalState.Chaos://混乱
                                         //不会产生会心一击
                    dinfo.dmgTypes.Add(DmgType.CriticalFailedFromChaos);
                    break;
                default://在除混乱状态外的所有情况下，伤害+1倍
                    // Doubles damage before the same-attribute bonus and effectiveness.
                    dmg *= 2;
                    if (forceCritical)
                    {
                        dinfo.dmgTypes.Add(DmgType.ForceCritical);
                    }
                    else
                    {
                        dinfo.dmgTypes.Add(DmgType.Critical);
                    }
                    break;
            }


        }
    }


    /// <summary>
    /// 致伤技巧对应效果 威力2倍
    /// </summary>
    private static void ApplySkillAffect_1062(ref int power, BattlePkm defencer, DmgInfo dinfo)
    {
        // Doubles power against a defender below half HP and tags the hit.
        if (defencer.lessThanHalfHp)
        {
            power *= 2;
            dinfo.dmgTypes.Add(DmgType.Double);
        }
    }
    private static void ApplySkillAffect_1228(ref int dmg, BattlePkm defencer)
    {
        // A defender carrying buff 1228 takes 60%, rounded up; 44 becomes 27 from 26.4.
        if (defencer.IsInBuffs(Skill_1228))
        {
            dmg = Mathf.CeilToInt(dmg * 0.6f);
        }
    }
    /// <summary>
    /// 焦火颚 1020
    /// </summary>
    private static void ApplySkillAffect_1020(ref int power, BattlePkm attacker, DmgInfo dinfo)
    {
        // Poisoning, Palsy or Burn on the attacker doubles power.
        if (attacker.abnormal == AbnormalState.Poisoning ||
            attacker.abnormal == AbnormalState.Palsy ||
            attacker.abnormal == AbnormalState.Burn)
        {
            power *= 2;
            dinfo.dmgTypes.Add(DmgType.Double);
        }
    }

    /// <summary>
    /// 蒸发 1142
    /// </summary>
    private static void ApplySkillAffect_1142(ref int power, BattlePkm attacker, DmgInfo dinfo)
    {
        // Quarter HP gives ×4 before the half-HP ×2 test.
        if (attacker.lessThanQuarterHp)
        {
            power *= 4;
            dinfo.dmgTypes.Add(DmgType.Double);
        }
        else if (attacker.lessThanHalfHp)
        {
            power *= 2;
            dinfo.dmgTypes.Add(DmgType.Double);
        }
    }

    /// <summary>
    /// 令人无力 1244 造成伤害值变0，变成辅助技能
    /// </summary>
    /// <param name="aPower"></param>
    /// <param name="type">类型</param>
    private static void ApplySkillAffect_1244(ref int aPower, DamageType type)
    {
        // Zeroes the incoming power.
        aPower = 0;
        type = DamageType.Buff;
    }
    /// <summary>
    /// 牵制射击 1246 使用次数* +10  最大值150
    /// </summary>
    private static void ApplySkillAffect_1246(ref int power, int num, int skillId, bool limitDmgValue = false)
    {
        
        // Adds 10 per use count, capped at 150 only when limitDmgValue is true.
        power += 10 * num;
        if (limitDmgValue)
        {
            if (power > 150)
            {
                power = 150;
            }
        }
    }

    /// <summary>
    /// 痛击 1265 敌人先攻击时 攻击威力*2
    /// </summary>
    private static void ApplySkillAffect_1265(ref int power, BattlePkm attacker)
    {
        if (attacker.isBeAtk)
        {
            power *= 2;
        }
    }
    /// <summary>
    /// 连续攻击 1266 敌方处于异常状态时 威力+40
    /// </summary>
    private static void ApplySkillAffect_1266(ref int power, BattlePkm defencer)
    {
        // Abnormal values 1 to 7 add 40 power.
        if ((int)(defencer.abnormal) <= 7 && (int)(defencer.abnormal) > 0)
        {
            power += 40;
        }
    }

    /// <summary>
    /// 尾毒击  1270 连续使用时伤害  +10
    /// </summary>
    /// <param name="dmg"></param>
    /// <param name="num"></param>
    private static void ApplySkillAffect_1270(ref int dmg, int num)
    {
        // Adds a flat 10 per use count to damage, so the third use adds 30.
        dmg += 10 * num;
    }
    /// <summary>
    /// 电击 1158  10%概率 威力*2
    /// </summary>
    private static void ApplySkillAffect_1158(ref int power, DmgInfo dinfo)
    {
        if (UnityEngine.Random.value <= 0.1f)
        {
            power *= 2;
            dinfo.dmgTypes.Add(DmgType.Double);
        }
    }
    /// <summary>
    /// 火球 1173 烧伤 威力加成5% 
    /// </summary>
    private static void ApplySkillAffect_1173(ref int power, BattlePkm attacker)
    {
        if (attacker.abnormal == AbnormalState.Burn)
        {
            // Adds 5% of power, rounded up.
            power += Mathf.CeilToInt(power * 0.05f);
        }
    }
    /// <summary>
    /// 电电含量
    /// </summary>
    private static void ApplySkillAffect_1176(ref int power, BattlePkm attacker, BattlePkm defencer)
    {
        int speedDValue = attacker.speed - defencer.speed;
        if (speedDValue > 0)
        {
            // Adds 1.5 per point of positive speed gap, rounded up.
            power += Mathf.CeilToInt(speedDValue * 1.5f);
        }
    }

    /// <summary>
    /// 1014 地球上投
    /// </summary>
    private static void ApplySkillAffect_1014(ref int dmg, BattlePkm defencer, DmgInfo dinfo)
    {
        int hpRemainOne = (int)(defencer.health - 1);
        if (dmg >= hpRemainOne)
        {
            // Leaves the defender at 1 HP when the damage would reach or pass that.
            dmg = hpRemainOne;
            dinfo.dmgTypes.Add(DmgType.RemainOneHp);
        }
    }

    /// <summary>
    /// 1078 断头台
    /// </summary>
    private static void ApplySkillAffect_1078(ref int dmg, BattlePkm attacker, BattlePkm defencer, DmgInfo dinfo)
    {
        if (attacker.level < defencer.level)
        {
            return;
        }
        if (UnityEngine.Random.value < 0.05f)
        {
            // In GodMonster mode a left-team attacker cannot one-hit an UltraRare defender; damage
            // stays as computed and the failure is tagged. The LBattlePkm version has no such
            // check.
            if (MonoSingleton<BattleMgr>.Instance.mode == BattleMode.GodMonster && attacker.teamLeft && defencer.rare == PkmRare.UltraRare)
            {
                dinfo.dmgTypes.Add(DmgType.OneHitKillFailed);
            }
            else
            {
                dmg = (int)(defencer.health);
                dinfo.dmgTypes.Add(DmgType.OneHitKill);
            }

        }
    }

    /// <summary>
    /// 铁尾 1156 攻击增加50
    /// </summary>
    private static void ApplySkillAffect_1156(ref int dmg)
    {
        dmg += 50;
    }

    /// <summary>
    /// 1241 燕返
    /// </summary>
    private static void ApplySkillAffect_1241(ref int dmg, BattlePkm attacker, BattlePkm defencer)
    {
        int speedDValue = attacker.speed - defencer.speed;
        if (speedDValue > 0)
        {
            // Applied to power by CaculateDamage; 1.3× rounded up when the attacker is faster.
            dmg = Mathf.CeilToInt(dmg * 1.3f);
        }
    }

    public static DmgInfo BuffNoDamage(BattlePkm attacker, SkillDataInDB skill, BattlePkm defencer)
    {
        // Computes only the base formula from raw skill.power, with no buffs, scaling, critical,
        // effectiveness or clamps.
        DmgInfo dmgInfo = new DmgInfo();
        int power = skill.power;

        // - 技能属性
        int skillAttr;
        GetSkillAttribute(attacker, skill.hashId, out skillAttr);

        //================================================================
        switch (skill.hashId)
        {
            // The lapse checks run before the damage value and only set skilllapse on the
            // attacker.
            case Skill_1249://神秘碎片 几率无法行动
                ApplySkillInvincible(attacker);
                break;
            case Skill_1255://甜言蜜语
                ApplySkillFaile(attacker);
                break;

            default:
                break;
        }
        //===============================================================
        // - 基础攻防
        int basicAtk;
        int basicDef;
        GetBasicAtkAndDef(skill.damageType, attacker, defencer, out basicAtk, out basicDef, dmgInfo);

        //---------------------------------西格玛公式求出初始伤害值--------------------------------




        int reDmg = GetBasicDamage(attacker.level, power, basicAtk, basicDef);
        // The stored amount is the unclamped base value, which is at least 2 for valid stats and
        // zero power.
        dmgInfo.dmgAmount = reDmg;



        return dmgInfo;
    }
    public static DmgInfo CaculateDamage(BattlePkm attacker, SkillDataInDB skill, BattlePkm defencer)
    {
        // Example trace: base 44, critical ×2 = 88, same attribute gives 101, effectiveness ×2
        // gives 202, random 0.9 gives 181, and unit scales and append factors keep 181.
        DmgInfo dmgInfo = new DmgInfo();
        int power = skill.power;

        // - 技能属性
        int skillAttr;
        GetSkillAttribute(attacker, skill.hashId, out skillAttr);

        //================================================================
        // - 第1步 - 威力计算
        ApplyPowerUp_Buff(ref power, attacker);

        // - 威力系数
        ApplyPowerScale_GlobalSkAttr(ref power, skillAttr, attacker);//

        // Power-stage rules run after the buff bonus and global scale, so doubling skills also
        // double the buff bonus.
        switch (skill.hashId)
        {
            /// 致伤技巧对应效果 威力2倍
            case SKILL_1062:
            case SKILL_1154://电光一闪技巧
            case SKILL_1227:
                ApplySkillAffect_1062(ref power, defencer, dmgInfo);
                break;
            /// 焦火颚 1020
            case SKILL_1020:
                ApplySkillAffect_1020(ref power, attacker, dmgInfo);
                break;
            /// 蒸发 1142
            case SKILL_1142:
                ApplySkillAffect_1142(ref power, attacker, dmgInfo);
                break;
            /// 电击
            case SKILL_1158:
                ApplySkillAffect_1158(ref power, dmgInfo);
                break;
            /// 火球
            case SKILL_1173:
                ApplySkillAffect_1173(ref power, attacker);
                break;
            /// 电电含量
            case SKILL_1176:
                ApplySkillAffect_1176(ref power, attacker, defencer);
                break;

            case Skill_1241:
                ApplySkillAffect_1241(ref power, attacker, defencer);
                break;
            case Skill_1246:
                // The counter is raised before use, so the first use already adds 10, and it
                // persists on the attacker across hits.
                attacker.numForSkill1246++;
                ApplySkillAffect_1246(ref power, attacker.numForSkill1246, skill.hashId);
                break;
            case Skill_1265:
                ApplySkillAffect_1265(ref power, attacker);
                break;
            case Skill_1266:
                ApplySkillAffect_1266(ref power, defencer);
                break;
            default:
                break;
        }

        // Negative power is cut to 0 before the base formula, where it still yields 2.
        ClampPower0(ref power);

        //---------------------------------西格玛公式求出初始伤害值--------------------------------
        // - 基础攻防
        int basicAtk;
        int basicDef;
        // Adds the Physical or Specific tag to dmgInfo before any critical or effectiveness tags.
        GetBasicAtkAndDef(skill.damageType, attacker, defencer, out basicAtk, out basicDef, dmgInfo);

        //---------------------------------西格玛公式求出初始伤害值--------------------------------

        //-----------------------------会心，属性克制等置于其后乘其倍率-------------------------------



        int dmg = GetBasicDamage(attacker.level, power, basicAtk, basicDef);

        // Clamps a negative base to 0 before the multipliers.
        ClampDamage0(ref dmg);
        //================================================================

        // - 第5步 - 会心修正：使用会心技能，或会心ability，让会心几率增加

        ApplyDamageScale_Critical(ref dmg, skill.criticalRank, skill.forceCritical, attacker, dmgInfo);
        // Runs after the critical step, so the 15% applies to the doubled value.
        ApplyDamageScale_SameSkAttr(ref dmg, skillAttr, attacker.attribute, dmgInfo);
        //================================================================

        // - 第6步 - PKM属性克制
        ApplyDamageScale_Weak(ref dmg, skillAttr, new List<int>() { defencer.attribute, defencer.attribute2 }, dmgInfo);
        //================================================================

        // - 大范围伤害随机修正 - 随机时为 1 ~ 0.85 （0.85 ~ 1）
        ApplyDamageScale_Random(ref dmg);

        // Atk scale then def scale, each floored.
        ApplyDamageScale_Skillfx(ref dmg, attacker, defencer);

        // Damage-stage rules run after every multiplier except the append factor, so the 1014 cap
        // and the 1078 health value can still be rescaled by it.
        switch (skill.hashId)
        {
            /// 1014 地球上投
            case SKILL_1014:
                ApplySkillAffect_1014(ref dmg, defencer, dmgInfo);
                break;
            /// 1078 断头台
            case SKILL_1078:
                ApplySkillAffect_1078(ref dmg, attacker, defencer, dmgInfo);
                break;
            /// 1156 铁尾 攻击力增加50
            case SKILL_1156:
                ApplySkillAffect_1156(ref dmg);
                break;
            case Skill_1228:
                ApplySkillAffect_1228(ref dmg, defencer);
                break;
            case Skill_1232:
                // 1232 changes no damage and only rolls the lapse flag.
                ApplySkillInvincible(attacker);
                break;
            case Skill_1270:
                // The use counter is raised before the bonus, so the first use adds 10.
                attacker.numForSkill1270++;
                ApplySkillAffect_1270(ref dmg, attacker.numForSkill1270);
                break;
            default:
                break;
        }
        // Attribute append factor, rounded up.
        ApplyDamageScale_SkAttr(ref dmg, skillAttr, attacker);

        // Final floor of 1, so even a 1014 cap of 0 deals 1.
        ClampDamage1(ref dmg);
        //================================================================
        dmgInfo.dmgAmount = dmg;

        return dmgInfo;
    }
    #region  color头部
    /// <summary>
    /// color头部
    /// </summary>
    /// <param name="attacker"></param>
    /// <param name="skill"></param>
    /// <param name="defencer"></param>
    /// <returns></returns>
    public static DmgInfo LBuffNoDamage(LBattlePkm attacker, SkillDataInDB skill, LBattlePkm defencer)
    {
        // Mirrors BuffNoDamage for LBattlePkm: lapse checks for 1249 and 1255, then only the raw
        // base formula.
        DmgInfo dmgInfo = new DmgInfo();
        int power = skill.power;

        // - 技能属性
        int skillAttr;
        LGetSkillAttribute(attacker, skill.hashId, out skillAttr);

        //================================================================
        switch (skill.hashId)
        {
            case Skill_1249://神秘碎片 几率无法行动
                LApplySkillInvincible(attacker);
                break;
            case Skill_1255:
                LApplySkillFaile(attacker);
                break;

            default:
                break;
        }
        //===============================================================
        // - 基础攻防
        int basicAtk;
        int basicDef;
        LGetBasicAtkAndDef(skill.damageType, attacker, defencer, out basicAtk, out basicDef, dmgInfo);
        //---------------------------------西格玛公式求出初始伤害值--------------------------------

        int reDmg = GetBasicDamage(attacker.level, power, basicAtk, basicDef);
        // The unclamped base value, with no further scaling.
        dmgInfo.dmgAmount = reDmg;



        return dmgInfo;
    }
    public static DmgInfo LCaculateDamage(LBattlePkm attacker, SkillDataInDB skill, LBattlePkm defencer)
    {
        // Follows CaculateDamage step by step, with three differences: there is no 1228 case, the
        // 1078 rule lacks the GodMonster check, and atk/def scales apply def first.
        DmgInfo dmgInfo = new DmgInfo();
        int power = skill.power;

        // - 技能属性
        int skillAttr;
        LGetSkillAttribute(attacker, skill.hashId, out skillAttr);

        //================================================================
        // - 第1步 - 威力计算
        LApplyPowerUp_Buff(ref power, attacker);

        // - 威力系数
        LApplyPowerScale_GlobalSkAttr(ref power, skillAttr, attacker);

        // Same power-stage rules as the BattlePkm path, dispatched to the LBattlePkm variants.
        switch (skill.hashId)
        {
            /// 致伤技巧对应效果 威力2倍
            case SKILL_1062:
            case SKILL_1154:
            case SKILL_1227:
                LApplySkillAffect_1062(ref power, defencer, dmgInfo);
                break;
            /// 焦火颚 1020
            case SKILL_1020:
                LApplySkillAffect_1020(ref power, attacker, dmgInfo);
                break;
            /// 蒸发 1142
            case SKILL_1142:
                LApplySkillAffect_1142(ref power, attacker, dmgInfo);
                break;
            /// 电击
            case SKILL_1158:
                LApplySkillAffect_1158(ref power, dmgInfo);
                break;
            /// 火球
            case SKILL_1173:
                LApplySkillAffect_1173(ref power, attacker);
                break;
            /// 电电含量
            case SKILL_1176:
                LApplySkillAffect_1176(ref power, attacker, defencer);
                break;
            case Skill_1241:
                LApplySkillAffect_1241(ref power, attacker, defencer);
                break;
            case Skill_1246:
                // Stored on the attacker; it rises before the bonus is computed.
                attacker.numForSkill1246++;
                LApplySkillAffect_1246(ref power, attacker.numForSkill1246, skill.hashId);
                break;
            case Skill_1265:
                LApplySkillAffect_1265(ref power, attacker);
                break;
            case Skill_1266:
                LApplySkillAffect_1266(ref power, defencer);
                break;
            default:
                break;
        }

        // Negative power becomes 0 before the base formula.
        ClampPower0(ref power);

        //---------------------------------西格玛公式求出初始伤害值--------------------------------
        // - 基础攻防
        int basicAtk;
        int basicDef;
        LGetBasicAtkAndDef(skill.damageType, attacker, defencer, out basicAtk, out basicDef, dmgInfo);

        //---------------------------------西格玛公式求出初始伤害值--------------------------------

        //-----------------------------会心，属性克制等置于其后乘其倍率-------------------------------



        int dmg = GetBasicDamage(attacker.level, power, basicAtk, basicDef);

        // Clamps a negative base to 0 before the multipliers.
        ClampDamage0(ref dmg);
        //================================================================

        // - 第5步 - 会心修正：使用会心技能，或会心ability，让会心几率增加

        LApplyDamageScale_Critical(ref dmg, skill.criticalRank, skill.forceCritical, attacker, dmgInfo);
        // Shares the same-attribute step with the BattlePkm path, which needs only the attribute
        // ids.
        ApplyDamageScale_SameSkAttr(ref dmg, skillAttr, attacker.attribute, dmgInfo);
        //================================================================

        // - 第6步 - PKM属性克制
        ApplyDamageScale_Weak(ref dmg, skillAttr, new List<int>() { defencer.attribute, defencer.attribute2 }, dmgInfo);
        //================================================================

        // - 大范围伤害随机修正 - 随机时为 1 ~ 0.85 （0.85 ~ 1）
        ApplyDamageScale_Random(ref dmg);

        // Def scale first, then atk scale; the two floors can make this differ by one from the
        // BattlePkm order.
        LApplyDamageScale_Skillfx(ref dmg, attacker, defencer);

        /// - 技能效果影响到威力、会心率、伤害值等等
        switch (skill.hashId)
        {
            /// 1014 地球上投
            case SKILL_1014:
                LApplySkillAffect_1014(ref dmg, defencer, dmgInfo);
                break;
            /// 1078 断头台
            case SKILL_1078:
                LApplySkillAffect_1078(ref dmg, attacker, defencer, dmgInfo);
                break;
            /// 1156 铁尾 攻击力增加50
            case SKILL_1156:
                LApplySkillAffect_1156(ref dmg);
                break;
            case Skill_1232:
                LApplySkillInvincible(attacker);
                break;
            case Skill_1270:
                attacker.numForSkill1270++;
                // Uses the shared 1270 rule, since it needs only the use count.
                ApplySkillAffect_1270(ref dmg, attacker.numForSkill1270);
                break;
            default:
                break;
        }

        // Attribute append factor, rounded up, applied after skill damage rules.
        LApplyDamageScale_SkAttr(ref dmg, skillAttr, attacker);
        //================================================================

        // 单次伤害至少为 1
        ClampDamage1(ref dmg);
        //================================================================
        dmgInfo.dmgAmount = dmg;

        return dmgInfo;
    }
    #endregion
}
#endregion
