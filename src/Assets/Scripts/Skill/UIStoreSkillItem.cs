/*
 * Shows one skill row. UpdatePanel writes the localized name with a coloured suffix chosen by
 * damage type, the power, and the remaining over maximum PP. When the skill or its database entry
 * is missing, it hides the whole row and shows dash placeholders.
 */
using UnityEngine;

public class UIStoreSkillItem : MonoBehaviour
{
    public UILabel labName;
    public UILabel labPower;
    public UILabel labPP;
    public UISprite spIcon;

    UIWidget _widget;
    /// <summary>
    /// Looks up the row's own UIWidget once and caches it; its alpha shows or hides the whole row.
    /// </summary>
    UIWidget widget
    {
        get
        {
            if (_widget == null)
            {
                _widget = GetComponent<UIWidget>();
            }
            return _widget;
        }
    }

    public void UpdatePanel(SkillData sd)
    {
        if (sd == null)
        {
            ResetPanel();
            return;
        }
        SkillDataInDB db = sd.GetDatabase();
        if (db == null)
        {
            ResetPanel();
            return;
        }
        widget.alpha = 1;
        switch (db.damageType)
        {
            case DamageType.Buff:
                // The bracketed codes are label markup: the suffix is drawn in the given colour,
                // and [-] ends the colour.
                labName.text = Localization.Get(db.nameKey) + "[FFED00]" + Localization.Get("k4048") + "[-]";
                break;
            case DamageType.Physical:
                labName.text = Localization.Get(db.nameKey) + "[FFED00]" + Localization.Get("k4046") + "[-]";
                break;
            case DamageType.Specific:
                labName.text = Localization.Get(db.nameKey) + "[FFED00]" + Localization.Get("k4047") + "[-]";
                break;
            default:
                labName.text = Localization.Get(db.nameKey);
                break;
        }
        labPower.text = string.Format("[b]{0}[/b]", db.power.ToString());
        // For example, 5 uses left out of 15 shows as a bold 5/15.
        labPP.text = string.Format("[b]{0}[/b]", sd.times + "/" + db.times.ToString());
        spIcon.alpha = 1;
        spIcon.spriteName = db.GetIconName();
    }

    /// <summary>
    /// 重置界面
    /// </summary>
    void ResetPanel()
    {
        // Hiding the widget hides the row; the labels still get placeholder text for when it is
        // shown again.
        widget.alpha = 0;
        labName.text = "[b]-[/b]";
        labPower.text = "[b]-[/b]";
        labPP.text = "[b]-[/b]";
        spIcon.alpha = 0;
    }
}
