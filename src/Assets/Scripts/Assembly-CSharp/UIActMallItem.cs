/*
 * Shows one activity-mall offer and handles its purchase. SetInfo stores the amount, price, award
 * id and payment type, resolves the award into a title and icon, and wires the buy button. A click
 * checks the balance for the payment type, grants the reward, and only then deducts the price
 * through Pay. ResetParticle chooses which of up to two particle effects stays visible based on
 * the price.
 */
using UnityEngine;
using System.Collections.Generic;
using System;



public class UIActMallItem : MonoBehaviour
{

    public int Amount{get;private set;}
    public double Price{get;private set;}
    public int AwardId{get;private set;}
    public int Id{get;private set;}
	
	[SerializeField]	private UILabel lab_Name;
	[SerializeField]	private UISprite sp_icon;
	[SerializeField]	private UILabel lab_desc;
	[SerializeField]	private GameObject btn_Buy;
	[SerializeField]	private UISprite sp_type;
	[SerializeField]	private UILabel lab_price;

	[System.NonSerialized]	public string awardId = string.Empty;
	private MissionAward ma;
	private Act_Mall.ActMall_PayType type;
	private PokemonDataInDB db;
	
	[SerializeField]	private List<ParticleSystem> ps;
	
	public void SetInfo(int amount, string desc, double price, int awardId, Act_Mall.ActMall_PayType t, int id)
	{
		this.Amount = amount;
		this.Price = price;
		this.AwardId = awardId;
		this.type = t;
        this.Id = id;
		// The award's first data entry is tried first as an item id and then as a pokemon id. When
		// it resolves to a pokemon, db is set, and the click takes the capture path instead of
		// applying the award.
		ma = MissionManager.Instance.GetAward(AwardId);
		if(ma != null)
		{
			lab_Name.text = "[b]" + Localization.Get(ma.titleKey);
			
			Item item = ItemMgr.Instance.GetItem(ma.data[0]);
			if(item != null)
			{
				sp_icon.spriteName = item.database.icon;
			}
			else
			{ //精灵
				db = PokemonMgr.Instance.GetPokemonDataInDB(ma.data[0]);
				if(db != null)
				{
					sp_icon.spriteName = db.icon;
				}
			}
			
			lab_desc.text = desc;
			
		}
		else
		{
			// On a failed lookup, only the name, icon and description stay unset; the price and
			// the buy button are still configured.
			Debug.LogWarning("奖励获取失败：" + AwardId);
		}
		
		
		// Payment types other than Gold and Diamond leave sp_type's sprite unchanged.
		if(this.type == Act_Mall.ActMall_PayType.Gold)
		{
			sp_type.spriteName = "icon_Resource_jinbi";
		}
		else if(this.type == Act_Mall.ActMall_PayType.Diamond)
		{
			sp_type.spriteName = "g_5";
		}

		lab_price.text = "[b]" + this.Price;
		
		UIEventListener.Get(btn_Buy).onClick = delegate(GameObject go )
		{
			// Each branch returns before granting anything when the balance is short; a payment
			// type with no branch here skips the check.
			if(this.type == Act_Mall.ActMall_PayType.Gold)
			{
				if(DataManager.I.currData.GetGold() < Price)
				{
					MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k4005"));
					Debug.LogWarning("金币不足！");
					return;
				}
			}
			else if(this.type == Act_Mall.ActMall_PayType.Diamond)
			{
				if(DataManager.I.currData.GetDiamond() < Price)
				{

					MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k4006"));
					Debug.LogWarning("钻石不足！");
					return;
				}
			}
			else if(this.type == Act_Mall.ActMall_PayType.Game_Exchang_ticket)
			{
				if(DataManager.I.currData.GetGameCenterTicket() < price)
				{
					
					MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k4007"));
					Debug.LogWarning("游戏券不足");
					return ;
				} 
			}
            else if(this.type == Act_Mall.ActMall_PayType.ST_fragment)
            {
                if(DataManager.I.currData.GetItemAmount(3101) < price)
                { 
                    MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k4008"));
                    Debug.LogWarning("时空之尘不足");
                    return ;   
                }
            }
			
			// For a pokemon reward, payment happens inside the panel-load callback, so nothing is
			// deducted if the capture fails or the panel never loads.
			if(db != null)
			{
				PokemonData pd = db.RandomPokemon(1);
				if(pd != null)
				{
					if(DataManager.I.currData.CapturePokemon(pd))
					{
						GameUIControl.Instance.LoadUINP( GameUIType.Panel_GetCeleMonsterData , delegate(GameObject go2)
						{
							go2.SetActive(false);
							go2.transform.parent = Panel_ActMall.Instance.itemRoot.gameObject.transform ;
							go2.transform.localPosition = new Vector3(0f,0f,0f);
							go2.SetActive(true);
							go2.GetComponent<UICapturedTip>().Open(CapturedTitle.GetANewPkm , pd , null);
                            Pay();
						});
					}
				}
				else
				{
					Debug.LogWarning("获得精灵失败" + ma.hashId);
				}
			}
			else
			{
				// ApplyAwards gets one award id with its amount; payment follows only when it
				// reports success.
				if(MissionManager.Instance.ApplyAwards( new List<int>{AwardId}, new List<int>{Amount} ))
				{
					Pay();
				}
				else
				{
					Debug.LogWarning("购买异常:" + AwardId);
				}

			}
			
		};
	}

	public void ResetParticle()
	{
        if(ps.Count == 1)
        {
            UnifiedChange.ResetShader(ps[0].gameObject.GetComponentInParent<Transform>());
        }
        else if(ps.Count == 0)
        {
            Debug.Log("活動商城特效為空");
        }
        else
        {
            // With two or more effects, a price of 30 or less keeps ps[0] and hides ps[1], while a
            // price such as 45 keeps ps[1] and hides ps[0]. GetComponentInParent returns the
            // effect's own Transform first.
            if(Price <= 30)
            {
                UnifiedChange.ResetShader(ps[0].gameObject.GetComponentInParent<Transform>());
                ps[1].gameObject.SetActive(false);
            }
            else
            {
                UnifiedChange.ResetShader(ps[1].gameObject.GetComponentInParent<Transform>());
                ps[0].gameObject.SetActive(false);
            }
            
        }
		
	}

	/// <summary>
	/// Deducts the price from the balance that matches the payment type. The int cast truncates, so
	/// a price of 19.9 removes 19, and unlisted payment types deduct nothing.
	/// </summary>
	private void Pay()
	{
		if(this.type == Act_Mall.ActMall_PayType.Gold)
		{
			DataManager.I.currData.ChangeGold(-(int)Price);
		}
		else if(this.type == Act_Mall.ActMall_PayType.Diamond)
		{
			DataManager.I.currData.ChangeDiamond(-(int)Price);
		}
		else if(this.type == Act_Mall.ActMall_PayType.Game_Exchang_ticket)
		{
			DataManager.I.currData.ChangeGCTicket(-(int)Price);
		}
        else if(this.type == Act_Mall.ActMall_PayType.ST_fragment)
        {
            DataManager.I.currData.UpdateItemAmount(3101,-(int)Price);
        }
	}
}
