/*
 * Fills one skill row or hides it. Show writes the labels, then multiplies the skill's attribute
 * against each defender attribute through BattleDataMgr.GetBADS; a buff skill or a null list keeps
 * the scale at 1, which hides the effect label.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary> 技能列表的一行: 属性, 名称, 威力, PP, 对防守方属性的倍率 </summary>
public class ElvesSkillNode : MonoBehaviour
{
    public UISprite attrIcon;
    public UILabel skillName;
    public UILabel skillType;
    public UILabel skillPower;
    public UILabel skillPP;
    public UILabel effect;

    public void Show(int attribute, string nameKey, int power, int times, int maxTimes, List<int> defenceAttribute, DamageType damageType)
    {
        gameObject.SetActive(true);
        attrIcon.spriteName = BattleAttributeUtil.GetIconName(attribute);
        skillName.text = Localization.Get(nameKey);
        // Buff and physical each have their own key, and any other damage type takes the third.
        skillType.text = Localization.Get(damageType == DamageType.Buff ? "k4048" : damageType == DamageType.Physical ? "k4046" : "k4047");
        skillPower.text = power.ToString();
        skillPP.text = times + "/" + maxTimes;
        float scale = 1f;
        if (defenceAttribute != null && damageType != DamageType.Buff)
        {
            for (int i = 0; i < defenceAttribute.Count; i++)
                scale *= BattleDataMgr.Instance.GetBADS(attribute, defenceAttribute[i]);
        }
        // Multipliers that cancel hide the label too: 2 and 0.5 give 1, while 2 and 2 show x4.
        effect.gameObject.SetActive(scale != 1f);
        effect.text = "x" + scale;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
