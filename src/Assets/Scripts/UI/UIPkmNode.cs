/*
 * A Pokemon row in a LAN bag view: the heal and gift buttons pass the row itself to UILanSystem,
 * and UpdatePanel redraws every field and shows each button only when its flag allows.
 */
using UnityEngine;

// A Pokemon row in a LAN bag view: icon, index, name, level, HP, attribute; heal or gift buttons.
public class UIPkmNode : MonoBehaviour
{
    [SerializeField] UITexture icon;
    [SerializeField] UILabel labIndex;
    [SerializeField] UILabel labName;
    [SerializeField] UILabel labLv;
    [SerializeField] UILabel labHp;
    [SerializeField] UISlider hpBar;
    [SerializeField] UITexture attribute;
    [SerializeField] GameObject btnHeal;
    [SerializeField] GameObject btnGift;

    void Awake()
    {
        UIEventListener.Get(btnHeal).onClick = go => UISingleton<UILanSystem>.Instance.ResetPkmHpAndPP(this);
        UIEventListener.Get(btnGift).onClick = go => UISingleton<UILanSystem>.Instance.SendPkmGift(this);
    }

    public void UpdatePanel(Texture icon, int index, string name, int lv, int hp, int maxHp, Texture attribute, bool canHeal, bool canGift)
    {
        this.icon.mainTexture = icon;
        labIndex.text = index.ToString();
        labName.text = name;
        labLv.text = lv.ToString();
        labHp.text = hp + "/" + maxHp;
        // Max HP of zero or less gives an empty bar instead of a division by zero; 45 of 90 gives
        // 0.5.
        hpBar.value = maxHp > 0 ? (float)hp / maxHp : 0f;
        this.attribute.mainTexture = attribute;
        btnHeal.SetActive(canHeal);
        btnGift.SetActive(canGift);
    }
}
