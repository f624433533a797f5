/*
 * Holds the saved state of one orchard plot and advances it in one-hour ticks. TryPlant copies a
 * seed's grow time and drops from SeedDataInDB. OnUpdate turns elapsed seconds into ticks that
 * shrink first the grow timer, then the wither timer; humidity decays on every tick, and a move to
 * a drier band lengthens growth. Once ripe the plot is Rotten and pickable: TryPickUp or the
 * auto-pick path pays out the fruits, and OnReset returns the plot to Nothing. Timers live in
 * three-slot int arrays converted through MathfHelper, while updateRemain keeps the seconds left
 * until the next tick as a decimal string.
 */
using System.Collections.Generic;
using System;
/// <summary>
/// 每一塊農田data
/// </summary>
[Serializable]
public class FruitLandData {
    /// <summary>
    /// 參考FruitLandDataInDB的hashId
    /// </summary>
    public int hashId;
    /// <summary>
    /// TryPlant and OnUpdate check this first, so a locked plot can neither be planted nor age.
    /// </summary>
    public bool unlocked;
    /// <summary>
    /// 枯萎時間秒數
    /// </summary>
    public int[] rottenRemain = new int[3];
    /// <summary>
    /// 剩餘成熟秒數
    /// </summary>
    public int[] plantRemain = new int[3];
    /// <summary>
    /// 湿度
    /// </summary>
    public int humidity;
    /// <summary>
    /// 種子的Item Id
    /// </summary>
    public int seedId;
    /// <summary>
    /// 為了覆蓋活動的大湿度，而不更改病害
    /// </summary>
    public bool lockHumidity;
    /// <summary>
    /// 湿度
    /// </summary>
    public enum Humidity
    {
        /// <summary>
        /// Order matters: OnUpdate treats a larger value as drier, with A (0) the wettest band and
        /// C (2) the driest, when it decides whether to stretch the grow timer.
        /// </summary>
        A, B, C,
    }
    /// <summary>
    /// 作物状态
    /// </summary>
    public enum State
    {
        /// <summary>
        /// 没有作物状态
        /// </summary>
        Nothing,
        /// <summary>
        /// 植物生长
        /// </summary>
        Planting,
        /// <summary>
        /// 枯萎状态
        /// </summary>
        Rotten,
        /// <summary>
        /// 枯萎等待被玩家摧毁状态
        /// </summary>
        RottenEnd
    }
    /// <summary>
    /// 作物阶段
    /// </summary>
    public enum VeiwState
    {
        /// <summary>
        /// 什么东西都没有的阶段
        /// </summary>
        None,
        /// <summary>
        /// 小树的阶段
        /// </summary>
        Tree,
        /// <summary>
        /// 随从生长完成阶段
        /// </summary>
        Follower,
        /// <summary>
        /// 果实生长完成阶段
        /// </summary>
        Fruit
    }
    /// <summary>
    /// Drives OnUpdate's per-tick growth and wither logic; only Rotten and RottenEnd allow picking.
    /// </summary>
    public State state;
    /// <summary>
    /// Read by FruitLand to choose the tree object. MakePlantTimeScale3P4 can set it to Fruit
    /// without changing state.
    /// </summary>
    public VeiwState veiwState;
    /// <summary>
    /// 会掉落的水果
    /// </summary>
    public List<ItemData> fruits = new List<ItemData>();
    /// <summary>
    /// 戦鬥對手id
    /// </summary>
    public int battleId;
    /// <summary>
    /// 果子枯萎事件次數
    /// </summary>
    public int rottenNum;
    /// <summary>
    /// 已使用化肥
    /// </summary>
	public bool usedFertilizer;
    /// <summary>
    /// 已決鬥
    /// </summary>
	public bool battled;
    /// <summary>
    /// Seconds left until the next hourly tick, stored as a decimal string and parsed with
    /// long.Parse wherever it is read. LogPlantRemain adds it to plantRemain to get the full time
    /// to ripen.
    /// </summary>
    public string updateRemain = "0";

    /// <summary>
    /// Number of wither events after which a Rotten plot becomes RottenEnd.
    /// </summary>
    static int maxRottenNum = 3;
    /// <summary>
    /// Never assigned, so it keeps the default 0 and serves as the zero bound for every countdown.
    /// </summary>
    static long Zero;
    /// <summary>
    /// 7200 s; a crop with less than this left to grow shows the Follower stage.
    /// </summary>
    static long secondsOfTwoHour = 2L * 60L * 60L;
    /// <summary>
    /// 3600 s: the length of one OnUpdate tick and the most TryPlant puts into updateRemain.
    /// </summary>
    static long secondsOfOneHour = 1L * 60L * 60L;
    [NonSerialized]
    static Action<BattleResult> battleCallback;

