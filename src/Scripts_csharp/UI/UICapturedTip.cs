/*
 * Shows a popup describing a newly obtained Pokemon: name, handbook number, level, temper,
 * description, six ability stats and whether it went to the bag or to storage. Open fills the
 * labels at once, but root becomes visible and the accept callback is stored only when the icon
 * texture has loaded. Clicking accept runs the callback, unloads the icon's texture group and asks
 * GameUIControl to delete this panel.
 */
using System;
using UnityEngine;

public class UICapturedTip : UISingleton<UICapturedTip>
{
    /// <summary>
    /// Icon loads use this group id so ClickBtnAccept can release them with one UnLoad call.
    /// </summary>
    const int TexGroupId = 233333;
    const string TipsFormat = "k8223";
    const string BackPack = "k5013";
    const string PkmStore = "k5014";

    [SerializeField]
    GameObject  btnAccept;
    [SerializeField]
    UITexture   texIcon;
    [SerializeField]
    UILabel     labName;
    [SerializeField]
    UILabel     labNumber;
    [SerializeField]
    UILabel     labLevel;
    [SerializeField]
    UILabel     labTemper;
    [SerializeField]
    UILabel     labDesc;
    [SerializeField]
    UILabel     labHP;
    [SerializeField]
    UILabel     labATK;
    [SerializeField]
    UILabel     labSATK;
    [SerializeField]
    UILabel     labDEF;
    [SerializeField]
    UILabel     labSDEF;
    [SerializeField]
    UILabel     labSPE;
    [SerializeField]
    UILabel     labTips;
    [SerializeField]
    UILabel titleLab1;
    [SerializeField]
    UILabel titleLab2;
    [SerializeField]
    UILabel tipsLab;

    Action      _onAccept;
    /// <summary>
    /// Set on the first Open, so any further Open on this instance returns at once.
    /// </summary>
    bool        opening = false;

    void Awake()
    {
        UIEventListener.Get(btnAccept).onClick = ClickBtnAccept;
        // Root starts hidden; Open shows it from the texture load callback.
        root.SetActive(false);
    }

    /// <summary>
    /// 打开窗口。
    /// </summary>
    public void Open(CapturedTitle title, PokemonData captured, Action onAccept = null,bool tip=true)
    {
        if (opening)
        {
            return; 
        }
        ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.NewPet);
        opening = true;

        PokemonDataInDB pdb = captured.GetDatabase();
        
        labName.text = pdb.GetName();
        labNumber.text = pdb.handBookId;
        labLevel.text = captured.lv.ToString();
        labTemper.text = captured.GetTemperName();
        // The format string gets one argument: the backpack text when IsInBag is true, otherwise
        // the storage text.
        labTips.text = string.Format(Localization.Get(TipsFormat),
                                     captured.IsInBag() ? Localization.Get(BackPack) :
                                                          Localization.Get(PkmStore));
        labDesc.text = pdb.GetDesc();

        PokemonAbility ability = captured.GetAbility();
        labHP.text = ability.health.ToString();
        labATK.text = ability.attack.ToString();
        labSATK.text = ability.specificAttack.ToString();
        labDEF.text = ability.defence.ToString();
        labSDEF.text = ability.specificDefence.ToString();
        labSPE.text = ability.speed.ToString();

        ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(captured.GetDatabase().icon,
                                     TexGroupId,
        (Texture tex) =>
        {
            texIcon.mainTexture = tex;
            _onAccept = onAccept;
            root.SetActive(true);
        });
        tipsLab.gameObject.SetActive(tip);
        // These lines only switch title labels on; the enum's default value gets the same title as
        // CapANewPkm.
        if (title == CapturedTitle.GetCeleMonster)
            titleLab1.gameObject.SetActive(true);
        if (title == CapturedTitle.CapANewPkm || title == default(CapturedTitle))
            titleLab2.gameObject.SetActive(true);
    }

    void ClickBtnAccept(GameObject go)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.Click);
        if (_onAccept != null)
        {
            _onAccept();
        }
        // Cleared after the call so the callback runs at most once per Open.
        _onAccept = null;

        texIcon.mainTexture = null;
        if (ResourceMgr<Texture, TextureMgr>.Instance != null)
        {
            ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(TexGroupId);
        }
      
        GameUIControl.Instance.DeletePanel(gameObject);
    }
}
