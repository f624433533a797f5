/*
 * Handles "open function" requests from the dialog menu by opening the matching panel or running
 * an action. Init registers TheFunctionOpen as the menu's callback, and it must be called before
 * any dialog can trigger a function. Most cases load a panel through GameUIControl and set it up
 * in the load callback, often showing the money panel. The trade cases go through ExchangePokemon,
 * which checks every selected creature, removes them and grants a random reward creature. The heal
 * case spawns an effect, resets HP and PP, and a coroutine later removes the effect and restores
 * control.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FunctionOpen : MonoBehaviour
{
    /// <summary>
    /// Both flags are set to true by the Memoryskills case, and this class never resets them.
    /// </summary>
    public static bool Memoryskill;
    public static bool MemorysBtnBack;

    public void Init()
    {
        // Plain assignment, so it replaces any handler registered before.
        UIDialogMenu.openFunctionUI = TheFunctionOpen;
    }

    private void TheFunctionOpen(FunctionUIs funcid)
    {
        switch (funcid)
        {
            case FunctionUIs.OpenShop:
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.panel_Mall, (GameObject go) =>
                {
                    UISingleton<Panel_Money>.Instance.Show(true, 0f);
                    Panel_Mall.Instance.Show(Mall.GroupType.CheapGoods, true);
                });
                break;
            case FunctionUIs.ResetHpAndPP:
                // Control stays disabled until the confirmation box shown by RemoveZhiliaoyiqi
                // calls its callback.
                GameUIControl.Instance.NotAllowControl();
                LoadResourceManager.Instance.LoadObject(GameUIType.zhiliaoyiqi.ToString() + ".unity3d", GameUIType.zhiliaoyiqi.ToString(), (GameObject gu) =>
                {
                    gu.transform.localPosition = Vector3.zero;
                    gu.transform.localScale = Vector3.one;
                    DataManager.I.currData.ResetAllHpAndPP();
                    StartCoroutine(RemoveZhiliaoyiqi(gu));
                });
                break;
            case FunctionUIs.OpenLanSys:
                // Returns instead of breaking, which has the same effect because nothing follows
                // the switch.
                UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k500015"), (Action)null);
                return;
            case FunctionUIs.ExChangeReward:
                GameUIControl.Instance.LoadUINP(GameUIType.Panel_ExChangeReward, (GameObject go) =>
                {
                    UISingleton<Panel_Money>.Instance.Show(true, 0f);
                });
                break;
            case FunctionUIs.PokeStore:
                // With an empty store, a message box is shown instead of the store panel.
                if (DataManager.I.currData.store.Count != 0)
                {
                    GameUIControl.Instance.LoadUIToPoolNP(GameUIType.pnl_store, (GameObject go) =>
                    {
                        go.GetComponent<UIStoreSelectPkmInStore>().UpdatePanel(0);
                        // The return button hides the money panel that this callback shows.
                        go.GetComponent<UIStoreMain>().SetReturnBtnCallBack(() =>
                        {
                            if (UISingleton<Panel_Money>.Instance != null)
                                UISingleton<Panel_Money>.Instance.Show(false, 0f);
                        });
                        if (UISingleton<Panel_Money>.Instance != null)
                            UISingleton<Panel_Money>.Instance.Show(true, 0f);
                    });
                }
                else
                {
                    UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k5017"), (Action)null);
                }
                break;
            case FunctionUIs.TransPokemon:
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Backpack_SelectPanel, (GameObject go) =>
                {
                    Panel_Backpack_SelectPanel selectPanel = go.GetComponent<Panel_Backpack_SelectPanel>();
                    // The current area decides the trade: FI_T2 uses ProcessPokemon_440 with 3 and
                    // MA_T1 uses ProcessPokemon_610 with 1. In any other area the panel loads but
                    // ShowUI is never called.
                    if (TransferManager.Instance.currGameArea == GameAreaType.FI_T2)
                    {
                        selectPanel.ShowUI(ProcessPokemon_440, 3, () =>
                        {
                            GameUIControl.Instance.AllowControl();
                        });
                    }
                    else if (TransferManager.Instance.currGameArea == GameAreaType.MA_T1)
                    {
                        selectPanel.ShowUI(ProcessPokemon_610, 1, () =>
                        {
                            GameUIControl.Instance.AllowControl();
                        });
                    }
                });
                break;
            case FunctionUIs.AnswerQuestion:
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_AnswerQuestion, (GameObject go) =>
                {
                    GameUIControl.Instance.NotAllowControl();
                });
                break;
            case FunctionUIs.Memoryskills:
                Memoryskill = true;
                MemorysBtnBack = true;
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Backpack_SelectPanel, (GameObject go) =>
                {
                    go.GetComponent<Panel_Backpack_SelectPanel>().ShowSelectPokemonPanel3();
                });
                break;
            case FunctionUIs.FightClub:
                GameUIControl.Instance.LoadUINP(GameUIType.pnl_fightClub, (GameObject go) =>
                {
                    GameUIControl.Instance.NotAllowControl();
                });
                break;
            case FunctionUIs.FruitExchange:
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.pnl_fruit_exchange, (GameObject go) =>
                {
                    UISingleton<Panel_Money>.Instance.Show(true, 0f);
                    go.GetComponent<UIFruitExchange>().UpdatePanel();
                });
                break;
            case FunctionUIs.AutoPickUp:
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.pnl_auto_pickup, (GameObject go) =>
                {
                    UISingleton<Panel_Money>.Instance.Show(true, 0f);
                    go.GetComponent<UIFruitAutoPickUp>().UpdatePanel();
                });
                break;
            case FunctionUIs.MonsterExchange:
                GameUIControl.Instance.LoadUIToPoolNP(GameUIType.Panel_MonsterExchange, (GameObject go) =>
                {
                    UISingleton<Panel_Money>.Instance.Show(true, 0f);
                    go.GetComponent<Panel_MonsterExchange>().Show();
                });
                break;
            // UnlockFruitLand, and any id not listed here, does nothing.
            case FunctionUIs.UnlockFruitLand:
                break;
        }
    }

    private void ProcessPokemon_440(List<PokemonData> list, Action callBack)
    {
        // Supplies the required creature id and the reward id for this trade.
        ExchangePokemon(list, callBack, 10031, 10037);
    }

    private void ProcessPokemon_610(List<PokemonData> list, Action callBack)
    {
        ExchangePokemon(list, callBack, 10085, 10086);
    }

    /// <summary>
    /// 用指定的精灵换取一只新的精灵
    /// </summary>
    private void ExchangePokemon(List<PokemonData> list, Action callBack, int requiredId, int rewardId)
    {
        // The whole selection is checked before anything is removed, so one mismatch leaves the
        // bag untouched. An empty list passes both loops and still reaches the reward step.
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].hashId != requiredId)
            {
                MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k5018"));
                return;
            }
        }
        for (int i = 0; i < list.Count; i++)
        {
            // Removal stops at the first failure, and creatures removed before it stay removed.
            if (!DataManager.I.currData.BagRemovePokemon(list[i]))
            {
                Debug.LogError(" Pokemon isn't to delete, please to check code");
                return;
            }
        }
        PokemonDataInDB rewardData = PokemonMgr.Instance.GetPokemonDataInDB(rewardId);
        // If the reward data is missing or the capture fails, the method ends quietly: callBack is
        // not run and control is not re-enabled here.
        if (rewardData != null)
        {
            PokemonData pd = rewardData.RandomPokemon(1);
            if (pd != null && DataManager.I.currData.CapturePokemon(pd))
            {
                GameUIControl.Instance.LoadUINP(GameUIType.Panel_GetCeleMonsterData, (GameObject go) =>
                {
                    // The selection callback runs before the capture tip opens.
                    if (callBack != null)
                        callBack();
                    go.GetComponent<UICapturedTip>().Open(CapturedTitle.GetANewPkm, pd, null, true);
                    GameUIControl.Instance.AllowControl();
                });
            }
        }
    }

    private IEnumerator RemoveZhiliaoyiqi(GameObject go)
    {
        UnifiedChange.ResetShader(go.transform);
        ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.CenterBolld);
        // The one-second wait keeps the effect visible while the sound plays; control returns only
        // through the confirmation box callback.
        yield return new WaitForSeconds(1f);
        Destroy(go);
        UISingleton<UIConfirmationBox>.Instance.Show(Localization.Get("k8012"), () =>
        {
            GameUIControl.Instance.AllowControl();
        });
    }
}
