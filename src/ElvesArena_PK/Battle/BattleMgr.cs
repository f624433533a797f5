/*
 * Runs one turn-based battle between a left and a right team of BattlePlayers and builds its
 * result from the player's saved data. StartBattle applies stat items, resets per-battle state and
 * enters the fight scene; the fade and VS animations then queue each player's entry action. Each
 * turn every player hands one BattleAction to ReceiveAction, the list is sorted, and
 * ProccessNextAction plays the actions one at a time, each ending in ApplyActionEnd, which runs
 * AfterAction buffs and checks for a winner. whenAcListEmpty decides where an empty queue leads:
 * the turn counter, turn end with poison, burn and forced entries, or the next turn. Control moves
 * almost entirely through animation callbacks and coroutines, so the shared fields below must stay
 * valid until each chain finishes. MakeBattleResult writes rewards, experience and struggling
 * points into the save, and EndBattle tears everything down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using LitJson;
/// <summary>
/// Reached as a single instance through MonoSingleton; the class also starts coroutines for damage,
/// death and turn-counter sequences, so they run on its own GameObject.
/// </summary>
public class BattleMgr : MonoSingleton<BattleMgr>
{
    /// <summary>
    /// Every participant in the battle; a player's playerId equals its index here because AddPlayer
    /// assigns Count - 1. Emptied in EndBattle after each player is released.
    /// </summary>
    private List<BattlePlayer> playerList = new List<BattlePlayer>();
    /// <summary>
    /// Queue of pending actions, front at index 0. SetUpEnterAcList, ReceiveAction and
    /// ReceiveEnterAction fill it, DequeueAction takes from it, and ChangeLastAction edits its
    /// front entry.
    /// </summary>
    private List<BattleAction> actionList = new List<BattleAction>();
    /// <summary>
    /// Winner and loser pairs from AddDefeatInfo; MakeBattleResult uses them for battle missions
    /// and for moving struggling points from defeated right-side pokemon to left-side winners.
    /// </summary>
    private List<DefeatInfo> defeatInfos = new List<DefeatInfo>();

    /// <summary>
    /// Phase last passed to SetBattlePhase; its value picks which buff updates run before the phase
    /// callback fires.
    /// </summary>
    private BattlePhase battlePhase = BattlePhase.None;
    /// <summary>
    /// Where ProccessNextAction goes once actionList is empty; set just before each batch of
    /// actions is processed.
    /// </summary>
    private WhenAcListEmpty whenAcListEmpty;
    /// <summary>
    /// Pokemon accepted by CapturePokemon during Capture actions; copied into the result and
    /// cleared in EndBattle.
    /// </summary>
    private List<PokemonData> newPokemons = new List<PokemonData>();
    /// <summary>
    /// Only read when the defeat panel is shown through ShowLosePanel;
    /// NotAllResetHPAndPPWhenBattleEnd clears it for one battle and EndBattle sets it back to true.
    /// </summary>
    private bool allowUseResetAll = true;

    /// <summary>
    /// The action being played. Closures created in ProccessNextAction and ApplySkillAction read it
    /// long after it was dequeued, so it stays in place until ApplyActionEnd moves on to the next
    /// one.
    /// </summary>
    private BattleAction lastAction;
    /// <summary>
    /// The last-skill fields are cleared at the start of every action and filled only for Skill
    /// actions, so the public getters give null or 0 while any other action is running.
    /// </summary>
    private BattlePkm lastSkillActioner;
    private int lastSkillTotalDmgs;
    private int lastSkillID;

    /// <summary>
    /// Per side, maps a playerId to its scene index; max1 and max2 are the next free index on the
    /// left and right. StartBattle clears them.
    /// </summary>
    private Dictionary<int, int> dic1 = new Dictionary<int, int>();
    private Dictionary<int, int> dic2 = new Dictionary<int, int>();
    private int max1;
    private int max2;
    /// <summary>
    /// Number of players on each side, counted by SetUpSceneObjSize and passed to
    /// FightManager.EnterFighting.
    /// </summary>
    private int leftSize;
    private int rightSize;

    /// <summary>
    /// StartBattle sets mode before anything else and EndBattle returns it to NotBattling only
    /// after teardown, so this stays true for the whole battle and blocks a second StartBattle.
    /// </summary>
    public bool battling { get { return mode != BattleMode.NotBattling; } }

    public BattleMode mode { get; private set; }
    /// <summary>
    /// Turn number, raised once per PlayTurnCounterAnim; the entry actions run before it first
    /// becomes 1.
    /// </summary>
    public int turns { get; private set; }
    /// <summary>
    /// Set when a player's Escape action succeeds; MakeBattleResult then gives no awards,
    /// experience or struggling points.
    /// </summary>
    public bool isEscape { get; private set; }

    /// <summary>
    /// Written by HasWinnerOrLoser and by the escape paths; copied into the result in
    /// MakeBattleResult.
    /// </summary>
    bool leftWinner;

    /// <summary>
    /// Callback passed to StartBattle; EndBattle invokes it once with the result, then drops it.
    /// </summary>
    System.Action<BattleResult> onBattleEnd;

    /// <summary>
    /// True unless the current save reports IsAllHealthEmpty; checked both before a battle and in
    /// EndBattle to decide whether to send the player back to the map's born point.
    /// </summary>
    public static bool CanStartBattle()
    {
        return !DataManager.I.currData.IsAllHealthEmpty();
    }

    public int GetLastSkillTotalDmgs()
    {
        return lastSkillTotalDmgs;
    }

    public int GetLastSkillID()
    {
        return lastSkillID;
    }

    public BattlePkm GetLastSkillActioner()
    {
        return lastSkillActioner;
    }
    /// <summary>
    /// First damage target of the last action, or null when there is no last action or it has no
    /// damage targets.
    /// </summary>
    public BattlePkm GetOneDmgTargets()
    {
        if (lastAction != null && lastAction.dmgTargets.Count > 0)
            return lastAction.dmgTargets[0].GetBattlePkm();
        return null;
    }

    /// <summary>
    /// Linear search that must match both side and id; null when no player matches.
    /// </summary>
    public BattlePlayer GetPlayer(bool teamLeft, int playerId)
    {
        for (int i = 0, imax = playerList.Count; i < imax; i++)
        {
            BattlePlayer bp = playerList[i];
            if (bp.teamLeft == teamLeft && bp.playerId == playerId)
                return bp;
        }
        return null;
    }

    /// <summary>
    /// Adding an instance already in the list does nothing. Ids count up over all players, scene
    /// indices count up per side: adding left, right, left gives playerIds 0, 1, 2 and scene
    /// indices 0, 0, 1. Returns this so calls can be chained.
    /// </summary>
    public BattleMgr AddPlayer(BattlePlayer player)
    {
        if (playerList.Contains(player) == false)
        {
            playerList.Add(player);

            //所有戰鬥單位的playerId都是自動從0開始計算
            int playerId = playerList.Count - 1;
            player.SetUpPlayerId(playerId);

            //所有戰鬥單位的SceneIndex都是按左,右快分別從0開始計算
            if (player.teamLeft)
            { //左塊
                //各玩家的palyerId作key,並記錄它的SceneIndex
                if (!dic1.ContainsKey(playerId))
                {
                    dic1.Add(playerId, max1);
                    player.SetUpSceneIndex(max1);
                    max1++;
                }
                else
                {
                    // Reuses the scene index already recorded for this playerId instead of taking
                    // a new one.
                    player.SetUpSceneIndex(dic1[playerId]);
                }
            }
            else
            { //右塊
                //各玩家的palyerId作key,並記錄它的SceneIndex
                if (!dic2.ContainsKey(playerId))
                {
                    dic2.Add(playerId, max2);
                    player.SetUpSceneIndex(max2);
                    max2++;
                }
                else
                {
                    player.SetUpSceneIndex(dic2[playerId]);
                }
            }
        }
        return this;
    }



    //這裡名字命名的有誤（！）這個方法調用后是關閉戰鬥后不全滿血
    public BattleMgr NotAllResetHPAndPPWhenBattleEnd()
    {
        allowUseResetAll = false;
        return this;
    }

    /// <summary>
    /// Entry point of a battle; the players must already be added, since SetUpSceneObjSize and
    /// SetUpAllPkmSceneIndex read playerList here. Nothing happens while another battle is running.
    /// </summary>
    public void StartBattle(BattleMode m, FightSceneType fsType, System.Action<BattleResult> callback = null)
    {
        if (battling)
        {
            Debug.LogWarning("當前戰鬥沒結束");
            return;
        }
        mode = m;
        if (!CanStartBattle())
        {
            Debug.LogWarning("背包精靈血量不足");
            // mode was set above before the health check, so it is returned to NotBattling here to
            // keep battling false after a refused start.
            mode = BattleMode.NotBattling;
            return;
        }
        GameData data = DataManager.I.currData;
        List<BattlePkm> pkms = BattlePkm.GetAllPkms(true);
        // Each stat item spends one charge per battle and raises both the physical and the
        // specific stat of every left-side BattlePkm. Example: atkItemCount 2 and atksatkUp 10
        // give +10 attack and +10 specificAttack, leaving atkItemCount 1.
        if (data.atkItemCount > 0)
        {
            for (int i = 0; i < pkms.Count; i++)
            {
                pkms[i].GetPkmAbilty().attack += data.atksatkUp;
                pkms[i].GetPkmAbilty().specificAttack += data.atksatkUp;
            }
            data.atkItemCount--;
        }

        if (data.defItemCount > 0)
        {
            for (int i = 0; i < pkms.Count; i++)
            {
                pkms[i].GetPkmAbilty().defence += data.defsdefUp;
                pkms[i].GetPkmAbilty().specificDefence += data.defsdefUp;
            }
            data.defItemCount--;
        }
        // The experience boost counter stops at -1. MakeBattleResult multiplies experience by
        // expUp only while expCount is above -1, so a count of 1 becomes 0 and this battle is
        // boosted, while a count of 0 becomes -1 and it is not.
        if (data.expCount > -1)
            data.expCount--;
        if (UITimeSpaceLayer.Instance != null)
            UITimeSpaceLayer.Instance.SetActive(false);
        // Per-battle damage scaling, defeat records and battle data are reset before the scene is
        // entered so nothing carries over from the last battle.
        DmgScale.Reset();
        defeatInfos.Clear();
        //戰鬥數據初始化
        BattleDataMgr.DataRest();
        SkillMissHitDeal.Instance.DataRest();
        dic1.Clear();
        max1 = 0;

        dic2.Clear();
        max2 = 0;
        turns = 0;
        leftWinner = false;
        isEscape = false;
        // The side counters are zeroed here because SetUpSceneObjSize only adds to them.
        leftSize = 0;
        rightSize = 0;
        onBattleEnd = callback;
        SetUpSceneObjSize();
        BattlePlayer.SetUpAllPkmSceneIndex(playerList);

        GameData.MeetPokemonInBattle(BattlePkm.GetAllPkms());
        ResourceMgr<AudioClip, AudioManager>.Instance.BattleBGMPlay(BattleSound.CombatMusic);
        // EnterFighting gets the number of players per side and calls PlayFadeInOutAnimEnd when
        // its transition ends; the battle flow continues from there.
        FightManager.Instance.EnterFighting(fsType, leftSize, rightSize, PlayFadeInOutAnimEnd);
    }

    /// <summary>
    /// Counts players, not pokemon, on each side.
    /// </summary>
    void SetUpSceneObjSize()
    {
        for (int i = 0, imax = playerList.Count; i < imax; i++)
        {
            if (playerList[i].teamLeft)
            {
                ++leftSize;
            }
            else
            {
                ++rightSize;
            }
        }
    }

    /// <summary>
    /// Needs both sides to have a player and a SELF player; on failure it logs and returns without
    /// queueing any action. Otherwise it waits until Panel_Fighting exists, wires the SELF player's
    /// buttons to it and plays the VS animation, which continues in PlayVSAnimEnd.
    /// </summary>
    void PlayFadeInOutAnimEnd()
    {
        BattlePlayer player;
        VSAnimInfo info;
        if (MakeVsAnimInfo(out info) == false)
        {
            Debug.LogWarning("初始化VS動畫信息失敗");
            return;
        }
        if (FindSelfPlayer(out player) == false)
        {
            Debug.LogWarning("查找我方玩家失敗");
            return;
        }
        Func<bool> waitCondition = () =>
        {
            return Panel_Fighting.Instance != null;
        };
        Action action = () =>
        {
            player.SetUpUIBtnsEvent(Panel_Fighting.Instance);
            Panel_Fighting.Instance.PlayVSAnim(info, PlayVSAnimEnd);
        };
        LogicHelper.WaitUntil(waitCondition, action);
    }

    /// <summary>
    /// Uses the first player found on each side; false when either side has none.
    /// </summary>
    bool MakeVsAnimInfo(out VSAnimInfo info)
    {
        info = new VSAnimInfo();
        BattlePlayer p1 = FirstPlayer(true);
        BattlePlayer p2 = FirstPlayer(false);
        if (p1 == null || p2 == null)
        {
            return false;
        }
        info.leftPlayer = p1.icon;
        info.rightPlayer = p2.icon;
        info.leftPokemonBall = p1.GetPokemonBallStates();
        info.rightPokemonBall = p2.GetPokemonBallStates();
        info.leftName = p1.playerName;
        info.rightName = p2.playerName;
        return true;
    }


    BattlePlayer FirstPlayer(bool left)
    {
        for (int i = 0, imax = playerList.Count; i < imax; i++)
        {
            BattlePlayer bp = playerList[i];
            if (bp.teamLeft == left)
                return bp;
        }
        return null;
    }

    /// <summary>
    /// Returns the first player whose mode is SELF, with player set to null and false when there is
    /// none.
    /// </summary>
    public bool FindSelfPlayer(out BattlePlayer player)
    {
        for (int i = 0, imax = playerList.Count; i < imax; i++)
        {
            player = playerList[i];
            if (player.mode == PlayerMode.SELF)
                return true;
        }
        player = null;
        return false;
    }

    /// <summary>
    /// Each player builds its entry action through InitCurrent, in playerList order. Stops at the
    /// first failure; actions already added stay in actionList.
    /// </summary>
    bool SetUpEnterAcList()
    {
        for (int i = 0, imax = playerList.Count; i < imax; i++)
        {
            BattleAction acEnter;
            if (playerList[i].InitCurrent(out acEnter) == false)
            {
                return false;
            }
            actionList.Add(acEnter);
        }
        return true;
    }

    /// <summary>
    /// The entry actions form the first batch; once they are played the empty queue leads to the
    /// turn counter and turn 1.
    /// </summary>
    void PlayVSAnimEnd()
    {
        if (SetUpEnterAcList() == false)
        {
            Debug.LogWarning("初始化上場行動失敗");
            return;
        }
        whenAcListEmpty = WhenAcListEmpty.ToPlayTurnCounterAnim;
        ProccessNextAction();
    }

    /// <summary>
    /// Central step of the action loop. With an action left, it runs BeforeAction buffs and then
    /// plays the action; with none, it follows whenAcListEmpty.
    /// </summary>
    void ProccessNextAction()
    {
        // Cleared for every action so the last-skill getters never report the previous skill.
        lastSkillTotalDmgs = 0;
        lastSkillID = 0;
        lastSkillActioner = null;
        if (DequeueAction(out lastAction))
        { //還有動作待處理
            if (lastAction.mainAction == MainAction.Skill)
            {
                lastSkillActioner = lastAction.actioner.GetBattlePkm();
            }
            // Runs only after the BeforeAction phase in SetBattlePhase has updated buffs and
            // waited for animations and deaths.
            Action roundStartAction = () =>
            {
                //CaculateResult最後會對UI放特技提示語,所以要有
                //戰前狀態要在這句前面,再扣PP值後,直接就放提示UI語
                lastAction.CaculateResult();
                // Every branch below ends by calling ApplyActionEnd, HandleWhinnerOrLoser or
                // ForceEndBattle, mostly from inside an animation or message callback; a new
                // branch has to do the same or the action chain stops.
                switch (lastAction.mainAction)
                {
                    case MainAction.Pass:
                        ApplyActionEnd();
                        break;
                    case MainAction.Enter:
                        lastAction.actioner.GetBattlePkm().ApplyEnterRoom(ApplyActionEnd);
                        break;
                    case MainAction.Switch:
                        if (!string.IsNullOrEmpty(lastAction.battleMsg))
                        {
                            BattleMsg.Log(true, lastAction.battleMsg);
                        }
                        // A failed switch plays nothing. A successful one plays the old pokemon's
                        // exit and then the target's entry, with the old pokemon passed along.
                        if (lastAction.swiResult)
                        {
                            lastAction.actioner.GetBattlePkm().ApplyExitRoom(() =>
                            {
                                lastAction.target.GetBattlePkm().ApplyEnterRoom(ApplyActionEnd, lastAction.actioner.GetBattlePkm());
                            });
                        }
                        else
                        {
                            ApplyActionEnd();
                        }
                        break;
                    case MainAction.Capture:
                        // Capture animation first, then the message, and only then TryCapture. The
                        // caught pokemon is recorded in newPokemons only when the save accepts it
                        // through CapturePokemon.
                        lastAction.target.GetBattlePkm().ApplyCaptured(lastAction.capResult, () =>
                        {
                            BattleMsg.Log(true, lastAction.battleMsg, () =>
                            {
                                GameData data = DataManager.I.currData;
                                PokemonData catchPokemon;
                                if (lastAction.TryCapture(out catchPokemon))
                                {
                                    if (data.CapturePokemon(catchPokemon))
                                    {
                                        Panel_tutorial_Learner.Check();
                                        newPokemons.Add(catchPokemon);
                                    }
                                }

                                ApplyActionEnd();
                            });
                        });
                        break;
                    case MainAction.Escape:
                        BattleMsg.Log(lastAction.battleMsg, () =>
                        {
                            // A successful escape sets isEscape so the result gives no rewards.
                            // Story mode forces every left-side pokemon dead and shows a defeat;
                            // NPC and GodMonster show a defeat without that; every other mode ends
                            // at once through ForceEndBattle with no win or lose panel.
                            if (lastAction.escResult)
                            {
                                isEscape = true;
                                switch (MonoSingleton<BattleMgr>.Instance.mode)
                                {
                                    case BattleMode.Story:
                                        List<BattlePkm> pkms = BattlePkm.GetAllPkms(true);
                                        for (int i = 0; i < pkms.Count; i++)
                                        {
                                            pkms[i].ForceDead();
                                        }
                                        leftWinner = false;
                                        HandleWhinnerOrLoser();
                                        break;
                                    case BattleMode.NPC:
                                    case BattleMode.GodMonster:
                                        leftWinner = false;
                                        HandleWhinnerOrLoser();
                                        break;
                                    default:
                                        ForceEndBattle();
                                        break;
                                }
                            }
                            else
                            {
                                ApplyActionEnd();
                            }
                        });
                        break;

                    case MainAction.Item:

                        // The message is shown first, and the item is used only when iteResult is
                        // true; the icons under HP bars are refreshed in both cases.
                        Action applyItemAction = () =>
                        {
                            if (lastAction.iteResult)
                            {
                                lastAction.TryUseItem();
                            }
                            BattlePkm.UpdateAllPkmIconsUnderHPBar();
                            ApplyActionEnd();
                        };
                        BattleMsg.Log(true, lastAction.battleMsg, applyItemAction);
                        break;
                    case MainAction.Skill:
                        //戰前狀態(每回合的buff和狀)
                        Action checkAbnormalStatusAcion = () =>
                        {
                            //str:你的砸嘴讓對手霧迷茫一片難以下口
                            if (!string.IsNullOrEmpty(lastAction.battleMsg) && !lastAction.IsAttackSelf())
                            {
                                BattleMsg.Log(lastAction.actioner.GetBattlePkm().teamLeft, lastAction.battleMsg);
                            }
                            // skiResult false means the skill is not used, so no use is counted
                            // and no damage total is recorded. Otherwise the use is ticked and the
                            // damage total and skill id are stored before the skill is played.
                            Action abnormalAnimEnd = () =>
                            {
                                if (lastAction.skiResult == false)
                                {
                                    ApplyActionEnd();
                                    return;
                                }
                                lastAction.actioner.GetBattlePkm().SkillTimesTick(lastAction.skillId);
                                lastSkillTotalDmgs = lastAction.GetTotalDmgs();//計算各個目標需要收到的總傷害（用來檢查能否發動能量擊飛技能）
                                lastSkillID = lastAction.skillId;
                                ApplySkillAction();
                            };
                            // Only BaseValueChange plays an animation on the actioner before the
                            // skill; every other value goes straight on.
                            if (lastAction.abnAnim == AbnormalState.BaseValueChange)
                            {
                                PlayAbnormalAnim(lastAction.abnAnim, new List<BattlePkm>() { lastSkillActioner }, abnormalAnimEnd);
                            }
                            else
                            {
                                abnormalAnimEnd();
                            }
                        };
                        //其他任務戰鬥選逃跑需要特殊處理
                        BattlePkm selfPkm = lastAction.actioner.GetBattlePkm();
                        // An actioner that is gone, back in the bag or without a scene controller
                        // skips its action, which still passes through ApplyActionEnd.
                        if (selfPkm == null || selfPkm.inBag || selfPkm.controller == null)
                        {
                            ApplyActionEnd();
                        }
                        else if (mode == BattleMode.FieldMonster && !lastAction.actioner.left && selfPkm.needEscape)
                        {
                            //可以逃跑
                            if (selfPkm.CaculateEscapeResult())
                            {
                                //逃跑成功
                                Action visionTipsEnd = () =>
                                {
                                    BattleMsg.Log(Localization.Get("k5237"), () =>
                                    {
                                        leftWinner = true;
                                        HandleWhinnerOrLoser();
                                    });
                                };
                                Action isGetMapMitten = () =>
                                {
                                    MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k5237"));
                                    LogicHelper.WaitForSeconds(visionTipsEnd, 1.5f);
                                };
                                selfPkm.controller.PlayRunAway(true, isGetMapMitten);
                            }
                            else
                            {
                                //逃跑失敗
                                Action visionTipsEnd = () =>
                                {
                                    BattleMsg.Log(Localization.Get("k5238"), ApplyActionEnd);
                                };
                                Action isGetMapMitten = () =>
                                {
                                    MonoSingleton<GetAwardsManager>.Instance.SetMallTips(Localization.Get("k5238"));
                                    LogicHelper.WaitForSeconds(visionTipsEnd, 1.5f);
                                };
                                selfPkm.controller.PlayRunAway(false, isGetMapMitten);
                            }
                        }
                        else
                        {
                            checkAbnormalStatusAcion();
                        }
                        break;
                }
            };
            // BeforeAction buffs are those of lastSkillActioner, which was set above before this
            // phase starts.
            BattlePhase beforeAction = BattlePhase.BeforeAction;
            SetBattlePhase(beforeAction, roundStartAction);
        }
        else
        { //沒有動作了，判斷接下來要進入的步驟
            // Reached when the current batch of actions is used up.
            switch (whenAcListEmpty)
            {
                case WhenAcListEmpty.ToPlayTurnCounterAnim:
                    PlayTurnCounterAnim();
                    break;
                case WhenAcListEmpty.ToTurnEnd:
                    // Turn end: the hurt values of this turn's targets are copied and cleared, the
                    // battleground buffs finish their round, TurnEnd buffs run, and then TurnEnd
                    // handles poison, burn and forced entries.
                    GetHurtValue(m_LeftPairTargetList);
                    Buff_BattleGroundMgr.Instance.RoundEnd();
                    SetBattlePhase(BattlePhase.TurnEnd, TurnEnd);
                    break;
                case WhenAcListEmpty.ToNextTurn:
                    NextTurn();
                    break;
            }
        }
    }
    /// <summary>
    /// Targets hit by fx skills this turn, added by onHitTarget in ApplySkillAction and emptied by
    /// GetHurtValue at turn end.
    /// </summary>
    public List<LeftPairTarget> m_LeftPairTargetList = new List<LeftPairTarget>();
    /// <summary>
    /// Copies each target's skillohurt into skillthurt. The only call passes m_LeftPairTargetList
    /// itself, so both Clear calls empty the same list.
    /// </summary>
    void GetHurtValue(List<LeftPairTarget> target)
    {
        for (int i = 0; i < target.Count; i++)
        {
            if (target[i].GetBattlePkm() != null)
                target[i].GetBattlePkm().skillthurt = target[i].GetBattlePkm().skillohurt;
        }
        target.Clear();
        m_LeftPairTargetList.Clear();
    }
    /// <summary>
    /// Plays one skill. Without an fx it goes to noFxAction; with one it logs the use message,
    /// loads the fx prefab and plays it. Hits, misses and failed buffs all end in
    /// AfterSkillFxAnimEnd, directly or through updateEnd.
    /// </summary>
    void ApplySkillAction()
    {
        SkillDataInDB sk = SkillDataMgr.Instance.GetData(lastAction.skillId);



        // Waits for every pokemon animation before AfterSkillFxAnimEnd, which handles deaths,
        // buffs and abnormal states and then calls ApplyActionEnd.
        Action updateEnd = () =>
        {
            BattlePkm.WaitForAllPkmAnims(() =>
            {
                //傷害動畫結束了以後要把FxSkill animator的Cache給清了
                StartCoroutine(AfterSkillFxAnimEnd());
                BattlePkm.UpdateAllPkmIconsUnderHPBar();
            });
        };

        // Marks every damage target as attacked and queues only the living ones in cachePkms, so
        // AfterDamage buffs run one pokemon at a time on them.
        Action applyDmgEnd = () =>
        {
            cachePkms.Clear();
            for (int i = 0, imax = lastAction.dmgTargets.Count; i < imax; i++)
            {
                var p = lastAction.dmgTargets[i].GetBattlePkm();
                p.isBeAtk = true;
                if (p.deaded)
                {
                    continue;
                }
                cachePkms.Add(p);
            }
            UpdatePkmBuffs(BattlePhase.AfterDamage, updateEnd);
        };

        // Covers a missed damage skill and a failed buff skill. A buff skill only shows the
        // message; a damage skill also shows a rise text over each living target, runs the miss
        // handling and runs AfterDodge buffs.
        Action whileDodge = () =>
        {
            bool bufDodge = sk.damageType == DamageType.Buff;
            Action logEnd = () =>
            {
                if (!bufDodge)
                {
                    int riseTextIndex = 4; // 技能未命中中
                    if (lastAction.invalidDmg)
                    {
                        riseTextIndex = 3; // 技能無效
                    }

                    cachePkms.Clear();
                    for (int i = 0, imax = lastAction.dmgTargets.Count; i < imax; i++)
                    {
                        var p = lastAction.dmgTargets[i].GetBattlePkm();
                        if (p.deaded)
                        {
                            continue;
                        }

                        FightElvesControl eleControl = p.controller;
                        if (eleControl != null)
                        {
                            Panel_Fighting.Instance.PlayRiseText(eleControl.GetElvesPos(), riseTextIndex);
                        }
                        cachePkms.Add(p);
                    }
                    SkillMissHitDeal.Instance.HitMissDeal(lastSkillID, lastSkillActioner);
                    UpdatePkmBuffs(BattlePhase.AfterDodge, updateEnd);
                }
                else
                {
                    updateEnd();
                }
            };
            Action showDodgeResult = () =>
            {
                BattleMsg.Log(lastAction.actioner.GetBattlePkm().teamLeft,
                    lastAction.invalidDmg ? Localization.Get("k5081") : Localization.Get("k5082"), null);
                logEnd();
            };

            // The attack animation is skipped for buff skills and for actioners without a
            // controller; otherwise the dodge message waits for it to finish.
            FightElvesControl ele = lastAction.actioner.GetBattlePkm().controller;
            if (ele == null || bufDodge)
            {
                showDodgeResult();
            }
            else
            {
                ele.PlayAtkAnim(null, showDodgeResult);

            }
        };

        // Path for skills without a usable fx. A buff that lands goes straight to
        // AfterSkillFxAnimEnd, a failed buff or a miss goes to whileDodge, and a hit runs
        // TryApplyDamage.
        Action noFxAction = () =>
        {
            if (sk.damageType == DamageType.Buff)
            {
                if (lastAction.bufResult)
                {
                    StartCoroutine(AfterSkillFxAnimEnd());
                }
                else
                {
                    whileDodge();
                }
                return;
            }

            if (lastAction.hitResult == false)
            {
                whileDodge();
                return;
            }

            StartCoroutine(TryApplyDamage(applyDmgEnd));
        };
        if (!sk.HasFx())
        {
            noFxAction();
            return;
        }
        string mainHead = lastAction.actioner.GetBattlePkm().pkmName;
        string mainTail = sk.GetName();
        //技能動畫實質播放
        Action applySkillFx = () =>
        {
            Action loadFxEnd = () =>
            {
                // When the prefab or its SkillFxAnim component cannot be found the skill falls
                // back to noFxAction, so the battle keeps going without the effect.
                SkillFxAnim anim = BattleBuffMgr.Instance.GetSkillFxAnim(sk.fxName);
                if (anim == null)
                {
                    noFxAction();
                    Debug.LogWarning(string.Format("[Error] 没有这个技能特效的预制[{0}]或加载出错或取不到SkillFxAnim组件", sk.fxName));
                    return;
                }
                if (sk.damageType == DamageType.Buff)
                {
                    if (lastAction.bufResult)
                    {
                        anim
                            .SetOnFinished(() =>
                            {
                                StartCoroutine(AfterSkillFxAnimEnd());
                            })
                            .SetInfo(lastAction.GetSkillFxInfo())
                            .Play();
                    }
                    else
                    {
                        whileDodge();
                    }
                    return;
                }

                if (lastAction.hitResult == false)
                {
                    whileDodge();
                    return;
                }

                // Called by the fx animation on each hit. It records the target for GetHurtValue,
                // stores the skill's total damage, and applies the damage entry at the animation's
                // current hit count, so skDmgs needs an entry for every hit count the animation
                // reports.
                Action onHitTarget = () =>
                {
                    for (int i = 0, imax = lastAction.dmgTargets.Count; i < imax; i++)
                    {
                        LeftPairTarget leftpairtarget = lastAction.dmgTargets[i];
                        m_LeftPairTargetList.Add(leftpairtarget);
                        leftpairtarget.GetBattlePkm().skillohurt = 0;
                        leftpairtarget.GetBattlePkm().skillohurt = lastAction.GetTotalDmgs();
                        leftpairtarget.GetBattlePkm().ApplyDamage(leftpairtarget.skDmgs[anim.curHitTimes]);
                    }
                };

                // A skill that hits its own user does not use the fx animation; AttackSelf applies
                // the damage to the actioner and then continues with applyDmgEnd.
                if (lastAction.IsAttackSelf())
                {
                    StartCoroutine(AttackSelf(applyDmgEnd));
                }
                else
                {
                    anim
                        .SetMaxHitTimes(lastAction.hitTimes)
                        .SetOnHitTarget(onHitTarget)
                        .SetOnFinished(applyDmgEnd)
                        .SetInfo(lastAction.GetSkillFxInfo())
                        .Play();
                }
            };
            BattleBuffMgr.Instance.Load(new List<string>() { sk.fxName }, loadFxEnd);

        };

        string logHead = string.Format(Localization.Get("k5083"), mainHead, mainTail);
        BattleMsg.Log(lastAction.actioner.GetBattlePkm().teamLeft, logHead, applySkillFx);
    }

    /// <summary>
    /// Applies the first damage target's entries to the actioner one at a time, waiting for each
    /// ApplyDamage callback before the next. Needs at least one damage target.
    /// </summary>
    IEnumerator AttackSelf(Action callback)
    {
        List<DmgInfo> dmgs = lastAction.dmgTargets[0].skDmgs;
        BattleMsg.Log(lastAction.actioner.GetBattlePkm().teamLeft, string.Format(Localization.Get("k5084"), lastAction.actioner.GetBattlePkm().pkmName));
        for (int i = 0, imax = dmgs.Count; i < imax; i++)
        {
            bool playing = true;
            lastAction.actioner.GetBattlePkm().ApplyDamage(dmgs[i], (pkm) =>
            {
                playing = false;
            });
            while (playing)
            {
                yield return 1;
            }
        }
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Plays the attack animation toward the first target, then applies hits in rounds: round i
    /// gives skDmgs[i] to every target at once and waits until no HP bar is still animating.
    /// Example: 2 targets and hitTimes 3 give 3 rounds of 2 hits. With no targets it goes straight
    /// to the callback.
    /// </summary>
    IEnumerator TryApplyDamage(Action callback)
    {
        int targetsNum = lastAction.dmgTargets.Count;
        if (targetsNum > 0)
        {
            bool playing = true;
            lastAction.actioner.GetBattlePkm().controller.PlayAtkAnim(
                lastAction.dmgTargets[0].GetBattlePkm().controller, () =>
                {
                    playing = false;
                }
           );
            while (playing)
            {
                yield return 1;
            }


            int dmgTimes = lastAction.hitTimes;
            for (int i = 0; i < dmgTimes; i++)
            {
                for (int j = 0; j < targetsNum; j++)
                {
                    lastAction.dmgTargets[j].GetBattlePkm().ApplyDamage(lastAction.dmgTargets[j].skDmgs[i]);
                }
                while (true)
                {
                    bool playingHpBar = false;
                    for (int j = 0; j < targetsNum; j++)
                    {
                        if (lastAction.dmgTargets[j].GetBattlePkm().playingHPBarAnim)
                        {
                            playingHpBar = true;
                            break;
                        }
                    }
                    if (playingHpBar)
                    {
                        yield return 1;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        if (callback != null)
            callback();
    }

    /// <summary>
    /// Credits a defeat to the actioner when the last action is a skill with a live actioner;
    /// otherwise to a random pokemon from the side opposite the loser. Nothing is recorded when
    /// that side has no pokemon.
    /// </summary>
    public void AddDefeatInfo(BattlePkm loser)
    {



        List<BattlePkm> winners = BattlePkm.GetAllPkms(!loser.teamLeft);
        BattlePkm winner;
        if (lastAction == null || lastAction.actioner.GetBattlePkm() == null || lastAction.mainAction != MainAction.Skill)
        {
            int count = winners.Count;
            if (count == 0)
            {
                return;
            }
            int rand = UnityEngine.Random.Range(0, count);//抓隨機數

            winner = winners[rand];
            if (winner == null)
            {
                return;
            }//塞給贏家
        }
        else
        {
            winner = lastAction.actioner.GetBattlePkm();
        }
        defeatInfos.Add(new DefeatInfo()
        {
            winner = winner,
            loser = loser
        });
    }

    /// <summary>
    /// Runs after a skill's visuals in a fixed order: death animations for targets marked dead,
    /// wait, attach buffs, wait, set abnormal states with a message per affected target, wait, and
    /// finally ApplyActionEnd on every path. Death handling happens only when the skill hit.
    /// </summary>
    IEnumerator AfterSkillFxAnimEnd()
    {
        bool playing = true;
        if (lastAction != null &&
            lastAction.dmgTargets != null && lastAction.hitResult == true)
        {
            for (int i = 0, imax = lastAction.dmgTargets.Count; i < imax; i++)
            {
                BattlePkm battlePkm = lastAction.dmgTargets[i].GetBattlePkm();
                if (battlePkm != null && !battlePkm.inBag)
                { //如果戰鬥单位還在,且deaded為true
                    if (battlePkm.deaded == true)
                    {
                        battlePkm.ApplyDead();
                    }
                }
            }
        }

        BattlePkm.WaitForAllPkmAnims(() =>
        {
            BattlePkm.UpdateAllPkmIconsUnderHPBar();
            playing = false;
        });
        while (playing)
        {
            yield return 1;
        }
        if (lastAction != null)
        {
            playing = true;
            lastAction.TryAttachBuff(() =>
            {
                playing = false;
            });
            while (playing)
            {
                yield return 1;
            }

            playing = true;
            BattlePkm.WaitForAllPkmAnims(() =>
            {
                BattlePkm.UpdateAllPkmIconsUnderHPBar();
                playing = false;
            });
            while (playing)
            {
                yield return 1;
            }
        }



        if (lastAction != null && lastAction.TrySetAbnState())
        {
            // One frame passes after the abnormal states are set before their messages are built.
            yield return 1;
            // Indexed by the numeric value of AbnormalState, with index 0 left empty; a new
            // abnormal state needs a matching entry here.
            string[] abStr = { "", Localization.Get("k5052"), Localization.Get("k5053"), Localization.Get("k5054"), Localization.Get("k5055"), Localization.Get("k5056"), Localization.Get("k5057"), Localization.Get("k5058") };
            for (int i = 0, imax = lastAction.abnTargets.Count; i < imax; i++)
            {
                BattlePkm target = lastAction.abnTargets[i].GetBattlePkm();

                if (target.abnormal != AbnormalState.None)
                {
                    BattleMsg.Log(target.teamLeft, string.Format(Localization.Get("k5085"), target.pkmName, abStr[(int)target.abnormal]));
                }
            }
            BattlePkm.WaitForAllPkmAnims(() =>
            {
                BattlePkm.UpdateAllPkmIconsUnderHPBar();
                ApplyActionEnd();
            });
        }
        else
        {
            ApplyActionEnd();
        }
    }

    /// <summary>
    /// Edits the next queued action in actionList, not lastAction; does nothing when the queue is
    /// empty.
    /// </summary>
    public void ChangeLastAction(MainAction mainAction, BattlePkm actioner, BattlePkm target)
    {
        if (actionList.Count > 0)
        {
            actionList[0].mainAction = mainAction;
            actionList[0].actioner = actioner.GetLeftPairTarget();
            actionList[0].target = target.GetLeftPairTarget();
        }
    }

    /// <summary>
    /// Takes the front of the queue, so actions run in the order they are in actionList after
    /// sorting.
    /// </summary>
    bool DequeueAction(out BattleAction ba)
    {
        ba = null;
        if (actionList.Count > 0)
        {
            ba = actionList[0];
            actionList.RemoveAt(0);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Work queue of pokemon waiting for a buff update, filled by applyDmgEnd, whileDodge and
    /// SetBattlePhase and drained by UpdatePkmBuffs. Each filler clears it first, so only one drain
    /// can run at a time.
    /// </summary>
    List<BattlePkm> cachePkms = new List<BattlePkm>();
    bool PopCachePkm(out BattlePkm pkm)
    {
        pkm = null;
        bool have = cachePkms.Count > 0;
        if (have)
        {
            pkm = cachePkms[0];
            cachePkms.RemoveAt(0);
        }
        return have;
    }
    /// <summary>
    /// Takes one pokemon, lets it update its buffs for trigger, and calls itself again from that
    /// pokemon's completion callback; once cachePkms is empty it runs callback. The updates are
    /// therefore strictly one after another.
    /// </summary>
    void UpdatePkmBuffs(BattlePhase trigger, Action callback)
    {
        BattlePkm pkm;
        if (PopCachePkm(out pkm))
        {
            Action pkmUpdateEnd = () =>
            {
                UpdatePkmBuffs(trigger, callback);
            };
            pkm.UpdateBuffs(trigger, pkmUpdateEnd);
        }
        else
        {
            LogicHelper.ExcuteCB(callback);
        }
    }

    /// <summary>
    /// BeforeAction and AfterAction update only lastSkillActioner's buffs; TurnBegin and TurnEnd
    /// clear isBeAtk on every pokemon and update the living ones on the field. Buffs are skipped
    /// once a side has lost. Other phases call back at once, after waiting for animations and
    /// deaths in the buff cases.
    /// </summary>
    void SetBattlePhase(BattlePhase newPhase, Action callback)
    {
        battlePhase = newPhase;
        Action safeCb = () =>
        {
            if (callback != null)
                callback();
        };
        Action updateBuff = () =>
        {
            BattlePkm.WaitForAllPkmAnims(() =>
            {
                BattlePkm.UpdateAllPkmIconsUnderHPBar();
                BattlePkm.WaitForAllPkmDead(safeCb);
            });
        };

        switch (battlePhase)
        {
            case BattlePhase.BeforeAction:
            case BattlePhase.AfterAction:
                if (lastSkillActioner != null && HasWinnerOrLoser2() == false)
                {//要進行回合結束相關buff戰鬥結算
                    lastSkillActioner.UpdateBuffs(battlePhase, updateBuff);
                }
                else
                {
                    updateBuff();
                }
                break;
            case BattlePhase.TurnBegin:
            case BattlePhase.TurnEnd:
                if (HasWinnerOrLoser2() == false)
                {
                    cachePkms.Clear();
                    List<BattlePkm> allpkms = BattlePkm.GetAllPkms();
                    for (int i = 0, imax = allpkms.Count; i < imax; i++)
                    {
                        var p = allpkms[i];
                        p.isBeAtk = false;
                        if (p.deaded || p.inBag)
                        {
                            continue;
                        }
                        cachePkms.Add(p);
                    }
                    UpdatePkmBuffs(newPhase, updateBuff);
                }
                else
                {
                    updateBuff();
                }
                break;
            default:
                safeCb();
                break;
        }


    }

    /// <summary>
    /// For the listed celestial ids, a pokemon is granted only while that element's isChallange
    /// flag is false; the water one also needs exactly 3 successful challenges. Example: WaterId
    /// with the flag false and a count of 2 skips the grant and runs callback. Unknown ids also
    /// just run callback.
    /// </summary>
    void GetCelestial(BattlePkm target, Action callback)
    {
        if (target.hashId == CeleMonCahllange.WaterId)
        {
            if (DataManager.I.currData.isChallangeWaterCelestialMonster)
            {
                LogicHelper.ExcuteCB(callback);
            }
            else if (DataManager.I.currData.successChallangeWaterCelestialMonsterCount == 3)
            {
                CatchCeleMonster(target, callback);
            }
            else
            {
                LogicHelper.ExcuteCB(callback);
            }

        }
        else if (target.hashId == CeleMonCahllange.WindId)
        {
            if (DataManager.I.currData.isChallangeWindCelestialMonster)
            {
                LogicHelper.ExcuteCB(callback);
            }
            else
            {
                CatchCeleMonster(target, callback);
            }

        }
        else if (target.hashId == CeleMonCahllange.FireId)
        {
            if (DataManager.I.currData.isChallangeFireCelestialMonster)
            {
                LogicHelper.ExcuteCB(callback);
            }
            else
            {
                CatchCeleMonster(target, callback);
            }

        }
        else if (target.hashId == CeleMonCahllange.WoodId)
        {
            if (DataManager.I.currData.isChallangeWoodCelestialMonster)
            {
                LogicHelper.ExcuteCB(callback);
            }
            else
            {
                CatchCeleMonster(target, callback);
            }

        }
        else if (target.hashId == CeleMonCahllange.MachineId)
        {
            if (DataManager.I.currData.isChallangeMachineCelestialMonster)
            {
                LogicHelper.ExcuteCB(callback);
            }
            else
            {
                CatchCeleMonster(target, callback);
            }

        }
        else if (target.hashId == CeleMonCahllange.ThunderId)
        {
            if (DataManager.I.currData.isChallangeThunderCelestialMonster)
            {
                LogicHelper.ExcuteCB(callback);
            }
            else
            {
                CatchCeleMonster(target, callback);
            }

        }
        else if (target.hashId == CeleMonCahllange.SoilId)
        {
            if (DataManager.I.currData.isChallangeSoilCelestialMonster)
            {
                LogicHelper.ExcuteCB(callback);
            }
            else
            {
                CatchCeleMonster(target, callback);
            }

        }
        else if (target.hashId == CeleMonCahllange.WrestleId)
        {
            if (DataManager.I.currData.isChallangeWrestleCelestialMonster)
            {
                LogicHelper.ExcuteCB(callback);
            }
            else
            {
                CatchCeleMonster(target, callback);
            }

        }
        else
        {
            LogicHelper.ExcuteCB(callback);
        }
    }

    /// <summary>
    /// Adds a pokemon made by RandomPokemon(1) for the target's hashId to the save and shows the
    /// capture panel, which is given callback to continue the battle ending.
    /// </summary>
    void CatchCeleMonster(BattlePkm target, Action callback)
    {
        PokemonDataInDB db = PokemonMgr.Instance.GetPokemonDataInDB(target.hashId);
        PokemonData pkdata = db.RandomPokemon(1);
        DataManager.I.currData.CapturePokemon(pkdata);
        GameUIControl.Instance.LoadUINP(GameUIType.Panel_GetCeleMonsterData, (go) =>
        {
            go.GetComponent<UICapturedTip>().Open(CapturedTitle.GetCeleMonster, pkdata, callback, true);
        });
    }

    /// <summary>
    /// Builds the result first, which already writes experience, HP and rewards into the save, then
    /// shows the win or lose UI. allUIEnd is what finally calls EndBattle.
    /// </summary>
    void HandleWhinnerOrLoser()
    {
        BattleResult result = MakeBattleResult();
        Panel_Fighting ui = Panel_Fighting.Instance;
        if (ui == null)
        {
            Debug.LogWarning("[Error] 戰鬥UI被意外刪除");
            return;
        }
        ui.ShowMsgBoxPanel(false);
        Action allUIEnd = () =>
        {
            // GetAllPkms(false) gives the right side, so in GodMonster wins the celestial check
            // uses the first opponent pokemon.
            List<BattlePkm> leftPkms = BattlePkm.GetAllPkms(false);
            if (leftWinner)
            {
                BattlePkm target = leftPkms[0];
                if (target != null && mode == BattleMode.GodMonster)
                {
                    GetCelestial(target, () =>
                    {
                        EndBattle(result);
                    });
                }
                else
                {
                    EndBattle(result);
                }
            }
            else
            {
                EndBattle(result);

            }

        };

        if (result.leftWinner)
        {
            ResourceMgr<AudioClip, AudioManager>.Instance.BattleOtherSoundPlay(BattleSound.BattleSucess);
            // A win with a capture shows the capture panel and ends through allUIEnd, skipping the
            // win panel and the level-up and skill panels.
            if (result.IsCapturePokemon())
            { //捕获了精灵
                if (result.IsCaptureTooMore())
                { //检查，如果抓多余了要是出现就是程式的bug了
                    Debug.LogWarning("[Error] 哈哈哈哈哈");
                    return;
                }
                //播放抓到畫一個新寶可夢畫面
                GameUIControl.Instance.LoadUINP(GameUIType.Panel_GetCeleMonsterData, (g11)=> {
                    g11.GetComponent<UICapturedTip>().Open(CapturedTitle.CapANewPkm, result.newPokemons[0], allUIEnd, true);
                });
            }
            else
            {
                // Runs after the win panel: level-up panels first, then the new-skill panel, then
                // allUIEnd. It is set before ShowWinPanel so the panel finds it in place.
                ui.finishShowResult = () =>
                {
                    if (result.lvUpInfo.Count > 0)
                    {//精灵升级
                        int index = 0;
                        if (index < result.lvUpInfo.Count)
                        {
                            LevelUp(index, result, allUIEnd);
                        }
                    }
                    else if (result.IsGetNewSkill())
                    {
                        Action<GameObject> loadEnd = (UIObject) =>
                        {
                            Panel_GetNewSkill getNewSkillUI = UIObject.GetComponent<Panel_GetNewSkill>();
                            getNewSkillUI.Show(result.newSkInfo, () =>
                            {
                                GameUIControl.Instance.DeletePanel(getNewSkillUI.gameObject);
                                allUIEnd();
                            });
                        };
                        GameUIControl.Instance.LoadUINP(GameUIType.Panel_GetSkill, loadEnd);
                    }
                    else
                    {
                        allUIEnd();
                    }
                };
                // BigChaosFight uses its own result panel, which calls allUIEnd directly.
                if (mode == BattleMode.BigChaosFight)
                {
                    GameUIControl.Instance.LoadUINP(GameUIType.Panel_PokemonChoasBattleResult, (go) =>
                    {
                        go.GetComponent<Panel_PokemonChoasBattleResult>().ShowWinOrLostResult(true, allUIEnd);
                    });
                }
                else
                {
                    ui.ShowWinPanel(result.baseInfo);
                }
            }

        }
        else
        {
            ResourceMgr<AudioClip, AudioManager>.Instance.BattleOtherSoundPlay(BattleSound.BattleFailure);
            // On defeat the lose panel hands control back through finishShowResult; BigChaosFight
            // again uses its own panel.
            ui.finishShowResult = allUIEnd;
            if (mode == BattleMode.BigChaosFight)
            {
                GameUIControl.Instance.LoadUINP(GameUIType.Panel_PokemonChoasBattleResult, (go) =>
                {
                    go.GetComponent<Panel_PokemonChoasBattleResult>().ShowWinOrLostResult(false, allUIEnd);
                });
            }
            else
            {
                ui.ShowLosePanel(allowUseResetAll);
            }
        }
    }
    /// <summary>
    /// Shows one level-up panel per lvUpInfo entry, recursing from each panel's close callback with
    /// the next index, then the new-skill panel when there is one, then allUIEnd.
    /// </summary>
    void LevelUp(int index, BattleResult result, Action allUIEnd)
    {
        GameUIControl.Instance.LoadUINP(GameUIType.Panel_LevelUp, (go1) =>
        {
            var lvUpUI = go1.GetComponent<Panel_LevelUp>();
            PokemonData oldData = result.lvUpInfo[index].oldPkm;
            int oldLv = (int)result.lvUpInfo[index].oldPkm.lv;
            PokemonData newData = result.lvUpInfo[index].newPkm;
            int expUped = result.lvUpInfo[index].expUped;
            lvUpUI.ShowPanel(oldData, newData, oldLv, expUped, () =>
            {
                index++;
                if (index >= result.lvUpInfo.Count)
                {
                    if (result.IsGetNewSkill())
                    {

                        Action<GameObject> loadEnd = (UIObject) =>
                        {
                            Panel_GetNewSkill getNewSkillUI = UIObject.GetComponent<Panel_GetNewSkill>();
                            getNewSkillUI.Show(result.newSkInfo, () =>
                            {
                                GameUIControl.Instance.DeletePanel(getNewSkillUI.gameObject);
                                allUIEnd();
                            });
                        };
                        GameUIControl.Instance.LoadUINP(GameUIType.Panel_GetSkill, loadEnd);

                    }
                    else
                    {
                        allUIEnd();
                    }
                }
                else
                {
                    LevelUp(index, result, allUIEnd);
                }
            });
        });
    }

    /// <summary>
    /// Common end of every action: AfterAction buffs, then either the next action or the result
    /// when a side has lost.
    /// </summary>
    void ApplyActionEnd()
    {
        Action roundEndAction = () =>
        {
            if (!HasWinnerOrLoser())
            {
                ProccessNextAction();
            }
            else
            {
                HandleWhinnerOrLoser();
            }
        };
        BattlePhase AfterAction = BattlePhase.AfterAction;
        SetBattlePhase(AfterAction, roundEndAction);
    }

    /// <summary>
    /// A side has lost when every one of its players IsLoser; an empty side counts as lost. If the
    /// left side lost, leftWinner becomes false and true is returned, even when both sides lost. In
    /// every other case leftWinner becomes true, and the method returns true only when the right
    /// side lost.
    /// </summary>
    bool HasWinnerOrLoser()
    {
        List<BattlePlayer> left = new List<BattlePlayer>();
        List<BattlePlayer> right = new List<BattlePlayer>();
        for (int i = 0, imax = playerList.Count; i < imax; i++)
        {
            BattlePlayer p = playerList[i];
            if (p.teamLeft)
            {
                left.Add(p);
            }
            else
            {
                right.Add(p);
            }
        }
        Func<List<BattlePlayer>, bool> f = (list) =>
        {
            for (int i = 0, imax = list.Count; i < imax; i++)
            {
                if (!list[i].IsLoser())
                {
                    return false;
                }
            }
            return true;
        };

        bool leftLose = f(left);
        bool rightLose = f(right);
        if (leftLose == true)
        {
            leftWinner = false;
            return true;
        }

        leftWinner = true;
        if (rightLose == true)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same loss test without writing leftWinner, so SetBattlePhase can skip buff updates after a
    /// decided battle without changing the winner.
    /// </summary>
    bool HasWinnerOrLoser2()
    {
        List<BattlePlayer> left = new List<BattlePlayer>();
        List<BattlePlayer> right = new List<BattlePlayer>();
        for (int i = 0, imax = playerList.Count; i < imax; i++)
        {
            BattlePlayer p = playerList[i];
            if (p.teamLeft)
            {
                left.Add(p);
            }
            else
            {
                right.Add(p);
            }
        }
        Func<List<BattlePlayer>, bool> f = (list) =>
        {
            for (int i = 0, imax = list.Count; i < imax; i++)
            {
                if (!list[i].IsLoser())
                {
                    return false;
                }
            }
            return true;
        };

        return f(left) || f(right);
    }

    /// <summary>
    /// Builds the result and applies it to the save. BigChaosFight stops after the winner flag.
    /// Otherwise it records old values for the SELF player's pokemon, then on a real win gives
    /// awards, experience, struggling points and new skills, and finally fills new values and
    /// mode-specific drops.
    /// </summary>
    BattleResult MakeBattleResult()
    {
        MapManager.Instance.GetComponent<RoleBfx>().endFbx(); 
        BattleResult result = new BattleResult();
        GameData data = DataManager.I.currData;
        
        if (MonoSingleton<FightClubDataMgr>.Instance.FightClubPkm)
        {
            MonoSingleton<FightClubDataMgr>.Instance.FightClubPkm = false;
        }
        result.leftWinner = leftWinner;

        switch (mode)
        {
            case BattleMode.BigChaosFight:
                return result;
            default:
                break;
        }

        BattlePlayer player;
        FindSelfPlayer(out player);

        if (player == null)
        {
            Debug.LogWarning("[Error] 无法解析的错误");
            return result;
        }

        // lvUpInfo and baseInfo get one entry per selfPkms entry in the same order, so later loops
        // can use the same index i; the removal loops run only after those indexed loops.
        List<BattlePkm> selfPkms = BattlePkm.GetPkmInTeam(player.playerId, true);
        bool updateHpToBag = true;
        switch (mode)
        {
            case BattleMode.GodMonster:
                updateHpToBag = false;
                break;
            default:
                break;
        }
        for (int i = 0, imax = selfPkms.Count; i < imax; i++)
        {
            BattlePkm battle = selfPkms[i];
            UIInfo info = new UIInfo();
            info.pkmId = battle.hashId;
            info.pokemonName = battle.pkmName;
            info.iconName = battle.icon;
            PokemonData oldPokemon = data.GetPokemon(battle.inBagIndex);
            LvUpInfo idp = new LvUpInfo();
            // expUped holds the old experience for now; the level-up loop further down turns it
            // into experience gained.
            idp.oldPkm = oldPokemon.Clone();
            idp.expUped = (int)oldPokemon.exp;
            result.lvUpInfo.Add(idp);//就得到了升级信息

            if (result.leftWinner == true && isEscape == false)
            {
                // Snapshot of the struggling points before the battle; the loop further down
                // replaces it with the difference.
                info.abilitiesUp = oldPokemon.struggling.Clone();//鹿的果实

            }
            info.oldLevel = (int)oldPokemon.lv;
            info.oldHealth = (int)oldPokemon.hp;
            info.oldExp = (int)oldPokemon.exp;
            info.expMaxOld = oldPokemon.GetExpNeed();
            info.doubleAbilitiesUp = battle.IsEquiped<StruggleMachine>();//判一下装备的道具有没有鹿的果实
            info.doubleExpUp = battle.IsEquiped<ExpMachine>();//判一下装备的道具有没有经验糖

            result.baseInfo.Add(info);

            // In GodMonster battles the HP in the bag is left as it was; in every other mode it
            // takes the battle health.
            if (updateHpToBag)
            {
                oldPokemon.hp = battle.health;
            }
        }

        //战斗胜利结果
        if (result.leftWinner == true && isEscape == false)
        {
            // When any SELF pokemon has GoldMachine equipped, every award with ID 4001 is listed
            // twice, so it is granted twice.
            bool goldenBelt = false;
            for (int i = 0, imax = selfPkms.Count; i < imax; i++)
            {
                if (selfPkms[i].IsEquiped<GoldMachine>())
                {
                    goldenBelt = true;
                    break;
                }
            }
            //奖励金币
            for (int i = 0, imax = playerList.Count; i < imax; i++)
            {
                BattlePlayer opponent = playerList[i];
                // Only right-side NPC players give awards; ids and amounts are paired by index up
                // to the shorter of the two lists.
                if (opponent.teamLeft || opponent.mode != PlayerMode.NPC)
                    continue;
                result.npcKeys.Add(opponent.npcKey);
                MonoSingleton<AchievementTool>.Instance.GetNPC();
                for (int j = 0, jmax = System.Math.Min(opponent.awardIds.Count, opponent.awardAmounts.Count); j < jmax; j++)
                {
                    int ID = opponent.awardIds[j];
                    int Amount = opponent.awardAmounts[j];
                    result.awardIds.Add(ID);
                    result.awardAmounts.Add(Amount);

                    if (goldenBelt && ID == 4001)
                    {
                        result.awardIds.Add(ID);
                        result.awardAmounts.Add(Amount);
                    }
                }
            }
            MonoSingleton<MissionManager>.Instance.ApplyAwards(result.awardIds, result.awardAmounts);

            List<BattlePkm> struggleProvider = new List<BattlePkm>();//挣扎共享者
            List<BattlePkm> struggleReceiver = new List<BattlePkm>();//挣扎接受者
            List<BattlePkm> expReceiver = new List<BattlePkm>();     //应该要获取经验者
            List<BattlePkm> expNotReceiver = new List<BattlePkm>();  //不应该要获取经验者
            // Pokemon at level 100 or above get no experience at all. The rest split into those
            // that battled, which share the experience, and those that did not, which can only get
            // some through LearnMachine.
            for (int i = 0, imax = selfPkms.Count; i < imax; i++)
            {
                BattlePkm pm = selfPkms[i];
                if (pm.level >= 100)
                    continue;//我方精灵到100级后经验死机
                if (pm.battled)
                    expReceiver.Add(pm);//拿的
                else
                    expNotReceiver.Add(pm);//不拿的
            }
            int totalExp = 0;
            // The pool is the sum of exp of every right-side BattlePkm.
            List<BattlePkm> allPkms = BattlePkm.GetAllPkms(false);
            for (int i = 0, imax = allPkms.Count; i < imax; i++)
            {
                totalExp += allPkms[i].exp;//总经验机是对方的总经验量+我方已经参战者的总经验所获得的
            }

            var ms = MonoSingleton<MissionManager>.Instance.GetMissions<BattleMission>();
            bool tellDefeat = false;
            for (int i = 0, imax = defeatInfos.Count; i < imax; i++)
            {
                DefeatInfo info = defeatInfos[i];
                //这个打赢精灵的pokemon是我方负责打输对方的pokemon
                if (info.winner.teamLeft)
                {
                    // Walks backwards so entries can be removed; missions no longer UnFinished are
                    // dropped from ms and skipped for the later defeats.
                    for (int j = ms.Count - 1; j >= 0; j--)
                    {
                        var m = ms[j];
                        if (m.state != (int)MissionState.UnFinished || m == null)
                        {
                            ms.RemoveAt(j);
                            continue;
                        }
                        if (!isEscape && m.monsterId == info.loser.hashId)
                        {
                            MonsterID id = new MonsterID() { hashId = m.hashId, monsterId = info.loser.hashId };
                            MonoSingleton<MissionManager>.Instance.SendParam(id);
                        }
                    }

                    if (!isEscape)
                    {
                        if (MonoSingleton<MissionManager>.Instance.DefeatedPkm(info.loser.hashId))
                        {
                            tellDefeat = true;
                        }
                    }
                    struggleProvider.Add(info.winner);
                    struggleReceiver.Add(info.loser);
                }
            }
            if (tellDefeat)
            {
                LogicHelper.WaitUntil(() => !MonoSingleton<BattleMgr>.Instance.battling && !UIConfirmationBox.Instance.opening,
                    () => UIConfirmationBox.Instance.Show(Localization.Get("k130009"), null));//恭喜！你完成了1個任務！
            }
            ms.Clear(); ms = null;
            // Integer division happens first. Example: a pool of 1000 and 3 receivers give 1000 /
            // 3 = 333, then 333 / 7 = 47.57, rounded to 48 each. No receivers counts as 1.
            int singleExp = expReceiver.Count;
            if (singleExp == 0) singleExp = 1;
            totalExp = Mathf.RoundToInt((totalExp / singleExp) / 7f);

            if (!isEscape)
            {
                for (int i = 0, imax = expReceiver.Count; i < imax; i++)
                {
                    BattlePkm battled = expReceiver[i];
                    // ExpMachine scales the share and is rounded; the boost from expUp is then
                    // applied with a floor while expCount is above -1. Example: share 48 with
                    // expScale 1.5 gives 72, and expUp 2 then gives 144.
                    int expPerHead = totalExp;
                    ExpMachine machine = battled.GetEquiped<ExpMachine>();
                    if (machine != null)
                    {
                        expPerHead = Mathf.RoundToInt(expPerHead * machine.expScale);//经验机的系数
                    }
                    PokemonData pmdata = data.GetPokemon(battled.inBagIndex);
                    if (pmdata != null)
                    {
                        if (data.expCount > -1)
                            pmdata.ApplyExpUp(Mathf.FloorToInt(expPerHead * data.expUp));
                        else
                            pmdata.ApplyExpUp(expPerHead);
                    }
                }


                // A pokemon that did not battle gets the per-head share times expRateGet only when
                // it has LearnMachine equipped.
                for (int i = 0, imax = expNotReceiver.Count; i < imax; i++)
                {
                    BattlePkm battle = expNotReceiver[i];
                    LearnMachine mc = battle.GetEquiped<LearnMachine>();
                    if (mc != null)
                    {
                        PokemonData data_ = data.GetPokemon(battle.inBagIndex);
                        if (data_ != null)
                        {
                            data_.ApplyExpUp(Mathf.RoundToInt(totalExp * mc.expRateGet)); //计算学习装置的出的经验另外加?
                        }
                    }
                }
            }


            // Snapshot after all experience has been added; lvUpInfo still lines up with selfPkms
            // here.
            for (int i = 0, imax = selfPkms.Count; i < imax; i++)
            {
                result.lvUpInfo[i].newPkm = data.GetPokemon(selfPkms[i].inBagIndex).Clone();
            }


            // Walks backwards so entries can be removed. An entry with the same hashId and no
            // level gain is dropped; a changed hashId keeps it. For the rest, expUped becomes the
            // experience from the old to the new level minus the old exp plus the new exp.
            // Example: if GetExp returns 100 for levels 5 to 6, old exp 80 and new exp 30 give 50.
            for (int i = result.lvUpInfo.Count - 1; i >= 0; i--)
            {
                LvUpInfo rts = result.lvUpInfo[i];
                if (rts.oldPkm.hashId == rts.newPkm.hashId && rts.oldPkm.lv >= rts.newPkm.lv)
                {
                    result.lvUpInfo.RemoveAt(i);
                }
                else
                {
                    rts.expUped = (int)(PokemonMgr.Instance.GetExp(rts.oldPkm.GetDatabase().expRare, (int)rts.oldPkm.lv, (int)rts.newPkm.lv) - rts.expUped + rts.newPkm.exp);
                }
            }

            // Provider i is paired with receiver i from defeatInfos. Each right-side loser passes
            // its struggling points only once, to its first listed winner, scaled by that winner's
            // StruggleMachine when it has one.
            List<BattlePkm> struggiingReceivers = new List<BattlePkm>();
            for (int i = 0, imax = struggleProvider.Count; i < imax; i++)
            {
                BattlePkm provider = struggleProvider[i];
                float struggleScale = 1f;

                StruggleMachine machine = provider.GetEquiped<StruggleMachine>();
                if (machine != null)
                {
                    struggleScale = machine.struggleScale;
                }
                PokemonData pd = data.GetPokemon(provider.inBagIndex);
                BattlePkm receiver = struggleReceiver[i];
                if (pd != null && receiver.teamLeft == false && struggiingReceivers.Contains(receiver) == false)
                {
                    struggiingReceivers.Add(receiver);
                    if (isEscape == false)
                    {
                        pd.struggling.AddStruggling(receiver.struggling.Scale(struggleScale));//挣扎的加成
                    }
                }
            }
            struggiingReceivers.Clear();

            struggiingReceivers = null;

            // Every pokemon in the save, not only those in battle, gets a chance to learn a skill;
            // each one that learns something gets an entry for the new-skill panel.
            List<PokemonData> ps = data.GetPokemons();
            for (int i = 0, imax = ps.Count; i < imax; i++)
            {
                PokemonData p = ps[i];
                List<SkillData> learn = p.TryLearnNewSkill();
                if (learn.Count > 0)
                {
                    result.newSkInfo.Add(new GetNewSkillUIInfo
                    {
                        target = p,
                        skillLearned = learn
                    });
                }
            }

        }

        // Fills the after-battle values for the UI; baseInfo still lines up with selfPkms because
        // pruning only happens below.
        for (int i = 0, imax = selfPkms.Count; i < imax; i++)
        {
            BattlePkm battle = selfPkms[i];
            UIInfo updateHpEnergy = result.baseInfo[i];

            PokemonData pokemon = data.GetPokemon(battle.inBagIndex);


            if (result.leftWinner == true && isEscape == false)
            {
                PokemonAbility struggled = pokemon.struggling.Clone();
                // Marked as maxed when the pokemon has struggling points and
                // CanAllowStrugglingPoints returns 0.
                if (struggled.Total() > 0 && struggled.CanAllowStrugglingPoints() == 0)
                {
                    updateHpEnergy.isMaxStruggling = true;
                }
                else
                {
                    updateHpEnergy.isMaxStruggling = false;
                }

                // The gain per stat is the new struggling value minus the snapshot taken before
                // the battle. Example: attack 4 before and 7 after gives 3.
                updateHpEnergy.abilitiesUp.health = struggled.health - updateHpEnergy.abilitiesUp.health;
                updateHpEnergy.abilitiesUp.attack = struggled.attack - updateHpEnergy.abilitiesUp.attack;
                updateHpEnergy.abilitiesUp.defence = struggled.defence - updateHpEnergy.abilitiesUp.defence;
                updateHpEnergy.abilitiesUp.specificAttack = struggled.specificAttack - updateHpEnergy.abilitiesUp.specificAttack;
                updateHpEnergy.abilitiesUp.specificDefence = struggled.specificDefence - updateHpEnergy.abilitiesUp.specificDefence;
                updateHpEnergy.abilitiesUp.speed = struggled.speed - updateHpEnergy.abilitiesUp.speed;
            }

            updateHpEnergy.newLevel = (int)pokemon.lv;
            updateHpEnergy.newHealth = (int)pokemon.hp;
            updateHpEnergy.curExp = (int)pokemon.GetExp();
            updateHpEnergy.expMax = pokemon.GetExpNeed();

            // The abnormal state and sleep counter carry from the battle back into the save.
            pokemon.abnormal = battle.abnormal;
            pokemon.sleepCounter = battle.sleepCounter;

            // Skill PP are written back only when the pokemon did not level up.
            if (updateHpEnergy.LevelUped() == false)
            {
                pokemon.SetSkillEquipedPP(battle.skills);
            }
        }
        //自動檢查，如果一切用量都是0的，就取消
        if (result.leftWinner == true && isEscape == false)
        {
            // After a win, drops the equipment flags that had no effect and removes UI entries
            // that gained neither struggling points nor experience.
            for (int i = result.baseInfo.Count - 1; i >= 0; i--)
            {
                UIInfo info = result.baseInfo[i];
                bool strugglingEmpty = PokemonAbility.IsEmptyOrNull(info.abilitiesUp);
                if (info.doubleAbilitiesUp && strugglingEmpty)
                {
                    info.doubleAbilitiesUp = false;
                }
                bool expEmpty = !info.ExpUped();
                if (info.doubleExpUp && expEmpty)
                {
                    info.doubleExpUp = false;
                }
                if (strugglingEmpty && expEmpty)
                {
                    result.baseInfo.RemoveAt(i);
                }
            }
        }

        result.newPokemons.AddRange(newPokemons);
        result.CaculateExpInfos();

        //記錄擊敗關卡BOSS被抓為精靈的精靈種類和等級
        if (result.leftWinner && isEscape == false)
        {
            // Only GodMonster, FieldMonster and CopyBoss wins give drops; a GodMonster loss has
            // its own drop path, and an escape gives neither.
            switch (mode)
            {
                case BattleMode.GodMonster:
                case BattleMode.FieldMonster:
                    BattlePMFallAward.GetPMAward(result, BattlePkm.GetAllPkms(false));
                    BattlePMFallAward.PMFallAwards(result);
                    break;

                case BattleMode.CopyBoss:
                    DataManager.I.currData.SelfWin = true;
                    BattlePMFallAward.GetPMAward(result, BattlePkm.GetAllPkms(false));
                    BattlePMFallAward.CopyBossFallAwards(BattlePkm.GetAllPkms(true));
                    break;
                default:
                    break;
            }
        }
        else
        {
            if (!result.leftWinner && mode == BattleMode.GodMonster)
            {
                BattlePMFallAward.GetGodPMAward(result, BattlePkm.GetAllPkms(false));
                BattlePMFallAward.GodPMFallAwards(result, BattlePkm.GetAllPkms(false));
            }
        }
        return result;
    }

    /// <summary>
    /// Skips the win and lose panels and ends straight away with a freshly built result.
    /// </summary>
    public void ForceEndBattle()
    {
        EndBattle(MakeBattleResult());
    }

    /// <summary>
    /// Runs after the fight scene is left. With a callback, the callback gets the result before
    /// teardown. Without one, teardown comes first, and when every pokemon has no health the player
    /// is sent to the born point, with mode reset only when that finishes; battling stays true
    /// until then.
    /// </summary>
    void EndBattle(BattleResult result)
    {
        FightManager.Instance.ExitFighting(() =>
        {
            Action disposeBattle = () =>
            {
                for (int i = playerList.Count - 1; i >= 0; i--)
                {
                    BattlePlayer p = playerList[i];
                    p.Release();
                }
                actionList.Clear();
                defeatInfos.Clear();
                leftWinner = false;
                lastSkillActioner = null;
                lastAction = null;
                newPokemons.Clear();
                // With BattlePhase.None this takes the default branch and only runs the null
                // callback check.
                SetBattlePhase(BattlePhase.None, null);
                playerList.Clear();
                BattlePkm.Clear();
                allowUseResetAll = true;
                BattleBuffMgr.Instance.UnLoadPrefabs();
            };
            if (onBattleEnd != null)
            {
                onBattleEnd(result);
                onBattleEnd = null;
                disposeBattle();
                mode = BattleMode.NotBattling;
            }
            else
            {
                disposeBattle();
                if (CanStartBattle() == false)
                { //玩家所有精灵的hp为0了,要通过地图的出生点人工回满hp

                    MapManager.Instance.ForceToBornPoint(() =>
                    {
                        mode = BattleMode.NotBattling;
                    });
                }
                else
                {
                    mode = BattleMode.NotBattling;
                }
            }
        });
    }

    /// <summary>
    /// Each call starts a new turn, and the coroutine continues the flow when the counter display
    /// ends.
    /// </summary>
    void PlayTurnCounterAnim()
    {
        turns++;
        StartCoroutine(WaitForTurnCountEnd());
    }

    /// <summary>
    /// Shows the turn number and, for each right-side pokemon on the field that needs PP recovery,
    /// a message with a 0.2 second pause, then moves on to the start of the turn.
    /// </summary>
    IEnumerator WaitForTurnCountEnd()
    {
        Panel_Fighting ui = Panel_Fighting.Instance;
        if (ui == null)
        {
            Debug.LogWarning("[Error] 戰鬥UI被意外刪除");
        }
        else
        {
            ui.ShowMsgBoxPanel(true);
            BattleMsg.Log(string.Format(Localization.Get("k5086"), turns), null);
            for (int i = 0, imax = playerList.Count; i < imax; i++)
            {
                BattlePlayer p = playerList[i];
                if (!p.teamLeft)
                {
                    List<BattlePkm> pkms = p.GetCurrent();
                    for (int j = 0, jmax = pkms.Count; j < jmax; j++)
                    {
                        BattlePkm pkm = pkms[j];
                        if (pkm.needRecoverPP)
                        {
                            BattleMsg.Log(false, string.Format(Localization.Get("k5087"), pkm.pkmName));
                            yield return new WaitForSeconds(0.2f);
                        }
                    }
                }

            }
            PlayTurnCounterAnimEnd();
        }
    }

    void PlayTurnCounterAnimEnd()
    {
        // TurnBegin buffs run first. playerCounter is set to the number of players before any is
        // asked, so the queue is only processed once each of them has answered, whether by acting
        // or skipping.
        Action ShowTurnCounter = () =>
        {
            if (!HasWinnerOrLoser())
            {
                playerCounter = playerList.Count; //玩家計數器
                actionList.Clear();
                for (int i = 0, imax = playerList.Count; i < imax; i++)
                {
                    if (playerList[i].ResetActioner())
                    {
                        playerList[i].StartAction(ReceiveAction);
                    }
                    else
                    {
                        playerList[i].SkipAction(ReceiveAction);
                    }
                }
            }
            else
            {
                HandleWhinnerOrLoser();
            }
        };

        BattlePhase turnBegin = BattlePhase.TurnBegin;
        SetBattlePhase(turnBegin, ShowTurnCounter);
    }

    /// <summary>
    /// Counts the answers still missing; used by both ReceiveAction and ReceiveEnterAction, which
    /// each process the queue when it reaches 0.
    /// </summary>
    int playerCounter = 0;
    /// <summary>
    /// Actioner of the first action after sorting.
    /// </summary>
    public LeftPairTarget secondActionPkm;
    /// <summary>
    /// Collects one action per player. On the last one the list is sorted with
    /// Comparisons.SortBattleAction, which sets the order in which the actions run, and an empty
    /// queue then leads to turn end.
    /// </summary>
    void ReceiveAction(BattleAction ba)
    {
        playerCounter--;
        actionList.Add(ba);
        if (playerCounter == 0)
        {
            actionList.Sort(Comparisons.SortBattleAction);//===這個一句就讓動作排序了咧=================
            if (actionList.Count > 0)
            {
                secondActionPkm = actionList[0].actioner;
            }
            whenAcListEmpty = WhenAcListEmpty.ToTurnEnd;
            ProccessNextAction();
        }

    }

    /// <summary>
    /// Turn-end effects run in a fixed chain: poison on every affected pokemon, then burn, then
    /// forced entries for players that need one; when nobody needs to enter, the next turn starts
    /// straight away.
    /// </summary>
    void TurnEnd()
    {
        Action checkEnter = () =>
        {
            if (!CheckEnterAction())
            {
                NextTurn();
            }
        };

        List<BattlePkm> poisoningList;

        List<BattlePkm> burnList;
        Action checkBurn = () =>
        {
            if (SelectAbnormalPokemons(AbnormalState.Burn, out burnList))
            {
                PlayAbnormalAnim(AbnormalState.Burn, burnList, checkEnter);
            }
            else
            {
                checkEnter();
            }
        };
        if (SelectAbnormalPokemons(AbnormalState.Poisoning, out poisoningList))
        {
            PlayAbnormalAnim(AbnormalState.Poisoning, poisoningList, checkBurn);
        }
        else
        {
            checkBurn();
        }
    }

    /// <summary>
    /// Collects the on-field pokemon of every player that have the given abnormal state; true when
    /// there is at least one.
    /// </summary>
    bool SelectAbnormalPokemons(AbnormalState abState, out List<BattlePkm> selected)
    {
        selected = new List<BattlePkm>();
        for (int i = 0, imax = playerList.Count; i < imax; i++)
        {
            BattlePlayer p = playerList[i];
            List<BattlePkm> pkms = p.GetCurrent();
            for (int j = 0, jmax = pkms.Count; j < jmax; j++)
            {
                BattlePkm pkm = pkms[j];
                if (pkm.abnormal == abState)
                {
                    selected.Add(pkm);
                }
            }
        }
        return selected.Count > 0;
    }

    /// <summary>
    /// Uses up the list it is given: the first pokemon is removed and its effect played, and the
    /// call repeats from that effect's callback until the list is empty, then runs callback.
    /// </summary>
    void PlayAbnormalAnim(AbnormalState state, List<BattlePkm> abnormalList, Action callback)
    {

        Action abnormalActionEnd = () =>
        {
            PlayAbnormalAnim(state, abnormalList, callback);
        };

        if (abnormalList.Count > 0)
        {
            BattlePkm pkm = abnormalList[0];
            abnormalList.RemoveAt(0);
            pkm.ApplyAbnormal(state, abnormalActionEnd);
        }
        else if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// playerCounter is set to the number of players that need to enter before any of them is
    /// asked, so ReceiveEnterAction processes the queue only after the last one answers. Returns
    /// false when nobody needs to enter.
    /// </summary>
    bool CheckEnterAction()
    {
        List<BattlePlayer> needForceEnterPlayers = new List<BattlePlayer>();
        for (int i = 0, imax = playerList.Count; i < imax; i++)
        {
            BattlePlayer p = playerList[i];
            if (p.NeedEnterAction())
            {
                needForceEnterPlayers.Add(p);
            }
        }
        playerCounter = needForceEnterPlayers.Count;
        bool ret = needForceEnterPlayers.Count > 0;
        for (int i = 0, imax = needForceEnterPlayers.Count; i < imax; i++)
        {
            needForceEnterPlayers[i].ForceEnterAction(ReceiveEnterAction);
        }
        return ret;
    }

    /// <summary>
    /// After the last forced entry, the entries are played and an empty queue leads to the next
    /// turn instead of turn end.
    /// </summary>
    void ReceiveEnterAction(BattleAction ba)
    {
        playerCounter--;
        actionList.Add(ba);
        if (playerCounter == 0)
        {
            whenAcListEmpty = WhenAcListEmpty.ToNextTurn;
            ProccessNextAction();
        }
    }

    /// <summary>
    /// Starts the next turn through the turn counter unless a side has lost. The action queue is
    /// empty here, so ProccessNextAction goes straight to PlayTurnCounterAnim.
    /// </summary>
    void NextTurn()
    {
        if (HasWinnerOrLoser())
        {
            HandleWhinnerOrLoser();
        }
        else
        {
            whenAcListEmpty = WhenAcListEmpty.ToPlayTurnCounterAnim;
            ProccessNextAction();
        }
    }

}
