/*
 * Takes the monster passed by the previous mission in a PokemonTrans parameter and, while one is
 * held, opens the backpack selection panel. Process accepts a pick only when its species matches
 * and its level is at least 50. It then removes that monster from the bag, sets state 3, notifies
 * mission hashId + 1 and invokes the cancel callback. Otherwise it shows a tip and changes
 * nothing.
 */
using System;
using System.Collections.Generic;

public class Mission_S_28_2 : Mission {

    private PokemonData pokemon;

    public override void HandleParam(MissionParam mp)
    {
        PokemonTrans p_param = mp as PokemonTrans;
        if (p_param != null)
        {
            // A parameter of another type keeps the stored monster, so a repeat call can still
            // open the panel.
            pokemon = p_param.pokemon;
        }
        else 
        {
            UnityEngine.Debug.LogWarning(string.Format("Side Mission {0} MissionParam is null", hashId));
        }
        if (pokemon != null)
        {
            Step01();
        }
        base.HandleParam(mp);
    }

    private void Step01()
    {
        GameUIControl.Instance.LoadUINoMaskNP(GameUIType.Backpack_SelectPanel, UICallBack);
    }

    private void UICallBack(UnityEngine.GameObject go)
    {
        go.GetComponent<Panel_Backpack_SelectPanel>().ShowUI(Process,1,()=>
        {
            GameUIControl.Instance.AllowControl();
        });
    }

    private void Process(List<PokemonData> list, Action Cancel)
    {
        // Only the first list entry is checked, and only by species and level. Any qualifying
        // monster is accepted, not just the one passed in.
        if (pokemon.hashId == list[0].hashId && list[0].lv >= 50)
        {
            DataManager.I.currData.BagRemovePokemon(list[0]);
            SetState(3);
            MissionManager.Instance.SendParam(new MissionParam() { hashId = hashId + 1 });
            if (Cancel != null)
            {
                Cancel();
            }
        }
        else
        {
            GetAwardsManager.Instance.SetMallTips(Localization.Get("k5018"));
            return;
        }
    }
}
