using System;
using System.Collections.Generic;
using UnityEngine;

// One offer of the monster exchange: a Pokemon at a level, for an amount of gold (4001) or diamonds (4003).
[Serializable]
public class MonsterExchangeOffer
{
    public int pokemonId;
    public int lv;
    public int payId;
    public int price;
}

// The monster exchange an NPC offers (FunctionUIs.MonsterExchange): its offers (set on the prefab) as rows under the
// table, a click pays gold or diamonds (Panel_Money shows them) for the Pokemon, which UICapturedTip then shows.
public class Panel_MonsterExchange : MonoBehaviour
{
    public const int Gold = 4001;

    [SerializeField]
    private List<MonsterExchangeOffer> offers = new List<MonsterExchangeOffer>();
    [SerializeField]
    private UITable table;
    [SerializeField]
    private GameObject itemPrefab;
    [SerializeField]
    private GameObject btnClose;

    void Awake()
    {
        UIEventListener.Get(btnClose).onClick = go =>
        {
            ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
            UISingleton<Panel_Money>.Instance.Show(false, 0f);
            GameUIControl.Instance.DeletePanel(gameObject);
        };
    }

    public void Show()
    {
        for (int i = 0; i < offers.Count; i++)
        {
            MonsterExchangeOffer offer = offers[i];
            GameObject row = NGUITools.AddChild(table.gameObject, itemPrefab);
            row.name = i.ToString();
            row.transform.Find("labName").GetComponent<UILabel>().text = PokemonMgr.Instance.GetPokemonDataInDB(offer.pokemonId).GetName();
            row.transform.Find("labPrice").GetComponent<UILabel>().text = offer.price.ToString();
            UIEventListener.Get(row).onClick = go => Exchange(offer);
        }
        table.Reposition();
    }

    private void Exchange(MonsterExchangeOffer offer)
    {
        ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
        GameData data = DataManager.I.currData;
        bool gold = offer.payId == Gold;
        if ((gold ? data.GetGold() : data.GetDiamond()) < offer.price)
        {
            UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get(gold ? "k8184" : "k5037"));
            return;
        }
        PokemonData pd = PokemonMgr.Instance.GetPokemonDataInDB(offer.pokemonId).RandomPokemon(offer.lv);
        if (!data.CapturePokemon(pd))
        {
            return;
        }
        if (gold)
        {
            data.ChangeGold(-offer.price);
        }
        else
        {
            data.ChangeDiamond(-offer.price);
        }
        GameUIControl.Instance.LoadUINP(GameUIType.Panel_GetCeleMonsterData, go =>
        {
            go.GetComponent<UICapturedTip>().Open(CapturedTitle.GetANewPkm, pd, null, true);
        });
    }
}
