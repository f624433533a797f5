/*
 * Shows a detail popup for one equipped skill of the creature on the current details page. Start
 * hooks up each skill button and the accept button. ClickSkill maps the clicked button's position
 * to a skillEquiped index, fills an ElvesSkillNode, and then builds the labels from that node's
 * name and power text and from the database entry. Accept hides the popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class Panel_AbilityInfo : MonoBehaviour
{
    [SerializeField]
    private GameObject abilityinfo;
    [SerializeField]
    private GameObject abinfo_btnaccept;
    [SerializeField]
    private List<GameObject> skilllist;
    [SerializeField]
    private ElvesSkillNode skillinfo;
    [SerializeField]
    private UILabel skill_name;
    [SerializeField]
    private UILabel skill_power;
    [SerializeField]
    private UILabel skill_attribute;
    [SerializeField]
    private UILabel skill_des;

    private const int groupId = 503;

    private void Start()
    {
        for (int i = 0, count = skilllist.Count; i < count; i++)
        {
            UIEventListener.Get(skilllist[i]).onClick = ClickSkill;
        }
        UIEventListener.Get(abinfo_btnaccept).onClick = ClickAccept;
    }

    private void ClickSkill(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        List<PokemonData> pokemons = DataManager.I.currData.GetPokemons();
        // The current page number is used directly as an index into GetPokemons, so page order
        // must match that list.
        int currPage = Panel_Details.Instance.ReturnCurrPage();
        PokemonData pokemon = pokemons[currPage];
        // The button's position in skilllist selects the skill, so skilllist order must match
        // skillEquiped order.
        int skillIndex = skilllist.IndexOf(go);
        List<SkillData> skills = pokemon.skillEquiped;
        SkillDataInDB skillDB = skills[skillIndex].GetDatabase();
        abilityinfo.SetActive(true);
        // The node is fetched from the popup each time, which overwrites the serialized reference.
        skillinfo = abilityinfo.GetComponentInChildren<ElvesSkillNode>();
        skillinfo.Show(skillDB.attribute, skillDB.nameKey, skillDB.power, skills[skillIndex].times, skillDB.times, null, skillDB.damageType);
        // Name and power are read back from the node's labels after Show, so they match exactly
        // what the node displays.
        skill_name.text = string.Format(Localization.Get("k6000"), skillinfo.skillName.text);
        skill_power.text = string.Format(Localization.Get("k6001"), skillinfo.skillPower.text);
        skill_attribute.text = string.Format(Localization.Get("k6002"), GetAttributeName(skillDB.damageType));
        skill_des.text = string.Format(Localization.Get("k6003"), skillDB.GetDesc());
    }

    private string GetAttributeName(DamageType type)
    {
        string name = null;
        switch (type)
        {
            case DamageType.Buff:
                name = Localization.Get("k6004");
                break;
            case DamageType.Physical:
                name = Localization.Get("k6005");
                break;
            case DamageType.Specific:
                name = Localization.Get("k6006");
                break;
        }
        return name;
    }

    private void ClickAccept(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        abilityinfo.SetActive(false);
    }
}
