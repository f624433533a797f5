/*
 * Asks for a monster of species pokemonId at level 50 or higher. State 1 plays the pickup dialog,
 * then sets state 2 and returns control. State 2 scans the owned monsters and passes the first
 * match to mission hashId + 1 in a PokemonTrans parameter. Without a match it replays the not-done
 * dialog. Control is locked on entry, and the base HandleParam runs for every state.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mission_S_28_1 : Mission {

    public int pokemonId;

    public void Init(int pkmId)
    {
        pokemonId = pkmId;
    }

    public override void HandleParam(MissionParam mp)
    {
        GameUIControl.Instance.NotAllowControl();
        if (state == 1)
        {
            UIDialogMenu.Instance.Open(pickUpDialogId, Step01);
        }
        else if (state == 2)
        {
            Step02();
        }
        base.HandleParam(mp);
    }

    private void Step01()
    {
        SetState(2);
        UIDialogMenu.Instance.PlayTaskTips(true);
        GameUIControl.Instance.AllowControl();
    }

    private void Step02()
    {
        List<PokemonData> pokemonList = DataManager.I.currData.GetPokemons();

        for (int i = 0; i < pokemonList.Count; i++)
        {
            if (pokemonList[i].hashId == pokemonId)
            {
                if (pokemonList[i].lv >= 50)
                {
                    MissionManager.Instance.SendParam(new PokemonTrans() { hashId = hashId + 1,pokemon = pokemonList[i]});
                    // Stops at the first match, so exactly one monster is passed on. Control stays
                    // locked on this path.
                    return;
                }
            }
        }
        // Reached only when no owned monster has the species at level 50 or more.
        UIDialogMenu.Instance.Open(undoneDialogId, () => { GameUIControl.Instance.AllowControl(); });
    }

    /// <summary>
    /// Same test as Step02, but it only reports whether any owned monster passes.
    /// </summary>
    private bool IsHavePokemon()
    {
        List<PokemonData> list = DataManager.I.currData.GetPokemons();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].hashId == pokemonId && list[i].lv >= 50)
            {
                return true;
            }
        }
        return false;
    }
}