    /// <summary>
    /// Cuts both the remaining grow time and the time to the next tick to three quarters,
    /// truncating. For example, 8000 s left becomes 6000, which is under 7200, so the stage turns
    /// Follower, and updateRemain 3600 becomes 2700. A timer already at zero sets the stage to
    /// Fruit but leaves state unchanged.
    /// </summary>
    public void MakePlantTimeScale3P4()
    {
        // An empty string is normalized to "0" so that the long.Parse below gets a number.
        if (string.IsNullOrEmpty(updateRemain))
        {
            this.updateRemain = Zero.ToString();
        }
        long now = this.GetPlantRemainSeconds();
        if (now > Zero)
        {
            now = now * 3L / 4L;
            if (now < secondsOfTwoHour)
            {
                this.veiwState = VeiwState.Follower;
            }
        }
        if (now < Zero)
        {
            now = Zero;
        }
        if (now == Zero)
        {
            this.veiwState = VeiwState.Fruit;
        }
        long uR = long.Parse(this.updateRemain) * 3L / 4L;
        this.updateRemain = uR.ToString();
        this.SetPlantRemainSeconds(now);
        this.LogPlantRemain();
    }

    public void LogPlantRemain()
    {
        // Rebuilds the full time to ripen: plantRemain converted to seconds, plus the seconds
        // until the next tick. It then splits the total back into three parts, which the warning
        // prints as hours, minutes and seconds.
        long[] arr = MathfHelper.ConvertToLArr(this.plantRemain);
        long seconds = MathfHelper.ConvertToLSecond(arr);
        seconds += long.Parse(this.updateRemain);
        arr = MathfHelper.ConvertToLTime(seconds);
        int[] arr2 = MathfHelper.ConvertToIArr(arr);
        UnityEngine.Debug.LogWarning(string.Format("剩餘{0}小時{1}分鐘{2}秒結果", arr2[0], arr2[1], arr2[2]));
    }

