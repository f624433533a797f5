/*
 * Runs a timed fishing minigame when the pole is used. If the map and the player's layer allow it,
 * the player enters the fishing state and button A is rebound to the reel action. A coroutine on a
 * persistent helper then moves a phase through too-fast, fishing and too-late windows. A press of
 * A, or the timeout, resolves the phase into a dialog, then either a wild battle with the rolled
 * AI id or restored controls. AddListener must be paired with RemoveListener, since only
 * RemoveListener restores the saved button-A handler and clears the backpack flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FishingPole : Item {
    public enum Enums {
		Shabby, Nice, Best
	}

    public FishingPole.Enums type;

    #region 流程控制
    /// <summary>
    /// Dialog ids passed to UIDialogMenu.Open, one per outcome: use refused, reeled too early,
    /// nothing caught, bite, and escaped.
    /// </summary>
    private const int useFailedDialogId = 6001;
    private const int receiveToFastDiaolgId = 6002;
    private const int fishingNothingDialogId = 6003;
    private const int fishingPokemonDialogId = 6004;
    private const int escapeDialogId = 6005;

    /// <summary>
    /// Seconds during which a press counts as too fast. FishingTime is the length of both the bite
    /// window and the too-late window, so with a catch the cast resolves by itself at 4 + 1 + 1 = 6
    /// seconds.
    /// </summary>
    private const float TooFastTime = 4f;
	private const float FishingTime = 1f;

	/// <summary>
	/// Read by ClickAcceptBtn when its callback runs to choose the outcome, and set back to None
	/// once that callback has run.
	/// </summary>
	private Phase phase = Phase.None;

	private enum Phase {
		None = 0,
        TooFast,
        Fishing,
		TooLate
	}

	/// <summary>
	/// Filled by CaculateResult after the too-fast wait and read by StartBattle as the single wild
	/// opponent.
	/// </summary>
	private int aiId;
	private FishingHelper helper = null;
	/// <summary>
	/// Button A's previous onClick, saved by ForceSetupBtnAEvent; it is non-null only while the
	/// fishing handler is installed.
	/// </summary>
	private UIEventListener.VoidDelegate btnAEvent = null;
	/// <summary>
	/// Set when fishing starts from the backpack; AddListener and RemoveListener then also hide or
	/// show the main and control panels.
	/// </summary>
	private bool isBackPackFishingBtnClick = false;

    // Step0
    public override void ApplyUsingInPanel(int useAmount) {
		var player = PlayerControl.Instance;
        if (Panel_Backpack.Instance != null) {
            CloseBackPackage();
        }
        // Layer 9 is required as it stands; on refusal the phase is reset and no listeners or
        // coroutine are started.
        if (MapManager.Instance.AllowFishingAction() && player.inLayer == 9) {
            // Step1
            PlayerControl.Instance.ChangePlayState(PlayState.fishing);
			phase = Phase.TooFast;
            this.AddListener();

            // The helper is created once per pole and survives scene loads, so the coroutine keeps
            // running; ClickAcceptBtn stops every coroutine on it.
            if (helper == null) {
                helper = FishingHelper.Get();
                GameObject.DontDestroyOnLoad(helper);
            }
            helper.StartCoroutine(this.WaitIt());
        }
        else {
			phase = Phase.None;
            // Step1Failed
            MonoSingleton<UIDialogMenu>.Instance.Open(useFailedDialogId, null);
        }
    }

	/// <summary>
	/// Timeline with a catch: a press before 4s resolves as TooFast, between 4s and 5s as Fishing,
	/// and between 5s and 6s as TooLate; at 6s ClickAcceptBtn is called here with TooLate, which
	/// gives the escape dialog.
	/// </summary>
	private IEnumerator WaitIt() {	
		// Step2
		yield return new WaitForSeconds(TooFastTime);

        // 检查当前区域是否有配置的宝可梦 && 是否钓中
        if (this.CaculateResult(out aiId))
        {
            // The completion callback is empty; the phase timing comes from the waits below, not
            // from this animation.
            MapManager.Instance.GetExcalmatoryMark().Play(PlayerControl.Instance, () => {

			});
			phase = Phase.Fishing;
			yield return new WaitForSeconds(FishingTime);
            // Step3
            phase = Phase.TooLate;
            yield return new WaitForSeconds(FishingTime);
            // Step4
            this.ClickAcceptBtn();
        }
        else
        {
			phase = Phase.None;
            // Step3
            this.SetupBtnAState(false);
            this.ToNormalState(() => {
                // Step4
                MonoSingleton<UIDialogMenu>.Instance.Open(fishingNothingDialogId, () =>
                {
                    this.ToIdleState();               
                    this.RemoveListener();
                });
            });
        }
	}

	private void CloseBackPackage() {
		isBackPackFishingBtnClick = true;
		GameUIControl.Instance.DeletePanel(Panel_Backpack.Instance.gameObject);
		UISingleton<Panel_Money>.Instance.Show(false, 0);
	}

    /// <summary>
    /// RemoveListener runs only in the battle-end callback, so the fishing controls stay in place
    /// until the battle finishes; if a battle still cannot be started afterwards, the player is
    /// moved to the born point.
    /// </summary>
    void StartBattle() {
        var bm = MonoSingleton<BattleMgr>.Instance;
		bm.AddPlayer(BattlePlayer.GenerateSelfPlayer());
		bm.AddPlayer(BattlePlayer.GenerateAIPlayer(new List<int>()
		{
			aiId
		}));
        MonoSingleton<AchievementTool>.Instance.FishPM(aiId);
        bm.StartBattle(BattleMode.FieldMonster, FightSceneType.Water, br => {
            this.RemoveListener();

            if (!BattleMgr.CanStartBattle()) {
                MapManager.Instance.ForceToBornPoint(null);
            }
        });
    }

    // Step4-可选
    void ToIdleState() {
        // Clears the callback stored by ToNormalState.
        PlayerControl.Instance.fishingfinish = null;
        PlayerControl.Instance.ChangePlayState(PlayState.idle);
    }

#region 无法抽象出去的操作
    private void ClickAcceptBtn() {
        // Stopping WaitIt keeps a manual press from being followed by the timed call at 6s.
        helper.StopAllCoroutines();
		this.ToNormalState(() => {
            switch (phase) {
                case Phase.None:
                    Debug.LogWarning("[Error] 还没钓鱼。。。");
                    break;
                case Phase.TooFast:
                    MonoSingleton<UIDialogMenu>.Instance.Open(receiveToFastDiaolgId, () =>
                    {
                        this.ToIdleState();
                        this.RemoveListener();
                    });
                    break;
				case Phase.Fishing:
                    MonoSingleton<UIDialogMenu>.Instance.Open(fishingPokemonDialogId, () =>
                    {
                        this.ToIdleState();
                        this.StartBattle();
                    });
                    break;
                case Phase.TooLate:
                    MonoSingleton<UIDialogMenu>.Instance.Open(escapeDialogId, () =>
                    {
                        this.ToIdleState();
                        this.RemoveListener();
                    });
                    break;
            }
            phase = Phase.None;
        });		
		// Runs before the callback, so A disappears at once and a second press cannot resolve the
		// same cast twice.
		this.SetupBtnAState(false);
    }

    private void AddListener() {
        PlayerControl.Instance.bFishing=true;
        if(isBackPackFishingBtnClick) {
            Panel_Main.Instance.ShowUI(false);
        }
       // Only button A stays visible while fishing.
       this.ForceSetupBtnAEvent(ClickAcceptBtn);
       this.SetupBtnStates(false,false,true);
       Panel_Control.Instance.ShowUI(true);
    }

	private void RemoveListener() {		
		Panel_Main.Instance.ShowUI(true);
		PlayerControl.Instance.bFishing=false;
		this.ResetBtnAEvent();		
		// Passing reset=true re-enables B, Y and A and asks the control panel to recheck its
		// button actions.
		this.SetupBtnStates(true,true,true,true);
		if(isBackPackFishingBtnClick) {
			Panel_Control.Instance.ShowUI(false);
			isBackPackFishingBtnClick=false;
		}
    }

    /// <summary>
    /// Hands the callback to PlayerControl through fishingfinish before switching to the
    /// fishing_finish state.
    /// </summary>
    void ToNormalState(System.Action callback) {
        PlayerControl.Instance.fishingfinish = callback;
        PlayerControl.Instance.ChangePlayState(PlayState.fishing_finish);
    }

    #region 测试 - 概率设置
    [Range(0f, 1f)]
    public float odds = 1f; // 钓鱼概率
    private bool CaculateResult(out int aiId)
    {
        aiId = -1;
        // Random.value is inclusive of 1, so odds=1 fails only on an exact 1. With odds=0.3, a
        // roll of 0.25 goes on to the area lookup, while 0.4 returns false.
        if (UnityEngine.Random.value < odds)
        {
            aiId = PokemonMgr.Instance.GetFishingAIInArea(TransferManager.Instance.currGameArea, type);
            // A rolled id without AI settings counts as no catch, even though aiId has already
            // been set.
            return PokemonMgr.Instance.GetPokemonAISettings(aiId) != null;
        }
        return false;
    }
    #endregion

	private void ForceSetupBtnAEvent(System.Action onClick) {
        // A second call made without ResetBtnAEvent only logs a warning and leaves the first
        // handler installed.
        if (btnAEvent == null)
        {
            btnAEvent = UIEventListener.Get(Panel_Control.Instance.btnA).onClick;
            UIEventListener.Get(Panel_Control.Instance.btnA).onClick = delegate (GameObject go)
            {
                if (onClick != null)
                {
                    onClick();
                }
            };
        }
        else
        {
            Debug.LogWarning("please invoke 'ResetBtnAEvent' at first");
        }
    }

    private void ResetBtnAEvent() {
        if (this.btnAEvent != null) {
            UIEventListener.Get(Panel_Control.Instance.btnA).onClick = this.btnAEvent;
            this.btnAEvent = null;
        }
    }

    private void SetupBtnStates(bool btnB, bool btnY, bool btnA, bool reset = false) {
        Panel_Control.Instance.btnB.SetActive(btnB);
        Panel_Control.Instance.btnY.SetActive(btnY);
        Panel_Control.Instance.btnA.SetActive(btnA);
        if(reset) {
            Panel_Control.Instance.CheckButtonAction();
        }
    }

	private void SetupBtnAState(bool btnA) {
		Panel_Control.Instance.btnA.SetActive(btnA);
	}
#endregion
#endregion
}
