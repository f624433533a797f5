/*
 * Plays the pickup dialog, then generates one monster from the database entry for pokemonId and
 * tries to capture it into the save data. On success it sets state 3, queues a captured-monster
 * panel for 1.5 seconds later, and runs Step02 at once. Step02 grants awards and sets state 4 only
 * when immediately is set. It also reconfigures a task NPC and returns control.
 */
using UnityEngine;

public class Mission_S_24_3 : Mission {

    public int pokemonId;

    public void Init(int pkmId)
    {
        pokemonId = pkmId;
    }

    public override void HandleParam(MissionParam mp)
    {
        UIDialogMenu.Instance.Open(pickUpDialogId, Step01);
    }

    private void Step01()
    {
        PokemonDataInDB data = PokemonMgr.Instance.GetPokemonDataInDB(pokemonId);
        // If the lookup, generation or capture fails, the method returns without changing state or
        // calling Step02.
        if (data != null)
        {
            PokemonData pd = data.RandomPokemon(1);
            if (pd != null)
            {
                if (DataManager.I.currData.CapturePokemon(pd) == true)
                {
                    SetState(3);
                    // The panel opens after the delay, but Step02 runs right away, so state and
                    // NPC changes happen before the panel appears.
                    LogicHelper.WaitForSeconds(delegate
                    {
                        GameUIControl.Instance.LoadUINP(GameUIType.Panel_GetCeleMonsterData, (go) =>
                        {
                            go.GetComponent<UICapturedTip>().Open(CapturedTitle.GetANewPkm, pd, null, true);
                        });
                    }, 1.5f);

                    Step02();
                }
            }
        }
    }

    private void Step02()
    {
        if (immediately)
        {
            ApplyAwards();
            UIDialogMenu.Instance.PlayTaskTips(false);
            SetState(4);
        }

        NPCLoadData npc_data = DataManager.I.currData.GetTaskNPCLoadData("k10055");
        npc_data.areaType = GameAreaType.FI_T2;
        npc_data.loadState = LoadState.LoadAndActive;
        npc_data.battleState = NPCBattleState.DoNotBattle;
        npc_data.taskSignType = TaskSignType.nullSign;
        GameUIControl.Instance.AllowControl();
    }
}
