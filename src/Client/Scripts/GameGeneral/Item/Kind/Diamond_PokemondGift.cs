/*
 * Grants Diamond diamonds plus a reward that depends on the entry point. From the backpack or a
 * lottery, the ICount overload also gives one monster picked at random from pokemonId. From the
 * mall, the parameterless overload instead gives item 3000 if none is owned and sets
 * isTheFirstLottery.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;


public class Diamond_PokemondGift : Item
{
    public List<int> pokemonId = new List<int>();
    public HideValue Diamond = 0;
    public List<ItemData> addItem = new List<ItemData>();
    int useAmount;
    public override void ApplyUsingInPanel(int useAmount)
    {
        this.useAmount = useAmount;
        Panel_Backpack_SelectPanel.Instance.ShowSelectPokemonPanel(EndSelect);
    }

    string EndSelect(ICount icount)
    {
        DataManager.I.currData.ChangeDiamond(Diamond);
        icount.count = useAmount;
        icount.isGiftPage = true;
        // Random.Range with int bounds excludes the upper bound, so every index can be picked;
        // pokemonId must not be empty or this lookup throws.
        int id = pokemonId[UnityEngine.Random.Range(0, pokemonId.Count)];
        // The super evolution source is tried first with argument 100, and the database entry is
        // used only when it returns null. A throwing RandomPokemon is logged and treated as no
        // monster, so the diamonds and message still go through.
        PokemonData _data = MonoSingleton<SuperEvolutionDataManager>.Instance.GetSuperEvelutionPkm(id, 100);
        if (_data == null)
        {
            PokemonDataInDB _pkmInDB = PokemonMgr.Instance.GetPokemonDataInDB(id);
            if (_pkmInDB != null)
            {
                try
                {
                    _data = _pkmInDB.RandomPokemon(100);
                }
                catch (Exception e)
                {
                    _data = null;
                    UnityEngine.Debug.LogWarning(e.Message);
                }
            }
        }
        if (_data != null)
        {
            // Only a created monster is captured, and its exp is set to 1 first.
            _data.exp = 1;
            DataManager.I.currData.CapturePokemon(_data);
        }
        return string.Format(Localization.Get("k4009"), GetName());
    }

    List<MallShowString> EndSelect()
    {
        List<MallShowString> list = new List<MallShowString>();
        DataManager.I.currData.ChangeDiamond(Diamond);
        list.Add(new MallShowString() { name = Localization.Get("k80003"), amount = Diamond, icon = "icon_Resource_zuanshi", hashId = 0 });
        // This row always shows amount 1, even when item 3000 is already owned and therefore not
        // granted below.
        list.Add(new MallShowString() { name = Localization.Get("k70598"), amount = 1, icon = "icon_goods_Box2" });
        if (!DataManager.I.currData.HasItem(3000))
        {
            DataManager.I.currData.UpdateItemAmount(3000, 1);
        }
        DataManager.I.currData.isTheFirstLottery = true;
        return list;
    }

    public override void ApplyUsingByMallPanel()
    {
        if (Panel_Mall.Instance != null)
            Panel_Mall.Instance.ShowAfterBuyToUseInMallPanel(EndSelect);
        else
            UnityEngine.Debug.LogWarning("Panel_Mall object is Null, Please Check it!");
    }

    public override void ApplyUsingInLottery(int amount)
    {
        EndSelect(new ICount());
    }

}
