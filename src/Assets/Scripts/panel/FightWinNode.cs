/*
 * Shows one creature's battle result: the experience gained, its name and level, up to three
 * ability increases, and an animated experience bar. Show fills the static labels and the ability
 * rows, then loads the icon asynchronously, and only the load callback starts ShowRefreshValues.
 * That coroutine picks LevelUp or NotLevelUped. Both paths step the slider by 0.01 every 0.05
 * seconds and use AddStepExp to keep the integer experience label in step with the bar. Start
 * wires tween-finish handlers that hide the effect objects, so it has to run before any effect
 * plays. bUse tells callers whether the node is currently showing a result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FightWinNode : MonoBehaviour
{
    public UITexture elvesIcon;
    public UILabel elvesName;
    public UILabel elvesLevel;
    public UISlider expSP;
    public UILabel expVal;
    public UISprite levelUpSP;
    public List<FightWinNode_AttUp> attUpList;
    public UILabel lab;
    public GameObject double_S_nengli;
    public GameObject double_S_Exp;
    public GameObject ps_tex;
    private TweenAlpha ta_ps;
    private TweenScale ts_ps;
    public GameObject ps_tex2;
    private TweenAlpha ta_ps2;
    public TweenAlpha ta_zhezhao;
    [SerializeField]
    private GameObject lab_TopAtt;
    /// <summary>
    /// Resource group passed to the texture loader when the icon is requested.
    /// </summary>
    private int groupId = 206;

    public bool bUse { get; private set; }

    private void Start()
    {
        ta_zhezhao.gameObject.SetActive(false);
        // The mask tween deactivates its own object when it finishes, so the flash from
        // PlayLevelUpEffect lasts only as long as the tween.
        ta_zhezhao.SetOnFinished(new EventDelegate(() =>
        {
            ta_zhezhao.gameObject.SetActive(false);
        }));
        ta_ps = ps_tex.GetComponent<TweenAlpha>();
        ts_ps = ps_tex.GetComponent<TweenScale>();
        ts_ps.SetOnFinished(new EventDelegate(() =>
        {
            ps_tex.SetActive(false);
        }));
        ps_tex.SetActive(false);
        expSP.value = 0f;
        ta_ps2 = ps_tex2.GetComponent<TweenAlpha>();
        ps_tex2.SetActive(false);
    }

    public void Show(UIInfo info)
    {
        bUse = true;
        gameObject.SetActive(true);
        lab_TopAtt.SetActive(false);
        // Shows the total experience gained across every level crossed, not just curExp minus
        // oldExp.
        lab.text = CalcGetExp(info.expInfos, info.oldExp, info.curExp, info.LevelUped()).ToString();
        elvesName.text = info.pokemonName;
        elvesLevel.text = info.oldLevel.ToString();
        double_S_nengli.SetActive(info.doubleAbilitiesUp);
        double_S_Exp.SetActive(info.doubleExpUp);
        levelUpSP.gameObject.SetActive(true);
        // Every row is hidden first so that rows from a previous Show do not linger when fewer
        // increases apply now.
        foreach (FightWinNode_AttUp attUp in attUpList)
        {
            attUp.Hide();
        }

        PokemonAbility abilitiesUp = info.abilitiesUp;
        int shownCount = 0;
        // Ability indices 0 to 5 map to localization keys k8068 to k8073, and only positive values
        // get a row, in order, capped at three. For example, values 0,2,0,5,1,4 fill rows for
        // indices 1, 3 and 4, and index 5 is dropped. attUpList therefore needs at least three
        // entries.
        for (int i = 0; i < 6; i++)
        {
            int value = abilitiesUp.GetAbilityParam(i);
            if (value > 0)
            {
                attUpList[shownCount].Show(Localization.Get("k" + (8068 + i)), value);
                shownCount++;
                if (shownCount >= 3)
                    break;
            }
        }

        // At the maximum, the single top-attribute label replaces all ability rows.
        if (info.isMaxStruggling)
        {
            for (int i = 0; i < attUpList.Count; i++)
            {
                attUpList[i].Hide();
            }
            lab_TopAtt.SetActive(true);
        }

        // The bar animation waits for the icon texture, so nothing animates until the load
        // callback runs.
        ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(info.iconName, groupId, (Texture tex) =>
        {
            elvesIcon.mainTexture = tex;
            StartCoroutine(ShowRefreshValues(info));
        });
    }

    private ExpInfo GetExpInfo(UIInfo info, int level)
    {
        ExpInfo result = null;
        for (int i = 0; i < info.expInfos.Count; i++)
        {
            if (info.expInfos[i].curLv == level)
                result = info.expInfos[i];
        }
        return result;
    }

    public float Calc(float rate, float t)
    {
        return rate / t;
    }

    private IEnumerator ShowRefreshValues(UIInfo info)
    {
        ps_tex2.SetActive(true);
        ta_ps2.ResetToBeginning();
        ta_ps2.PlayForward();
        // The choice depends on whether the creature gained a level, which decides between
        // per-level fills and one partial fill.
        if (!info.LevelUped())
            StartCoroutine(NotLevelUped(info));
        else
            StartCoroutine(LevelUp(info));
        yield return null;
    }

    /// <summary>
    /// 每一步增加的经验，小数部分累积到 remainder 中
    /// </summary>
    private int AddStepExp(float eachAddExp, ref float remainder)
    {
        // Whole units are added at once and fractions carry over in remainder. For example, with
        // 2.4 per step the steps add 2 (remainder 0.4), 2 (remainder 0.8), then 3 (remainder 1.2
        // becomes 0.2 after the carry).
        int added = 0;
        if (eachAddExp >= 1f)
        {
            int whole = Mathf.FloorToInt(eachAddExp);
            added += whole;
            remainder += eachAddExp - whole;
        }
        else
        {
            remainder += eachAddExp;
        }
        if (remainder >= 1f)
        {
            int carry = Mathf.FloorToInt(remainder);
            added += carry;
            remainder -= carry;
        }
        return added;
    }

    private void PlayLevelUpEffect()
    {
        ta_zhezhao.gameObject.SetActive(true);
        ta_zhezhao.ResetToBeginning();
        ps_tex.SetActive(true);
        ta_ps.ResetToBeginning();
        ts_ps.ResetToBeginning();
        ta_ps.PlayForward();
        ts_ps.PlayForward();
        ta_zhezhao.PlayForward();
    }

    private IEnumerator LevelUp(UIInfo info)
    {
        int currLevel = info.oldLevel;
        // Animates each completed level from oldLevel up to newLevel, one full bar per level.
        while (currLevel < info.newLevel)
        {
            ExpInfo expInfo = GetExpInfo(info, currLevel);
            bool isFirstLevel = currLevel == info.oldLevel;
            int currExp = isFirstLevel ? info.oldExp : 0;
            // Only the first level starts from the old experience fraction; later levels start
            // from an empty bar.
            float oldRate = isFirstLevel ? info.oldExp * 1f / expInfo.maxExp : 0f;
            float currRate = 1f - oldRate;
            // The bar advances 0.01 per step, so it needs currRate / 0.01 steps, each adding this
            // much experience. For example, maxExp 200 and oldExp 50 give oldRate 0.25, currRate
            // 0.75, eachAddExp 2, and 75 steps.
            float eachAddExp = (expInfo.maxExp - currExp) * 0.01f / currRate;
            float needadd = 0f;
            expSP.value = oldRate;
            expVal.text = currExp + "/" + expInfo.maxExp;
            while (true)
            {
                expSP.value += 0.01f;
                currExp += AddStepExp(eachAddExp, ref needadd);
                expVal.text = currExp + "/" + expInfo.maxExp;
                // A full bar ends the level, and the label is forced to max/max so rounding drift
                // in currExp never shows.
                if (expSP.value >= 1f)
                {
                    PlayLevelUpEffect();
                    expSP.value = 1f;
                    expVal.text = expInfo.maxExp + "/" + expInfo.maxExp;
                    yield return new WaitForSeconds(0.8f);
                    break;
                }
                yield return new WaitForSeconds(0.05f);
            }
            currLevel++;
            elvesLevel.text = currLevel.ToString();
        }

        // After the levels are done, the bar fills from zero up to the final rate. For example,
        // curExp 30 with a rate of 0.3 adds 1 per step over 30 steps.
        float lastRate = info.ExpRate();
        float lastEachAddExp = info.curExp * 0.01f / lastRate;
        float lastNeedadd = 0f;
        expSP.value = 0f;
        expVal.text = "0/" + info.expMax;
        int lastExp = 0;
        while (true)
        {
            // At level 100 no final fill runs, and the bar shows Max/Max at once.
            if (currLevel == 100)
            {
                expVal.text = "Max/Max";
                expSP.value = 1f;
                ps_tex2.SetActive(false);
                break;
            }
            expSP.value += 0.01f;
            lastExp += AddStepExp(lastEachAddExp, ref lastNeedadd);
            expVal.text = lastExp + "/" + info.expMax;
            // On reaching the target rate, the bar and label snap to the exact final values.
            if (expSP.value >= info.ExpRate())
            {
                expSP.value = info.ExpRate();
                expVal.text = info.curExp + "/" + info.expMax;
                ps_tex2.SetActive(false);
                break;
            }
            yield return new WaitForSeconds(0.05f);
        }
        yield return null;
    }

    private IEnumerator NotLevelUped(UIInfo info)
    {
        // Only the gained portion is animated. For example, 60 gained over 0.3 of bar travel adds
        // 2 experience per 0.01 step.
        int needshowExp = info.curExp - info.oldExp;
        float oldRate = info.oldExp * 1f / info.expMax;
        float currRate = info.ExpRate() - oldRate;
        float eachAddExp = needshowExp * 0.01f / currRate;
        float needadd = 0f;
        expSP.value = oldRate;
        expVal.text = info.oldExp + "/" + info.expMax;
        int currExp = info.oldExp;
        while (true)
        {
            expSP.value += 0.01f;
            // The max-level check runs after the first increment, so at level 100 the bar jumps
            // straight to full.
            if (info.newLevel == 100)
            {
                expVal.text = "Max/Max";
                expSP.value = 1f;
                ps_tex2.SetActive(false);
                break;
            }
            currExp += AddStepExp(eachAddExp, ref needadd);
            expVal.text = currExp + "/" + info.expMax;
            if (expSP.value >= info.ExpRate())
            {
                expSP.value = info.ExpRate();
                expVal.text = info.curExp + "/" + info.expMax;
                ps_tex2.SetActive(false);
                break;
            }
            yield return new WaitForSeconds(0.05f);
        }
    }

    public int CalcGetExp(List<ExpInfo> expinfo, int oldexp, int curexp, bool isLevel)
    {
        int total = 0;
        for (int i = 0; i < expinfo.Count; i++)
        {
            if (i == 0)
            {
                if (isLevel)
                    total += expinfo[i].maxExp - oldexp;
                else
                    total += curexp - oldexp;
            }
            else if (i == expinfo.Count - 1)
            {
                total += curexp;
            }
            else
            {
                total += expinfo[i].maxExp;
            }
        }
        return total;
    }

    public void Hide()
    {
        // Clearing bUse marks the node free for reuse.
        bUse = false;
        gameObject.SetActive(false);
    }
}
