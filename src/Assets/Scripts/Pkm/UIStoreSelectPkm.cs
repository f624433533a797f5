/*
 * Shows one party slot in the store's swap dialog. UpdatePanel fills the icon, name, level, HP
 * text and bar, status icon and one or two attribute icons from a PokemonData, or shows
 * placeholders with every sprite hidden when given null. A click forwards this slot to the
 * UIStoreSelectPkmInBag singleton, which tracks the chosen slot and toggles the marker through
 * SetSelectState. Awake must run before UpdatePanel so that the bar's normal colour is captured.
 */
using UnityEngine;

public class UIStoreSelectPkm : MonoBehaviour
{
    [SerializeField] UISprite spIcon;
    /// <summary>
    /// 名字
    /// </summary>
    [SerializeField] UILabel labName;
    [SerializeField] UILabel labLv;
    [SerializeField] UILabel labHp;
    /// <summary>
    /// 异常状态
    /// </summary>
    [SerializeField] UISprite spAbnormal;
    /// <summary>
    /// 属性图标
    /// </summary>
    [SerializeField] UISprite spAttribute;
    [SerializeField] UISprite spAttribute2;
    [SerializeField] UISprite spHpBar;
    /// <summary>
    /// 选中标识
    /// </summary>
    [SerializeField] UISprite spSelected;

    /// <summary>
    /// The bar's normal colour, replaced in Awake by the colour set on the bar. It is restored
    /// whenever HP is at or above 40%.
    /// </summary>
    Color old = Color.red;

    public void UpdatePanel(PokemonData data)
    {
        if (data == null)
        {
            // For an empty slot the text shows dashes and each sprite is hidden through alpha,
            // including the selection marker.
            spIcon.spriteName = string.Empty;
            labName.text = "-";
            labLv.text = "-";
            labHp.text = "-/-";
            spAbnormal.alpha = 0f;
            spAttribute.alpha = 0f;
            spAttribute2.alpha = 0f;
            spHpBar.fillAmount = 0f;
            spSelected.alpha = 0f;
        }
        else
        {
            PokemonDataInDB db = data.GetDatabase();
            spIcon.spriteName = db.icon;
            labName.text = db.GetName();
            labLv.text = data.lv.ToString();
            int maxhp = data.GetMaxHealth();
            int currhp = (int)data.hp;
            labHp.text = string.Format("{0}/{1}", currhp, maxhp);
            // The status icon starts visible; only the default branch below can hide it again.
            spAbnormal.alpha = 1f;
            switch (data.abnormal)
            {
                case AbnormalState.Burn:
                    spAbnormal.spriteName = "1 shaoshang";
                    break;
                case AbnormalState.Frozen:
                    spAbnormal.spriteName = "1 bingdong";
                    break;
                case AbnormalState.Palsy:
                    spAbnormal.spriteName = "1 mabi";
                    break;
                case AbnormalState.Poisoning:
                    spAbnormal.spriteName = "1 zhongdu";
                    break;
                case AbnormalState.Sleep:
                    spAbnormal.spriteName = "1 shuimian";
                    break;
                default:
                    // With no listed status, zero HP picks its own sprite and any other HP hides
                    // the icon.
                    if (currhp == 0)
                    {
                        spAbnormal.spriteName = "1 binsi";
                    }
                    else
                    {
                        spAbnormal.alpha = 0f;
                    }
                    break;
            }
            spAttribute.spriteName = BattleAttributeUtil.GetIconName(db.battleAttribute);
            // A zero second attribute means there is none, so its icon is hidden.
            if (data.battleAttribute2 != 0)
            {
                spAttribute2.spriteName = BattleAttributeUtil.GetIconName(data.battleAttribute2);
                spAttribute2.alpha = 1f;
            }
            else
            {
                spAttribute2.alpha = 0f;
            }
            spAttribute.alpha = 1f;
            // Multiplying by 1f first forces float division. For example, 30 of 100 HP gives 0.3,
            // which is under 0.4, so the bar turns red.
            spHpBar.fillAmount = 1f * currhp / maxhp;
            spHpBar.color = spHpBar.fillAmount < 0.4f ? Color.red : old;
            // A refresh always clears the marker; the owning list reselects through
            // SetSelectState.
            spSelected.alpha = 0f;
        }
    }

    public void SetSelectState(bool selected)
    {
        spSelected.alpha = selected ? 1f : 0f;
    }

    public void Release()
    {
        // Only the icon sprite is cleared; the labels and other sprites keep their last values.
        spIcon.spriteName = string.Empty;
    }

    void Awake()
    {
        old = spHpBar.color;
    }

    void OnClick()
    {
        UISingleton<UIStoreSelectPkmInBag>.Instance.ClickPkm(this);
    }

    void OnDestroy()
    {
        Release();
    }
}
