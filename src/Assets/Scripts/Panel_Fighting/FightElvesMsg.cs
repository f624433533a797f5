/*
 * Fills the battle info box of one Pokemon from a UIPkmNotInBag and keeps it in step during the
 * battle. Use fills every field, shows the box and clears the status and buff icons. Refresh sets
 * the HP text at once while a coroutine slides the bar to the new rate over half a second and then
 * calls back. RefreshIcons redraws the icons, and Nonuse hides the box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary> 场上精灵的信息框: 名称, 等级, 属性, 血条, 异常与buff图标 </summary>
public class FightElvesMsg : MonoBehaviour
{
    public UILabel pkmName;
    public UILabel pkmLevel;
    public UILabel hpValue;
    public UISlider hpBar;
    public UISprite attrIcon;
    public UISprite attrIcon2;
    public UISprite abnIcon;
    public List<UISprite> buffIcons = new List<UISprite>();

    public bool isUse { get; private set; }

    public void Use(UIPkmNotInBag data)
    {
        isUse = true;
        gameObject.SetActive(true);
        pkmName.text = data.pkmName;
        pkmLevel.text = data.level.ToString();
        attrIcon.spriteName = BattleAttributeUtil.GetIconName(data.attribute);
        attrIcon2.spriteName = BattleAttributeUtil.GetIconName(data.attribute2);
        hpBar.value = HpRate(data);
        hpValue.text = data.hp + "/" + data.maxHp;
        RefreshIcons(string.Empty, new List<string>());
    }

    public void Nonuse()
    {
        isUse = false;
        gameObject.SetActive(false);
    }

    /// <summary> 血条滑动到新的血量 </summary>
    public void Refresh(UIPkmNotInBag data, Action onEnd)
    {
        hpValue.text = data.hp + "/" + data.maxHp;
        StartCoroutine(SlideHp(HpRate(data), onEnd));
    }

    IEnumerator SlideHp(float to, Action onEnd)
    {
        float from = hpBar.value;
        for (float t = 0; t < 0.5f; t += Time.deltaTime)
        {
            hpBar.value = Mathf.Lerp(from, to, t / 0.5f);
            yield return null;
        }
        // The loop stops before t reaches 0.5, so this sets the exact end value before onEnd runs.
        hpBar.value = to;
        if (onEnd != null) onEnd();
    }

    public void RefreshIcons(string abn, List<string> icons)
    {
        abnIcon.gameObject.SetActive(!string.IsNullOrEmpty(abn));
        abnIcon.spriteName = abn;
        for (int i = 0; i < buffIcons.Count; i++)
        {
            // Slots past the list's count are hidden, and names past the slot count are dropped;
            // with three slots and one name, slot 0 shows it and slots 1 and 2 hide.
            buffIcons[i].gameObject.SetActive(i < icons.Count);
            if (i < icons.Count) buffIcons[i].spriteName = icons[i];
        }
    }

    static float HpRate(UIPkmNotInBag data)
    {
        // Max HP of zero or less gives an empty bar instead of a division by zero; 30 of 120 gives
        // 0.25.
        return data.maxHp <= 0 ? 0 : 1f * data.hp / data.maxHp;
    }
}
