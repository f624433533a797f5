/*
 * Drives one interactive map object from its MutableObjBase data. Init must run first: it
 * registers listeners for each event entry, sets up the sprite and effect, and places the object.
 * After that, broadcast events, per-step checks, and trigger and ask calls all go to HandleAction,
 * which runs the entries whose handleState matches currState. Actions range from sprite swaps and
 * password locks to tweened moves that block player control until the camera returns. SaveData and
 * SetData turn state, sprite, passwords, effect, trigger flag and alpha into one delimited string
 * kept in loadData.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

public class MutableObjControl : MonoBehaviour
{
    /// <summary>
    /// Taken from the MapManager singleton in Awake and used for registration, tile positions and
    /// pressure checks.
    /// </summary>
    protected MapManager mapMar;

    public int tX { get; private set; }
    public int tY { get; private set; }
    /// <summary>
    /// Fixed to 9 in Awake and passed as the layer for every tile-to-world position lookup.
    /// </summary>
    public int inLayer { get; private set; }

    public MutableObjBase fixedData { get; set; }
    public ItemLoadData loadData { get; set; }
    public tk2dSprite mSprite { get; set; }
    public tk2dSpriteAnimator mSPAnimator { get; set; }

    /// <summary>
    /// Makes Init run only once; a second run would register every listener again and add duplicate
    /// keys to the lock dictionaries.
    /// </summary>
    private bool bInit;
    private ParticleSystem mEffect;

    // 密码相关
    Dictionary<string, string> passwords;
    /// <summary>
    /// Keyed by lock event type: passwords holds the expected code from the first '#' field of
    /// handleData, and currPWs holds the characters entered so far.
    /// </summary>
    Dictionary<string, string> currPWs;
    /// <summary>
    /// Selects the active event entries, because an entry only runs while its handleState equals
    /// this value.
    /// </summary>
    int currState;
    /// <summary>
    /// True makes the object a walk-over trigger for CheckTrigger, and CheckCollision then never
    /// reports it as blocking.
    /// </summary>
    bool bTrigger;

    #region 初始化
    protected void Awake()
    {
        mapMar = MapManager.Instance;
        inLayer = 9;
    }

    protected void Start()
    {
        mapMar.AddMutObj(this);
    }

    /// <summary>
    /// Undoes Init's listener registration so the event table keeps no delegates to a destroyed
    /// object; each CheckState entry removes the shared MOE_EVERY_STEP listener.
    /// </summary>
    protected void OnDestroy()
    {
        foreach (MOEventData eve in fixedData.eventDatas)
        {
            if (eve.handleType == MOEventHandleType.Responser)
            {
                EventManager.RemoveEventListener(eve.mType, HandleEvent);
            }
            else if (eve.handleType == MOEventHandleType.CheckState)
            {
                EventManager.RemoveEventListener("MOE_EVERY_STEP", HandleEveryStep);
            }
        }
        fixedData = null;
        loadData = null;

        if (mapMar != null)
        {
            mapMar.RemoveMutObj(this);
        }
    }

    /// <summary>
    /// fixedData must be set beforehand, and loadData too when loadsave is true, since both are
    /// read without null checks.
    /// </summary>
    public void Init(bool loadsave)
    {
        if (bInit) return;

        foreach (MOEventData eve in fixedData.eventDatas)
        {
            if (eve.handleType == MOEventHandleType.Responser)
            {
                EventManager.AddEventListener(eve.mType, HandleEvent);

                #region LockType
                if (eve.actionType == MoHandleType.Lock)
                {
                    if (passwords == null)
                        passwords = new Dictionary<string, string>();
                    if (currPWs == null)
                        currPWs = new Dictionary<string, string>();
                    string[] sArr = SplitMsg(eve.handleData);
                    // Dictionary.Add throws if two lock entries share the same mType.
                    passwords.Add(eve.mType, sArr[0]);
                    currPWs.Add(eve.mType, string.Empty);
                }
                #endregion
            }
            else if (eve.handleType == MOEventHandleType.CheckState)
            {
                EventManager.AddEventListener("MOE_EVERY_STEP", HandleEveryStep);
            }

            if (eve.actionType == MoHandleType.PlayEffect)
            {
                Transform et = transform.Find("Effect0");
                UnifiedChange.ResetShader(et);
                mEffect = et.GetChild(0).GetComponent<ParticleSystem>();
                mEffect.Play();
                string[] sArr = SplitMsg(eve.handleData);
                // handleData reads "scale#angle"; for example "2#90" doubles the particle start
                // size and rotates the effect 90 degrees about Z.
                mEffect.startSize *= (float)System.Convert.ToDouble(sArr[0]);
                et.rotation = Quaternion.Euler(0, 0, (float)System.Convert.ToDouble(sArr[1]));
            }
        }

        Transform sprite = transform.Find("Sprite");
        mSprite = sprite.GetComponent<tk2dSprite>();
        mSPAnimator = sprite.GetComponent<tk2dSpriteAnimator>();        
        // Starts from the data's default state; SetData below may replace it when loading a save.
        currState = fixedData.mState;
        SelectShowImg();
        Vector3 localpos = sprite.localPosition;
        localpos.z = fixedData.depthOffset;
        sprite.localPosition = localpos;

        mSprite.FlipX = fixedData.flipX;
        mSprite.FlipY = fixedData.flipY;

        bTrigger = fixedData.bTrigger;

        if (loadsave)
        {
            SetPos(loadData.x, loadData.y);
            SetData(loadData.data);
        }
        else
        {
            SetPos(fixedData.defX, fixedData.defY);
        }

        // A push object that starts on the player's tile is shifted one tile along +X so the two
        // don't overlap.
        if (fixedData.mType == MutObjType.Push)
        {
            PlayerControl player = PlayerControl.Instance;
            if (player != null)
            {
                if (CheckCollision(player.tX, player.tY))
                    SetPos(tX + 1, tY);
            }
        }

        bInit = true;
    }
    #endregion

    #region 保存 加载
    /// <summary>
    /// For a non-event object with no effect entry, trigger off and full alpha, this builds
    /// "2[1][1]Trigger[3]False[2]Alpha[3]1"; an event node adds "#sprite#pwJson#currJson" after the
    /// state, with "_" for a missing dictionary.
    /// </summary>
    public void SaveData()
    {
        string data = currState.ToString(); // sta
        if (fixedData.mType == MutObjType.EventNode)
        {
            data += "#" + mSprite.CurrentSprite.name;   // sta#spName
            if (passwords != null)
                data += "#" + JsonConvert.SerializeObject(passwords);    // sta#spName#pws
            else
                data += "#_";                            // sta#spName
            if (currPWs != null)
                data += "#" + JsonConvert.SerializeObject(currPWs);    // sta#spName#pws
            else
                data += "#_";                            // sta#spName
        }

        data += "[1]";
        foreach (MOEventData eve in fixedData.eventDatas)
        {
            if (eve.actionType == MoHandleType.PlayEffect)
                data += "[2]" + eve.actionType + "[3]" + mEffect.isPlaying;  // pro[2]bbb[3]bool 
        }
        data += "[1]" + "Trigger[3]" + bTrigger;    // pro[1]bbb[2]ccc
        data += "[2]" + "Alpha[3]" + mSprite.color.a;  // pro[2]bbb[3]bool
        loadData.data = data;
        loadData.x = tX;
        loadData.y = tY;
    }

    /// <summary>
    /// Reverses SaveData; splitting on "[1]" keeps empty fields, so "2[1][1]Trigger..." gives ["2",
    /// "", "Trigger..."] and the property section stays at index 2.
    /// </summary>
    public void SetData(string data)
    {
        if (string.IsNullOrEmpty(data)) return;
        string[] datas = SplitMsg("[1]", data, true);
        // The first section is split on '#', giving state, then sprite and the two dictionaries
        // for event nodes.
        string[] sdatas = SplitMsg(datas[0]);
        currState = System.Convert.ToInt32(sdatas[0]);
        if (fixedData.mType == MutObjType.EventNode)
        {
            mSprite.SetSprite(sdatas[1]);
            // "_" means no dictionary was saved, so the ones built in Init are kept.
            if (sdatas[2] != "_")
                passwords = JsonConvert.DeserializeObject<Dictionary<string, string>>(sdatas[2]);
            if (sdatas[3] != "_")
                currPWs = JsonConvert.DeserializeObject<Dictionary<string, string>>(sdatas[3]);
        }

        // Data holding only the state section stops here.
        if (datas.Length < 2) return;
        // An empty action section splits to no items, so the loop is skipped.
        string[] actions = SplitMsg("[2]", datas[1]);
        foreach (string act in actions)
        {
            string[] actions2 = SplitMsg("[3]", act, true);
            string prop = actions2[0];
            // Only PlayEffect is recognised in the action section, compared against the enum name
            // that SaveData wrote.
            if (prop == MoHandleType.PlayEffect.ToString())
            {
                if (System.Convert.ToBoolean(actions2[1]))
                {
                    mEffect.Play();
                }
                else
                {
                    mEffect.Stop();
                }
            }
        }

        // Restores the Trigger flag and sprite alpha from the property section.
        string[] props = SplitMsg("[2]", datas[2]);
        foreach (string pro in props)
        {
            string[] props2 = SplitMsg("[3]", pro, true);
            string prop = props2[0];
            if (prop == "Trigger")
            {
                bTrigger = System.Convert.ToBoolean(props2[1]);
            }
            else if (prop == "Alpha")
            {
                Color color = mSprite.color;
                color.a = (float)System.Convert.ToDouble(props2[1]);
                mSprite.color = color;
            }
        }
    }
    #endregion

    #region 事件处理
    /// <summary>
    /// Checks entries in list order regardless of state, and returns true on the first responder
    /// entry whose action is Disappear or PlayEffect.
    /// </summary>
    public bool IsDisappear()
    {
        foreach (MOEventData eve in fixedData.eventDatas)
        {
            if (eve.handleType == MOEventHandleType.Responser)
            {
                if (eve.actionType == MoHandleType.Disappear)
                {
                    return true;
                }
                else if (eve.actionType == MoHandleType.PlayEffect)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The sender is the event type string; the responder entry for that type and the current state
    /// is run, and a null entry is ignored by HandleAction.
    /// </summary>
    private void HandleEvent(object sender, InfoEventArgs info)
    {
        HandleAction(GetResponserData((string)sender), info.datas);
    }

    private MOEventData GetResponserData(string type)
    {
        int state = currState;
        foreach (MOEventData eve in fixedData.eventDatas)
        {
            if (eve.handleType == MOEventHandleType.Responser && eve.mType == type && eve.handleState == state)
            {
                return eve;
            }
        }
        return null;
    }

    /// <summary>
    /// Does nothing when the current map has no event map, so tX and tY keep their old values.
    /// </summary>
    public void SetPos(int x, int y)
    {
        if (mapMar.currMap.eventMap == null)
        {
            return;
        }
        tX = x;
        tY = y;

        transform.position = tk2dTileMapExtend.GetTilePosition(mapMar.currMap.eventMap, tX, tY, inLayer);
    }

    /// <summary>
    /// Blocks only when the object is not a trigger, is active, and sits on exactly the given tile.
    /// </summary>
    public bool CheckCollision(int x, int y)
    {
        if (bTrigger) return false;
        if (!gameObject.activeSelf) return false; 
        if (tX == x && tY == y) return true;
        return false;
    }

    /// <summary>
    /// Unlike CheckCollision and CheckAsk, this does not look at whether the object is active.
    /// </summary>
    public bool CheckTrigger(int x, int y)
    {
        if (!bTrigger) return false;
        if (tX == x && tY == y) return true;
        return false;
    }

    /// <summary>
    /// Matches any active object on the tile, whether or not it is a trigger.
    /// </summary>
    public bool CheckAsk(int x, int y)
    {
        if (!gameObject.activeSelf) return false;
        if (tX == x && tY == y) return true;
        return false;
    }
    #endregion

    #region change state
    // 每步调用的检查状态改变的方法
    public void HandleEveryStep(object sender, InfoEventArgs info)
    {
        // datas[0] and datas[1] are the tile just stepped on; standing on this object's tile
        // counts as pressed, otherwise the map manager's pressure check decides.
        int x = (int)info.datas[0];
        int y = (int)info.datas[1];
        if (tX == x && tY == y)
            CheckStateEvent(true);
        else
            CheckStateEvent(mapMar.CheckPressure(this));
    }

    public void TriggerEvent()
    {
        HandleEvent(MOEventHandleType.Trigger);
    }

    public void AskEvent()
    {
        HandleEvent(MOEventHandleType.Ask);
    }

    public void CheckStateEvent(bool pass)
    {
        HandleEvent(MOEventHandleType.CheckState, pass);
    }

    /// <summary>
    /// Runs every entry that matches the state and handle type, in list order.
    /// </summary>
    private void HandleEvent(MOEventHandleType hType, params object[] datas)
    {
        // The state is read once, so an entry that changes currState does not enable later entries
        // in the same pass.
        int state = currState;
        foreach (MOEventData eve in fixedData.eventDatas)
        {
            if (eve.handleState == state && eve.handleType == hType)
            {
                HandleAction(eve, datas);
            }
        }
    }

    private void HandleAction(MOEventData ed, params object[] datas)
    {
        if (ed == null)
            return;
        if (ed.actionType == MoHandleType.SelImg)
        {
            mSprite.SetSprite(ed.handleData);
            currState = ed.toState; // 切换图片同时切换状态
            if (ed.handleType == MOEventHandleType.Responser)
            {
                // Responder entries re-raise their own event type after the swap, passing the type
                // as both sender and data.
                EventManager.TriggerEvent(ed.mType, ed.mType);
            }
        }
        else if (ed.actionType == MoHandleType.Move)
        {
            string[] sArr = SplitMsg(ed.handleData);
            int showX = System.Convert.ToInt32(sArr[0]);
            int showY = System.Convert.ToInt32(sArr[1]);
            // handleData holds relative tile offsets, so "1#0" moves the object one tile along +X.
            ActMove(showX, showY, ed.toState, ed.showAction);
        }
        else if (ed.actionType == MoHandleType.Password)
        {
            currState = ed.toState;
            if (ed.handleType == MOEventHandleType.Responser)
            {
                EventManager.TriggerEvent(ed.mType, ed.mType, ed.handleData);
            }
        }
        else if (ed.actionType == MoHandleType.Lock)
        {
            // Each call appends one entered character. With password "123", input "1" then "2"
            // waits, "3" succeeds, and "14" fails at the second character.
            currPWs[ed.mType] += datas[0];
            string str = currPWs[ed.mType];
            string rstr = passwords[ed.mType];
            bool bFail = false;
            if (str.Length <= rstr.Length)
            {
                for (int i = 0, max = str.Length; i < max; i++)
                {
                    if (str[i] != rstr[i])
                    {
                        bFail = true;
                        break;
                    }
                }
                // Success needs the whole code; a correct prefix just waits for more input.
                if (!bFail && str.Length == rstr.Length)
                {
                    string[] sArr2 = SplitMsg(ed.handleData);
                    if (ed.handleType == MOEventHandleType.Responser)
                    {
                        // On success, the event named in the third '#' field of handleData is
                        // raised one frame later through WaitTime.
                        StartCoroutine(WaitTime(0, () =>
                        {
                            EventManager.TriggerEvent(sArr2[2], sArr2[2]);
                        }));
                    }
                }
            }
            else
            {
                bFail = true;
            }

            if (bFail)
            {
                string[] sArr3 = SplitMsg(ed.handleData);
                if (ed.handleType == MOEventHandleType.Responser)
                {
                    StartCoroutine(WaitTime(0, () =>
                    {
                        // On failure, the event named in the second '#' field is raised one frame
                        // later.
                        EventManager.TriggerEvent(sArr3[1], sArr3[1]);
                    }));
                }
                // Clears the entry after a failure so the next attempt starts from an empty
                // string.
                currPWs[ed.mType] = string.Empty;
            }
        }
        else if (ed.actionType == MoHandleType.Disappear)
        {
            ActDisappear(ed.toState, ed.showAction);
        }
        else if (ed.actionType == MoHandleType.Appear)
        {
            ActAppear(ed.toState, ed.showAction);
        }
        else if (ed.actionType == MoHandleType.ActMission)
        {
            string[] sArr = SplitMsg(ed.handleData);
            int id = System.Convert.ToInt32(sArr[0]);
            // handleData reads "missionId#bool"; only missions whose state is below 3 receive the
            // pass value.
            Mission mi = MonoSingleton<MissionManager>.Instance.GetMission(id);
            if (mi.state < 3)
            {
                MissionPass data = new MissionPass();
                data.pass = System.Convert.ToBoolean(sArr[1]);
                mi.HandleParam(data);
            }
        }
        // 播放或停止特效
        else if (ed.actionType == MoHandleType.PlayEffect)
        {
            bool mode = (bool)datas[0];    // true-关闭特效 false-播放特效
            if (mode)
            {
                mEffect.Stop();
            }
            else
            {
                mEffect.Play();
            }
        }
        else if (ed.actionType == MoHandleType.Pressure)
        {
            // Shows the handleData sprite while pressed and the default sprite when released. The
            // event is raised only when the sprite actually changes, so repeated per-step checks
            // with the same result stay silent.
            bool isPress = (bool)datas[0];
            if (isPress)
            {
                if (mSprite.CurrentSprite.name != ed.handleData)
                {
                    mSprite.SetSprite(ed.handleData);
                    EventManager.TriggerEvent(ed.mType, ed.mType, datas[0]);
                }
            }
            else
            {
                if (mSprite.CurrentSprite.name != fixedData.defShow)
                {
                    mSprite.SetSprite(fixedData.defShow);
                    EventManager.TriggerEvent(ed.mType, ed.mType, datas[0]);
                }
            }
        }
    }
    #endregion

    #region ActionHandle
    /// <summary>
    /// Runs begin, fade out, then end in sequence; bTrigger becomes true at the end, so the
    /// vanished object no longer blocks movement.
    /// </summary>
    private void ActDisappear(int toState, bool showAct)
    {
        DoActBegin(showAct, () =>
        {
            Disappear(() =>
            {
                DoActEnd(showAct, toState, () =>
                {
                    bTrigger = true;
                });
            });
        });
    }

    /// <summary>
    /// Mirror of ActDisappear: fades in, and clearing bTrigger at the end makes the object block
    /// movement again.
    /// </summary>
    private void ActAppear(int toState, bool showAct)
    {
        DoActBegin(showAct, () =>
        {
            Appear(() =>
            {
                DoActEnd(showAct, toState, () =>
                {
                    bTrigger = false;
                });
            });
        });
    }

    private void ActMove(int dX, int dY, int toState, bool showAct)
    {
        DoActBegin(showAct, () => {
            Move(dX, dY, () => {
                DoActEnd(showAct, toState, null);
            });
        });
    }

    /// <summary>
    /// Locks player control, optionally pans the camera to the object's default tile, then waits
    /// for the camera to stop and 0.15 s more before running fl.
    /// </summary>
    private void DoActBegin(bool showAct, System.Action fl)
    {
        GameUIControl.Instance.NotAllowControl();
        if (showAct)
        {
            MapCameraControl.Instance.Come(fixedData.defX, fixedData.defY);
        }
        StartCoroutine(WaitCamera(() => {
            StartCoroutine(WaitTime(0.15f, fl));
        }));
    }

    /// <summary>
    /// The state changes at once, before the delays, so events arriving during the ending already
    /// see the new state.
    /// </summary>
    private void DoActEnd(bool showAct, int toState, System.Action fl)
    {
        currState = toState;
        StartCoroutine(WaitTime(0.15f, () =>
        {
            if (showAct)
            {
                MapCameraControl.Instance.Back();
            }
            StartCoroutine(WaitCamera(()=>{
                if (fl != null)
                    fl();
                // Control comes back only after the camera has finished returning.
                GameUIControl.Instance.AllowControl();
            }));
        }));
    }

    /// <summary>
    /// tX and tY update at once, but loadData only after the 0.3 s tween. MOE_EVERY_STEP is then
    /// broadcast with the new tile so pressure listeners, this object included, re-check.
    /// </summary>
    public void Move(int dX, int dY, System.Action fl)
    {
        tX += dX;
        tY += dY;

        Vector3 targetpos = MapManager.Instance.GetMapNodeWorldPos(tX, tY, inLayer);

        transform.DOMove(targetpos, 0.3f).SetEase(Ease.Linear).OnComplete(() =>
        {
            loadData.x = tX;
            loadData.y = tY;

            EventManager.TriggerEvent("MOE_EVERY_STEP", null, tX, tY);
            if (fl != null)
                fl();
        });
    }

    public void Disappear(System.Action fl)
    {
        Color color = mSprite.color;
        color.a = 0;
        // Tweens only alpha to 0 over 0.3 s while keeping the sprite's colour channels.
        DOTween.To(() => { return mSprite.color; }, x => mSprite.color = x, color, 0.3f)
            .OnComplete(()=> {
                if (fl != null)
                    fl();
            });
    }

    public void Appear(System.Action fl)
    {
        Color color = mSprite.color;
        color.a = 1;
        DOTween.To(() => { return mSprite.color; }, x => mSprite.color = x, color, 0.3f)
            .OnComplete(()=> {
                if (fl != null)
                    fl();
            });
    }

    /// <summary>
    /// Locks control for the wait; a time of zero waits exactly one frame.
    /// </summary>
    private IEnumerator WaitTime(float time, System.Action fl)
    {
        GameUIControl.Instance.NotAllowControl();
        if (time == 0)
            yield return null;
        else
            yield return new WaitForSeconds(time);

        GameUIControl.Instance.AllowControl();
        if (fl != null)
            fl();
    }

    private IEnumerator WaitCamera(System.Action fl)
    {
        // Waits at least one frame, then polls the camera's isMoveing flag each frame.
        yield return null;
        MapCameraControl cc = MapCameraControl.Instance;
        while (cc.isMoveing)
        {
            yield return null;
        }

        if (fl != null)
            fl();
    }

    public void PlayAnim(System.Action fl)
    {
        if (mSPAnimator != null)
        {
            mSPAnimator.Play();
            // The completion handler is replaced on each call, so only the latest fl runs.
            mSPAnimator.AnimationCompleted = (anim, clip) =>
            {
                if (fl != null)
                    fl();
            };
        }
        else
        {
            if (fl != null)
                fl();
        }
    }
    #endregion

    public void SelectShowImg()
    {
        // An event node with no default sprite hides its sprite object completely.
        if (fixedData.mType == MutObjType.EventNode && string.IsNullOrEmpty(fixedData.defShow))
        {
            mSprite.gameObject.SetActive(false);
            return;
        }
        string name = fixedData.GetShowImgName();
        if (name != string.Empty)
            mSprite.SetSprite(name);
    }

    public void Disable()
    {
        loadData.loadState = LoadState.DoNotLoad;
    }

    private string[] SplitMsg(string msg)
    {
        // Drops empty fields, so "a##b" gives two items.
        return msg.Split(new char[] { '#' }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    private string[] SplitMsg(string sp, string msg, bool useEmpty = false)
    {
        // useEmpty keeps empty fields so that each section keeps its position.
        if (useEmpty)
            return msg.Split(new string[] { sp }, System.StringSplitOptions.None);
        else
            return msg.Split(new string[] { sp }, System.StringSplitOptions.RemoveEmptyEntries);
    }
}