    public FruitLandDataInDB GetDatabase()
    {
        return MonoSingleton<FruitLandMgr>.Instance.GetFruitLandDataInDB(this.hashId);
    }
    /// <summary>
    /// 開始種植
    /// </summary>
    public bool TryPlant(int seedId)
    {
        // An empty updateRemain is normalized so that later parsing succeeds.
        if (string.IsNullOrEmpty(this.updateRemain))
            this.updateRemain = FruitLandData.Zero.ToString();
        // Planting needs an unlocked plot in the Nothing state; otherwise nothing changes and
        // false is returned.
        if (!this.unlocked)
        {
            return false;
        }
        if (this.state != State.Nothing)
        {
            return false;
        }
        // This must be set before GetSeedDataInDB, which looks up this.seedId. If the lookup
        // fails, the new id stays stored.
        this.seedId = seedId;
        SeedDataInDB seedInfo = this.GetSeedDataInDB();
        if (seedInfo == null)
        {
            return false;
        }
        // Copies the seed's three-slot grow time, so useTime must have at least three entries.
        this.plantRemain = new int[3];
        for (int i = 0; i < 3; ++i)
        {
            this.plantRemain[i] = seedInfo.useTime[i];
        }
        // The first hour moves out of plantRemain into updateRemain. For example, a 5400 s total
        // gives updateRemain 3600 and plantRemain 1800, while a 1200 s total gives updateRemain
        // 1200 and plantRemain 0.
        long seconds = this.GetPlantRemainSeconds();
        if (seconds < FruitLandData.secondsOfOneHour)
        {
            this.updateRemain = seconds.ToString();
            seconds = FruitLandData.Zero;
        }
        else
        {
            this.updateRemain = FruitLandData.secondsOfOneHour.ToString();
            seconds -= FruitLandData.secondsOfOneHour;
        }
        this.SetPlantRemainSeconds(seconds);
        // Starts a fresh wither countdown and drop list, and clears the per-crop flags and
        // counters a previous crop may have left.
        this.OnResetRottenRemain();
        this.fruits = seedInfo.GetResults();
        this.battleId = seedInfo.GetBattleId();
        this.rottenNum = 0;
        this.state = State.Planting;
        this.veiwState = VeiwState.Tree;
        this.battled = false;
        this.usedFertilizer = false;
        this.lockHumidity = false;
        return true;
    }
    /// <summary>
	/// 开始对战
	/// </summary>
	/// <returns><c>true</c>, if battle was tryed, <c>false</c> otherwise.</returns>
	public bool TryBattle()
    {
        // Returns false with no side effects if the seed record is missing or its TryBattle
        // refuses.
        SeedDataInDB seedInfo = this.GetSeedDataInDB();
        if (seedInfo == null)
            return false;
        if (!seedInfo.TryBattle())
        {
            return false;
        }
        // Player control stays off from here until battleEnd runs; battleEnd turns it back on
        // before checking the result.
        GameUIControl.Instance.NotAllowControl();
        Action<BattleResult> battleEnd = delegate (BattleResult result)
        {
            GameUIControl.Instance.AllowControl();
            if (result.leftWinner)//胜利
            {
                MonoSingleton<AchievementTool>.Instance.CatchPkmTree();
            }
            else//失败
            {
                // After a loss, the player is sent to the born point only where BattleMgr reports
                // that battles cannot start; otherwise nothing more happens.
                if (BattleMgr.CanStartBattle())//可以开始战斗
                {
                }
                else//禁战区
                {
                    MapManager.Instance.ForceToBornPoint(null);
                }
            }
        };
        // Runs after the exclamation mark animation on the player finishes. battleId is read from
        // this plot at that moment, so the AI opponent is built from its value then.
        Action onFinished = delegate ()
        {
            var player = BattlePlayer.GenerateSelfPlayer();

            MonoSingleton<BattleMgr>.Instance.AddPlayer(player);

            var aiPlayer = BattlePlayer.GenerateAIPlayer(new List<int> { battleId }, false, false);

            MonoSingleton<BattleMgr>.Instance.AddPlayer(aiPlayer);
            // Starts a FieldMonster battle on the Wood scene, with battleEnd as the result
            // callback.
            MonoSingleton<BattleMgr>.Instance.StartBattle(BattleMode.FieldMonster, FightSceneType.Wood, battleEnd);
        };

        MapManager.Instance.GetExcalmatoryMark().Play(PlayerControl.Instance, onFinished);
        // True only means the battle sequence was started; the outcome arrives later in battleEnd.
        return true;
    }
    /// <summary>
    /// 是否可以收成果实
    /// </summary>
    public bool CanPickUp()
    {
        // A crop is pickable only after ripening, so a Planting plot returns false.
        return state == State.Rotten || state == State.RottenEnd;
    }
    /// <summary>
    /// 尝试一次收完所有果实
    /// </summary>
    public bool TryPickUp()
    {
        if (!this.CanPickUp())
        {
            return false;
        }
        //收完后，直接重置
        MonoSingleton<AchievementTool>.Instance.CatchFruitTree();
        // Grants every entry in fruits with tip popups; OnReset then clears the list and returns
        // the plot to Nothing.
        DataManager.I.currData.AddItemsAndPlayTips(this.fruits);
        this.OnReset();
        return true;
    }
    /// <summary>
    /// 尝试一次收完所有果实
    /// </summary>
    private bool TryAutoPickUp()
    {
        // Auto-pick path used by OnUpdate. It grants each fruit by hashId and amount, without tips
        // or the achievement call, then resets the plot like TryPickUp.
        if (!this.CanPickUp())
            return false;
        for (int i = 0, max = this.fruits.Count; i < max; ++i)
        {
            ItemData itemData = this.fruits[i];
            DataManager.I.currData.AddAutoPickItem(itemData.hashId, itemData.amount);
        }
        //收完后，直接重置
        this.OnReset();
        return true;
    }
    /// <summary>
    /// 取得枯萎剩餘秒數
    /// </summary>
    long GetRottenRemainSeconds()
    {
        // MathfHelper converts the three-slot array to a second count; the matching setters
        // convert back, and the grow timer uses the same pair.
        return MathfHelper.ConvertToLSecond(MathfHelper.ConvertToLArr(this.rottenRemain));
    }
    /// <summary>
    /// 設置枯萎剩餘秒數
    /// </summary>
    void SetRottenRemainSeconds(long rottenRemainSeconds)
    {
        this.rottenRemain = MathfHelper.ConvertToIArr(MathfHelper.ConvertToLTime(rottenRemainSeconds));
    }
    /// <summary>
    /// 取得剩餘成熟秒數
    /// </summary>
    long GetPlantRemainSeconds()
    {
        return MathfHelper.ConvertToLSecond(MathfHelper.ConvertToLArr(this.plantRemain));
    }
    /// <summary>
    /// 設置剩餘成熟秒數
    /// </summary>
    void SetPlantRemainSeconds(long plantRemainSeconds)
    {
        this.plantRemain = MathfHelper.ConvertToIArr(MathfHelper.ConvertToLTime(plantRemainSeconds));
    }
    /// <summary>
    /// 取得典籍资讯
    /// </summary>
    SeedDataInDB GetSeedDataInDB()
    {
        return MonoSingleton<FruitLandMgr>.Instance.GetSeedDataInDB(this.seedId);
    }
    /// <summary>
    /// 每小時會做一次湿度更新
    /// </summary>
    /// <param name="secondsPassed">经过了多久—游戏系统时间</param>
    public void OnUpdate(bool autoPick, long secondsPassed)
    {
        // A locked plot does not age, and its updateRemain is not touched.
        if (!this.unlocked)
        {
            return;
        }
        // Turns elapsed seconds into whole-hour ticks. If at least updateRemain seconds passed,
        // the first tick fires and each further full hour adds one. For example, updateRemain 1800
        // with 9000 s passed leaves 7200, giving 2 + 1 = 3 ticks and a new updateRemain of 3600 -
        // 0 = 3600. Passing exactly updateRemain seconds gives one tick and a full hour until the
        // next.
        long updateRemain = long.Parse(this.updateRemain);
        int updateTimes = 0;
        if (secondsPassed >= updateRemain)
        {
            secondsPassed -= updateRemain;
            updateTimes = (int)(secondsPassed / FruitLandData.secondsOfOneHour);
            updateRemain = FruitLandData.secondsOfOneHour - secondsPassed % FruitLandData.secondsOfOneHour;
            ++updateTimes;
        }
        else
        {
            // Fewer seconds than updateRemain passed, so no tick fires and the countdown just
            // shrinks.
            updateRemain -= secondsPassed;
            if (updateRemain < FruitLandData.Zero)
            {
                updateRemain = FruitLandData.secondsOfOneHour;
                ++updateTimes;
            }
        }

        // State is checked only once before the loop. If a tick resets the plot through auto-pick,
        // the remaining ticks still run the humidity decay below.
        if (this.state != State.Nothing)
        {
            // Each tick applies one full hour of change, however many seconds were really left in
            // it.
            for (int i = 0; i < updateTimes; ++i)//不管秒數
            {
                // The band at the start of the tick sets both the decay amount and the comparison
                // that may stretch the grow timer.
                Humidity prevTime = this.GetHumidity();
                //生长进度
                switch (this.state)
                {
                    case State.Planting:
                        // Growth step: one hour comes off the grow timer, clamped at zero.
                        long plantRemain = this.GetPlantRemainSeconds();
                        if (plantRemain > FruitLandData.Zero)
                        {
                            plantRemain -= FruitLandData.secondsOfOneHour;
                        }
                        if (plantRemain < FruitLandData.Zero)
                        {
                            plantRemain = FruitLandData.Zero;
                        }
                        this.SetPlantRemainSeconds(plantRemain);
                        if (plantRemain > FruitLandData.Zero)
                        {
                            if (plantRemain < FruitLandData.secondsOfTwoHour)
                            {
                                this.veiwState = VeiwState.Follower;
                            }
                            //need to update
                            if (updateRemain < FruitLandData.secondsOfOneHour && updateRemain > plantRemain)
                            {
                                updateRemain = plantRemain;
                            }
                        }
                        else//成长到枯萎
                        {
                            // Ripe: the timer is cleared and the state becomes Rotten, so the
                            // fruit is pickable. With autoPick, the plot is harvested and reset in
                            // the same tick.
                            this.plantRemain = new int[3];
                            this.state = State.Rotten;
                            this.veiwState = VeiwState.Fruit;
                            if (autoPick)
                            {
                                this.TryAutoPickUp();
                            }
                        }
                        // When lockHumidity is set, only the seed's own drain is skipped; the band
                        // decay below still applies.
                        if (!this.lockHumidity)
                        {
                            SeedDataInDB seedInfo = this.GetSeedDataInDB();
                            if (seedInfo != null)
                            {
                                this.humidity -= seedInfo.GetSubHumidity();
                            }
                        }
                        break;
                    case State.Rotten:
                        //自动采摘
                        if (autoPick)
                        {
                            this.TryAutoPickUp();
                        }
                        else
                        {
                            long rottenRemain = this.GetRottenRemainSeconds();
                            if (rottenRemain > FruitLandData.Zero)
                            {
                                rottenRemain -= FruitLandData.secondsOfOneHour;
                            }
                            // When the wither countdown runs out, it restarts and one wither event
                            // costs a fruit, up to maxRottenNum events. After the last one the
                            // plot becomes RottenEnd, which has no case in this switch, so only
                            // TryPickUp clears it.
                            if (rottenRemain <= FruitLandData.Zero)
                            {
                                rottenRemain = FruitLandData.Zero;
                                this.OnResetRottenRemain();
                                if (this.rottenNum < maxRottenNum)
                                {
                                    this.TryRemoveFruit();
                                }
                                //全部都枯萎完了
                                if (this.rottenNum >= maxRottenNum)
                                {
                                    this.state = State.RottenEnd;
                                }
                            }
                            else
                            {
                                this.SetRottenRemainSeconds(rottenRemain);
                            }
                        }
                        break;
                }

                // Per-tick decay by band: A loses 50, B loses 30 and C loses 20, floored at 0.
                switch (prevTime)
                {
                    case Humidity.A:
                        this.humidity -= 50;
                        break;
                    case Humidity.B:
                        this.humidity -= 30;
                        break;
                    case Humidity.C:
                        this.humidity -= 20;
                        break;
                }
                if (this.humidity < 0)
                {
                    this.humidity = 0;
                }
                Humidity currTime = this.GetHumidity();
                // A move to a drier band stretches any remaining grow time: by 12/10 on entering B
                // and by 15/10 on entering C. For example, 2530 in A drops to 2480 and enters B,
                // so 6000 s left becomes 7200. A jump straight from A to C applies only the C
                // factor.
                if (currTime > prevTime)
                {
                    switch (currTime)
                    {
                        case Humidity.B:
                            long plantRemain = this.GetPlantRemainSeconds();
                            if (plantRemain > FruitLandData.Zero)
                            {
                                this.SetPlantRemainSeconds(plantRemain * 12L / 10L);
                            }
                            break;
                        case Humidity.C:
                            long plantRemainC = this.GetPlantRemainSeconds();
                            if (plantRemainC > FruitLandData.Zero)
                            {
                                this.SetPlantRemainSeconds(plantRemainC * 15L / 10L);
                            }
                            break;
                    }
                }
            }
            // Logs the combined time to ripen once per call whenever the plot holds a crop, even
            // if no tick fired.
            this.LogPlantRemain();
        }

        // updateRemain is written back even for an empty plot, so its hourly countdown keeps
        // running without a crop.
        this.updateRemain = updateRemain.ToString();
    }

