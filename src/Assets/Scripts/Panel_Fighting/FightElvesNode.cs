/*
 * One Pokemon slot in a battle list: both public Show overloads reduce their data to icon, name,
 * level and HP rate, and fill the slot through the private Show, which sets bUse and sets bDie
 * when the rate is zero or less; Hide frees the slot.
 */
using UnityEngine;

/// <summary> 精灵列表 / 目标选择中的一只精灵 </summary>
public class FightElvesNode : MonoBehaviour
{
    public UITexture elvesIcon;
    public UILabel elvesName;
    public UILabel elvesLevel;
    public UISlider hpBar;

    public bool bUse { get; private set; }
    public bool bDie { get; private set; }

    public void Show(Texture tex, UIPkmInBag data)
    {
        Show(tex, data.pkmName, data.level, data.hpRate);
    }

    public void Show(Texture tex, UIPkmNotInBag data)
    {
        Show(tex, data.pkmName, data.level, data.maxHp <= 0 ? 0 : 1f * data.hp / data.maxHp);
    }

    void Show(Texture tex, string pkmName, int level, float hpRate)
    {
        bUse = true;
        bDie = hpRate <= 0;
        gameObject.SetActive(true);
        elvesIcon.mainTexture = tex;
        elvesName.text = pkmName;
        elvesLevel.text = level.ToString();
        hpBar.value = hpRate;
    }

    public void Hide()
    {
        bUse = false;
        gameObject.SetActive(false);
    }
}
