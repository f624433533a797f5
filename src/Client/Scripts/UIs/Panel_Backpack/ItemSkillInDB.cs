/*
 * Fills one skill row in the backpack UI from GetSkill and its database entry. The name gets a
 * coloured, localized suffix chosen by damage type. The row also shows power, remaining/maximum
 * uses, and an attribute icon. If either the skill or its database entry is null, the labels keep
 * their previous text.
 */
using UnityEngine;

public class ItemSkillInDB : MonoBehaviour
{
    public GameObject item_Panel;
    public UILabel lab_SkillName;
    public UILabel lab_SkillPower;
    public UILabel lab_SkillPP;
    public UISprite sp_Attribute;
    public UISprite selectSprite;
    

    public SkillData GetSkill { get; set; }

    public void SetSkill()
    {
        if (GetSkill == null)
        {
            return;
        }
        
        SkillDataInDB skill = GetSkill.GetDatabase ();

        if (skill == null)
        {
            return;
        }

        // The [FFED00]...[-] markup colours only the suffix; damage types with no case show the
        // bare name.
        switch (skill.damageType) {
            case DamageType.Buff:
                lab_SkillName.text = skill.GetName() + "[FFED00]" + Localization.Get("k4048") + "[-]";
                break;
            case DamageType.Physical:
                lab_SkillName.text = skill.GetName() + "[FFED00]" + Localization.Get("k4046") + "[-]";
                break;
            case DamageType.Specific:
                lab_SkillName.text = skill.GetName() + "[FFED00]" + Localization.Get("k4047") + "[-]";
                break;
            default:
                lab_SkillName.text = skill.GetName();
                break;
        }
        
        lab_SkillPower.text = skill.power.ToString();
        // Shows the count held on this skill instance over the database maximum, e.g. 3/10.
        lab_SkillPP.text = GetSkill.times + "/" + skill.times;
        sp_Attribute.spriteName = skill.GetIconName();
    }
}