    /// <summary>
    /// Counts one wither event and takes one unit from the first fruit entry, removing that entry
    /// once its amount falls to zero or below. The break ends the loop after the first entry; with
    /// an empty list, only the counter rises.
    /// </summary>
    private void TryRemoveFruit()
    {
        ++this.rottenNum;
        int index = 0;
        while (index < this.fruits.Count)
        {
            ItemData itemData = this.fruits[index];
            --itemData.amount;
            if (itemData.amount <= 0)
            {
                this.fruits.RemoveAt(index);
            }
            break;
        }
    }

    /// <summary>
    /// Restarts the wither countdown with 2 in the first slot and zero in the others;
    /// LogPlantRemain prints that slot as hours for the same three-slot layout.
    /// </summary>
    void OnResetRottenRemain()//枯萎算第一小时，用户可以在开放第一个小时收获。
    {
        this.rottenRemain = new int[3];
        this.rottenRemain[0] = 2;
    }
    /// <summary>
    /// Empties the plot back to Nothing. Humidity, rottenNum, the countdown arrays and updateRemain
    /// are kept; TryPlant resets all of these for a new crop except humidity.
    /// </summary>
    void OnReset()
    {
        this.fruits.Clear();
        this.battleId = -1;
        this.state = State.Nothing;
        this.veiwState = VeiwState.None;
        this.lockHumidity = false;
        this.seedId = -1;
        this.usedFertilizer = false;
        this.battled = false;
    }
    /// <summary>
    /// 取得当前湿度
    /// </summary>
    public Humidity GetHumidity()
    {
        // Clamps the stored value into 0 to 4000 as a side effect, then maps it to a band: above
        // 2500 is A, above 800 is B and anything else is C. For example, 2500 is B and 800 is C.
        if (this.humidity < 0)
            this.humidity = 0;
        if (this.humidity > 4000)
            this.humidity = 4000;
        if (this.humidity > 2500)//A:>62.5%
        {
            return Humidity.A;
        }
        else if (this.humidity > 800)//B:>20%
        {
            return Humidity.B;
        }
        else//C:<=20%
        {
            return Humidity.C;
        }
    }
}
