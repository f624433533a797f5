using System;
using UnityEngine;

/// <summary>
/// Handles all the logic related to a Pokemon slot. Will re-set the slot should the input Pokemon be null.
/// </summary>
public class UIPokemonSlot : MonoBehaviour
{
    /// <summary>
    /// Icon of the Pokemon.
    /// </summary>
    public UISprite spIcon;
    /// <summary>
    /// Attribute of the Pokemon.
    /// </summary>
    [SerializeField] private UISprite spAttribute;
    [SerializeField] private UISprite spAttribute2;
    /// <summary>
    /// Health bar of the Pokemon.
    /// </summary>
    [SerializeField] private UISprite spHealth;
    /// <summary>
    /// Condition of the Pokemon.
    /// </summary>
    [SerializeField] private UISprite spAbnormal;
    /// <summary>
    /// Name label of the Pokemon.
    /// </summary>
    [SerializeField] private UILabel labName;
    /// <summary>
    /// Health label of the Pokemon.
    /// </summary>
    [SerializeField] private UILabel labHealth;
    /// <summary>
    /// Lv. label of the Pokemon.
    /// </summary>
    [SerializeField] private UILabel labLv;
    /// <summary>
    /// Fade triangle icon.
    /// </summary>
    [SerializeField] private UISprite trianIcon;
    /// <summary>
    /// Rating icon of the Pokemon.
    /// </summary>
    [SerializeField] private UISprite spRareRank;

    #region Button Response

    /// <summary>
    /// Handles the on click event to the UI slot.
    /// </summary>
    private void OnClick()
    {
        UISingleton<UIPokemonMenu>.Instance.OnClick(this);
    }
    /// <summary>
    /// Handles the on drag start event.
    /// </summary>
    private void OnDragStart()
    {
        UISingleton<UIPokemonMenu>.Instance.OnDragStart(this);
    }
    /// <summary>
    /// Handles the on drag out event.
    /// </summary>
    private void OnDragOut()
    {
        UISingleton<UIPokemonMenu>.Instance.OnDragOut(this);
    }
    /// <summary>
    /// Handles the on drag over event.
    /// </summary>
    private void OnDragOver()
    {
        UISingleton<UIPokemonMenu>.Instance.OnDragOver(this);
    }
    /// <summary>
    /// Handles the on drag end event.
    /// </summary>
    private void OnDragEnd()
    {
        UISingleton<UIPokemonMenu>.Instance.OnDragEnd();
    }

    #endregion

    #region Panel Handling

    /// <summary>
    /// Updates the display panel based on the Pokemon data profided. If the Pokemon data is null, will reset the panel.
    /// </summary>
    /// <param name="pd"></param>
    public void UpdatePanel(PokemonData pd)
    {
        if (pd == null)
        {
            ResetPanel();
            return;
        }

        PokemonDataInDB pm = pd.GetDatabase();
        if (pm == null)
        {
            ResetPanel();
            return;
        }

        labName.text = pm.GetName();
        labLv.text = pd.lv.ToString();
        labHealth.text = pd.GetHealthBarString();
        spAttribute.alpha = 1;
        SetHealth(pd);
        spAttribute.spriteName = BattleAttributeUtil.GetIconName(pm.battleAttribute);
        if (pd.battleAttribute2 != 0)
        {
            spAttribute2.gameObject.SetActive(true);
            spAttribute2.spriteName = BattleAttributeUtil.GetIconName(pd.battleAttribute2);
        }
        else
        {
            spAttribute2.spriteName = string.Empty;
            spAttribute2.gameObject.SetActive(false);
        }
        SetAbnormal(pd);
        trianIcon.alpha = 1;
        spIcon.spriteName = pm.icon;

        switch (pm.rare)
        {
            case PkmRare.Rare:
                spRareRank.GetComponent<UILocalize>().key = "Ordinary";
                spRareRank.spriteName = Localization.Get("Ordinary");
                break;
            case PkmRare.HighRare:
                spRareRank.GetComponent<UILocalize>().key = "Elite";
                spRareRank.spriteName = Localization.Get("Elite");
                break;
            case PkmRare.SuperRare:
                spRareRank.GetComponent<UILocalize>().key = "Rare";
                spRareRank.spriteName = Localization.Get("Rare");
                break;
            case PkmRare.UltraRare:
                spRareRank.GetComponent<UILocalize>().key = "Celestial";
                spRareRank.spriteName = Localization.Get("Celestial");
                break;
            default:
                break;
        }
        spRareRank.alpha = 1;
    }
    /// <summary>
    /// Sets the abnormal condition based on the Pokemon data provided.
    /// </summary>
    /// <param name="pd"></param>
    private void SetAbnormal(PokemonData pd)
    {
        string[] abnormals = new string[9] { string.Empty, "1 zhongdu", "1 shaoshang", "1 mabi", "1 shuimian", "1 bingdong", "1 huanlun", "1 haipa", "1 binsi" };
        string key = abnormals[(int)pd.abnormal];

        if (pd.hp <= 0)
        {
            key = abnormals[8];
        }

        spAbnormal.GetComponent<UILocalize>().key = key;
        spAbnormal.spriteName = Localization.Get(key);
    }
    /// <summary>
    /// Sets the health of the Pokemon.
    /// </summary>
    /// <param name="pd"></param>
    private void SetHealth(PokemonData pd)
    {
        float rate = pd.GetHealthRate();
        spHealth.fillAmount = rate;

        Color color;
        if (rate <= 0.33)
        {
            color = new Color(1, 0.14509805f, 0.078431375f);
        }
        else if (rate <= 0.66)
        {
            color = new Color(1, 0.5372549f, 0.078431375f);
        }
        else
        {
            color = new Color(0.52156866f, 1, 0.08235294f);
        }
        spHealth.color = color;
    }

    /// <summary>
    /// Resets the content of the panel to their default values and content.
    /// </summary>
    private void ResetPanel()
    {
        labName.text = "-";
        labLv.text = "-";
        labHealth.text = "-/-";
        spAttribute.alpha = 0;
        spHealth.fillAmount = 0;
        spIcon.spriteName = string.Empty;
        trianIcon.alpha = 0.3f;
        spAbnormal.spriteName = string.Empty;
        spRareRank.alpha = 0;
    }

    #endregion
}
