/*
 * Shows one exchange-shop reward row and makes the exchange when its button is clicked. UpdateData
 * must run first, because UpdateExchangeBtn, ClickExchange and GetAward all read awardData. A
 * click with enough tickets takes the price, has Panel_ExChangeReward refresh every row and the
 * ticket label, and then grants the award by its type.
 */
using UnityEngine;
using DG.Tweening;

public class GameCenterAwardItem : MonoBehaviour
{
    [SerializeField]
    private UITexture icon;
    [SerializeField]
    private UILabel nameLabel;
    [SerializeField]
    private UILabel contentLabel;
    [SerializeField]
    private UILabel ticketLabel;
    [SerializeField]
    private UIButton exchangeBtn;
    [SerializeField]
    private UISprite exchangeBack;

	[HideInInspector]
	public GameCenterAwardData awardData;


    void Awake()
    {
        UIEventListener.Get(exchangeBtn.gameObject).onClick = ClickExchange;
    }
    public void SetIconTexture(Texture texture)
    {
        icon.mainTexture = texture;
    }

	public void UpdateData(GameCenterAwardData data)
	{
		awardData = data;
		nameLabel.text = data.awardName;
		contentLabel.text = data.awardContent;
		ticketLabel.text = data.needTicket.ToString();
	}

	public void UpdateExchangeBtn(int nowTicket)
	{
		// The backdrop is white when the price is affordable, an exact match included, and black
		// otherwise: 50 tickets against a price of 50 shows white.
		if(awardData.needTicket <= nowTicket)
		{
			exchangeBack.color = new Color (1, 1, 1);
		}else
		{
			exchangeBack.color = new Color (0, 0, 0);
		}
	}

	void ClickExchange(GameObject go)
	{
		// Without enough tickets only the refusal sound plays, and nothing else changes.
		if(DataManager.I.currData.GetGameCenterTicket() >= awardData.needTicket)
		{
			ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.Click);
			if (DataManager.I.currData.GetGameCenterTicket() >= awardData.needTicket)
			{
				// Tickets are taken and the rows refreshed before the award is granted.
				DataManager.I.currData.ChangeGCTicket(-awardData.needTicket);
				Panel_ExChangeReward.Instance.RefreshItem();
				GetAward();
			}
		}else
		{
			ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.UnClick);
		}
	}

	void GetAward()
	{
		// Each type grants awardData.num units and reports them through GetAwardsManager. An Item
		// whose id is unknown grants nothing, even though the tickets are already spent.
		switch (awardData.missionAward.awardType)
		{
			case AwardType.Gold:
			DataManager.I.currData.ChangeGold(awardData.num);
			MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(awardData.num, awardData.icon, awardData.awardName);
			break;
			case AwardType.Exp:
			DataManager.I.currData.exp2 += awardData.num;
			MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(awardData.num, awardData.icon, awardData.awardName);
			break;
			case AwardType.Diamond:
			DataManager.I.currData.ChangeDiamond(awardData.num);
			MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(awardData.num, awardData.icon, awardData.awardName);
			break;
			case AwardType.Item:
			int itemID = awardData.missionAward.data[0];
			Item item = MonoSingleton<ItemMgr>.Instance.GetItem(itemID);
			if (item != null)
            {
				DataManager.I.currData.UpdateItemAmount(itemID, awardData.num);
				MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(awardData.num, awardData.icon, awardData.awardName);
            }
			break;
			case AwardType.Pokemon:
			int pokemonID = awardData.missionAward.data[0];
			PokemonDataInDB pdid = PokemonMgr.Instance.GetPokemonDataInDB(pokemonID);
			if(pdid != null)
            {
                // One random Pokemon is rolled per unit of num. Each one captured opens its own
                // tip panel and reports the full num again.
                for(int i = 0; i < awardData.num; i++)
                {
                PokemonData pd1 = pdid.RandomPokemon(1);
                if(pd1 != null)
                {
				    DataManager.I.currData.CapturePokemon(pd1);
				    if (pd1 != null)
				    {
					    GameUIControl.Instance.LoadUINP(GameUIType.Panel_GetCeleMonsterData, (go) =>
					    {
						    go.GetComponent<UICapturedTip>().Open(CapturedTitle.GetANewPkm, pd1, null, true);
					    });
				    }
				    MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(awardData.num, awardData.icon, awardData.awardName);
                }
                }
            }
			
			break;
			case AwardType.AcPoint:
			DataManager.I.currData.achiPoint += awardData.num;
			MonoSingleton<GetAwardsManager>.Instance.SetAwardsItem(awardData.num, awardData.icon, awardData.awardName);
			break;
		}
	}

    void OnDestroy()
    {
        icon.mainTexture = null;
		awardData = null;
    }
}
