/*
 * One exchange row. SetInfomation stores and shows the reward, amount and price. SetTexture loads
 * the reward icon, and SetColor shows the price in red when it can't be paid. A click checks the
 * coin balance, takes the price, applies the award, then has Panel_FC_Exchange refresh its
 * amounts.
 */
using UnityEngine;

// A row of the fight-club exchange: the reward, its price in exchange coins, and the exchange on click.
public class FC_Exchange_Element : MonoBehaviour
{
    public const int TexGroupId = 6061;

    [SerializeField]
    UITexture tex_Award;
    [SerializeField]
    UILabel lab_Amount;
    [SerializeField]
    UILabel lab_Need;
    [SerializeField]
    GameObject btn_Exchange;

    private int rewardId;
    private int rewardAmount;

    public int NeedAmount { get; private set; }

    void Awake()
    {
        UIEventListener.Get(btn_Exchange).onClick = ClickExchange;
    }

    public void SetTexture(string icon)
    {
        TextureMgr tmgr = ResourceMgr<Texture, TextureMgr>.Instance;
        // The texture is only assigned in the callback, once loading under group TexGroupId has
        // finished.
        tmgr.LoadUncompressed(icon, TexGroupId, () =>
        {
            tex_Award.mainTexture = tmgr.Get(icon, TexGroupId);
        });
    }

    public void SetInfomation(int rewardId, int rewardAmount, int needAmount)
    {
        this.rewardId = rewardId;
        this.rewardAmount = rewardAmount;
        NeedAmount = needAmount;
        lab_Amount.text = "x" + rewardAmount;
        lab_Need.text = needAmount.ToString();
    }

    public void SetColor(bool enough)
    {
        lab_Need.color = enough ? Color.white : Color.red;
    }

    void ClickExchange(GameObject go)
    {
        // The two WL rewards are paid in WL exchange coins; every other reward is paid in FC
        // exchange coins.
        int coin = rewardId == (int)ItemSpecial.WL_Card || rewardId == (int)ItemSpecial.WL_Kalos_CHAMPION
            ? (int)ItemSpecial.WL_ExchangeCoin : (int)ItemSpecial.FC_ExchangeCoin;
        GameData gd = DataManager.I.currData;
        // When there are not enough coins, a refusal sound plays and nothing changes.
        if (gd.GetItemAmount(coin, false) < NeedAmount)
        {
            ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.UnClick);
            return;
        }
        ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.Click);
        // The coins are taken before the award is applied. A false from ApplyAwards only skips the
        // award popup.
        gd.UpdateItemAmount(coin, -NeedAmount);
        MissionManager missionMgr = MonoSingleton<MissionManager>.Instance;
        if (missionMgr.ApplyAwards(rewardId, rewardAmount))
        {
            MissionAward award = missionMgr.GetAward(rewardId);
            MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(rewardAmount, award.icon, Localization.Get(award.titleKey));
        }
        // The panel refreshes whether or not the award applied.
        Panel_FC_Exchange.Instance.ChangeShowAmount();
    }
}
