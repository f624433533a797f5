/*
 * Plays a skill's visual effect in three particle phases, XL at the user, DD from the user toward
 * each target and SJ on each target, and plays a sound for each phase. A caller chains SetInfo,
 * SetOnFinished and the other setters, then calls Play. The phase methods, HitTarget and Finished
 * are protected, so only a derived class's Play can drive them. DD and SJ clone their particle
 * system once per extra target, and those clones are kept in psDDList and psSJList until
 * DestroyClonePsDD or DestroyClonePsSJ removes them. Every started effect tree has its trails
 * zeroed and then restored one frame later through the shared tRenList.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// 特效表现类
/// </summary>
public abstract class SkillFxAnim : MonoBehaviour
{
    private Action onFinished = null;                               // 动作完成回调
    private Action onHitTarget = null;                              // 命中目标回调
    /// <summary>
    /// Unlike onFinished, this is kept after being called, so it runs on every Finished call.
    /// </summary>
    private Action<SkillFxAnim> onDelete = null;                    // 删除回调
    public int maxHitTime { get; private set; }                           // 最大命中次数
    public int curHitTimes { get; private set; }                          // 已命中次数
    /// <summary>
    /// Supplies the user and the three target lists; every phase and GetTarget dereference it, so
    /// SetInfo must come before any phase.
    /// </summary>
    protected SkillFxInfo fxAnimInfo = null;                        // 技能表现信息类

    /// <summary>
    /// Picks a control's anchor: top uses GetElvesTopPos, mid uses GetElvesPos and bottom uses
    /// GetElvesBottomPos. The same mapping is used for the XL position, the DD start and end, and
    /// the SJ position.
    /// </summary>
    public enum ElvesPos                                            // 站位类型
    {
        top = 0,
        mid = 1,
        bottom = 2,
    }

    public enum TargetEnum                                          // 目标类型
    {
        self = 0,
        him = 1,
    }

    /// <summary>
    /// 选择序列图所在位置
    /// </summary>
    [SerializeField]
    protected ElvesPos posXL = ElvesPos.mid;
    /// <summary>
    /// 弹道序列图所在位置
    /// </summary>
    [SerializeField]
    protected ElvesPos posDD = ElvesPos.mid;
    /// <summary>
    /// 弹道序列图终点所在位置
    /// </summary>
    [SerializeField]
    protected ElvesPos posDDEnd = ElvesPos.mid;
    /// <summary>
    /// 受击序列图所在位置
    /// </summary>
    [SerializeField]
    protected ElvesPos posSJ = ElvesPos.mid;

    /// <summary>
    /// 序列图播放总时长
    /// </summary>
    public float time = 1f;

    [HideInInspector]
    protected float offsetRotation = 0.7853982f;                   
    /// <summary>
    /// 选定动态加载的帧动画，播放
    /// </summary>
    [SerializeField]
    protected ParticleSystem psXL;
    /// <summary>
    /// 弹道动态加载的帧动画，播放
    /// </summary>
    [SerializeField]
    protected ParticleSystem psDD;
    /// <summary>
    /// 受击动态加载的帧动画，播放
    /// </summary>
    [SerializeField]
    protected ParticleSystem psSJ;
    /// <summary>
    /// 动画表现的目标，如 自己 敌人
    /// </summary>
    [SerializeField]
    protected TargetEnum SJTarget;
    /// <summary>
    /// 是否有弹道时的旋转表现
    /// </summary>
    [SerializeField]
    protected bool isRotation = false;
    [SerializeField]
    protected bool isDamageOrBuff = false;
    /// <summary>
    /// When true, each DD system tweens from the user to its end point; when false it stays where
    /// SetPsTwo put it and is only turned toward that point.
    /// </summary>
    [SerializeField]
    protected bool isDDMove = true;
    /// <summary>
    /// Trails zeroed by FindChildAndPlay; tRenTimeList holds each one's original time at the same
    /// index, and the two lists are added to and cleared together.
    /// </summary>
    List<TrailRenderer> tRenList = new List<TrailRenderer>();
    List<float> tRenTimeList = new List<float>();
    List<ParticleSystem> psDDList = null;
    List<ParticleSystem> psSJList = null;

    /// <summary>
    /// Clones in psDDList and psSJList are instantiated without a parent, so destroying this object
    /// leaves them; only the DestroyClonePs coroutines remove them.
    /// </summary>
    void OnDestroy()
    {
        psXL = null;
        psDD = null;
        psSJ = null;
        if(tRenList!=null)
        {
            tRenList.Clear();
            tRenList = null;
        }
        if(tRenTimeList !=null)
        {
            tRenTimeList.Clear();
            tRenTimeList = null;
        }
        onFinished = null;
        onHitTarget = null;
        onDelete = null;
        if (fxAnimInfo!=null)
        {
            fxAnimInfo.Release();
            fxAnimInfo = null;
        }
    }

    //----------------------------------------
    // 设定技能表现信息类（必要）
    //----------------------------------------
    public SkillFxAnim SetInfo(SkillFxInfo info)
    {
        fxAnimInfo = info;
        return this;
    }
    //----------------------------------------
    // 设定删除回调（非必要）
    //----------------------------------------
    public void SetOnDelete(Action<SkillFxAnim> callback)
    {
        onDelete = callback;
    }

    //----------------------------------------
    // 设定命中目标回调（非必要）
    //----------------------------------------
    public SkillFxAnim SetOnHitTarget(Action callback)
    {
        onHitTarget = callback;
        return this;
    }

    //----------------------------------------
    // 设定完成回调（必要）
    //----------------------------------------
    public SkillFxAnim SetOnFinished(Action callback)
    {
        onFinished = callback;
        return this;
    }

    //----------------------------------------
    // 设定表现出的最大命中次数（非必要）
    //----------------------------------------
    public SkillFxAnim SetMaxHitTimes(int hitTimes)
    {
        maxHitTime = hitTimes;
        return this;
    }

    //----------------------------------------
    // 表现播放（必要）
    //----------------------------------------
    public virtual void Play()
    {

    }

    // 表现类每次命中时，调用该方法
    protected void HitTarget()
    {
        // The callback runs before the count rises, so on the first hit it still sees curHitTimes
        // as 0.
        if (onHitTarget != null)
        {
            onHitTarget();
        }
        ++curHitTimes;
    }

    // 表现播放结束时，调用该方法
    protected void Finished()
    {
        // onFinished is cleared once it has run, so calling Finished again skips it but still
        // resets the count and calls onDelete.
        if (onFinished != null)
        {
            onFinished.Invoke();
            onFinished = null;
        }
        curHitTimes = 0;
        if (onDelete != null)
        {
            onDelete(this);
        }
    }

    protected void SetPsOne()
    {
        try
        {
            switch (posXL)
            {
                case ElvesPos.bottom: psXL.transform.position = fxAnimInfo.user.GetControl().GetElvesBottomPos(); break;
                case ElvesPos.mid: psXL.transform.position = fxAnimInfo.user.GetControl().GetElvesPos(); break;
                case ElvesPos.top: psXL.transform.position = fxAnimInfo.user.GetControl().GetElvesTopPos(); break;
                default: break;
            }

            // Depth nudge of +0.1 for a left user and -0.1 otherwise; SetPsSJ uses the same sign
            // rule, SetPsDD the opposite.
            float z = -0.1f;
            if (fxAnimInfo.user.left)
            {
                z = 0.1f;
            }
            Vector3 newPos = psXL.transform.position;
            newPos.z += z;
            psXL.transform.position = newPos;

            psXL.Play();
            ChooseSound("XL");
            // Started before FindChildAndPlay: the coroutine runs only up to its first yield now,
            // so the trails zeroed next are restored on the following frame.
            StartCoroutine(BackTrailRenderTime());
            FindChildAndPlay(psXL.transform);
        }
        catch (Exception e)
        {
            // Any exception above is only logged, and the steps after the throw are skipped.
            Debug.LogWarning(e.ToString());
        }
    }

    protected void SetPsTwo()
    {
        switch (posDD)
        {
            case ElvesPos.bottom: psDD.transform.position = fxAnimInfo.user.GetControl().GetElvesBottomPos(); break;
            case ElvesPos.mid: psDD.transform.position = fxAnimInfo.user.GetControl().GetElvesPos(); break;
            case ElvesPos.top: psDD.transform.position = fxAnimInfo.user.GetControl().GetElvesTopPos(); break;
            default: break;
        }
        // With no targets, psDDList holds only psDD, nothing is aimed or played, and the DD sound
        // still runs.
        var targetList = GetTarget() ?? new List<LeftPairTarget>();
            psDDList = new List<ParticleSystem>();
            psDDList.Add(psDD);
            // Clones copy psDD after it was positioned, so all start at the same point. Example: 3
            // targets give psDD plus 2 clones, paired by index with targets 0 to 2.
            for (int i = 1; i < targetList.Count; i++)
            {
                ParticleSystem cloneDD = Instantiate<ParticleSystem>(psDD);
                psDDList.Add(cloneDD);
            }
            for (int i = 0; i < targetList.Count; i++)
            {
                SetPsDD(psDDList[i], targetList[i]);
            }
            ChooseSound("DD");

    }

    void SetPsDD(ParticleSystem ps,LeftPairTarget target)
    {        
        // The -90° turn is about the system's own X axis, relative to the aimed orientation, so it
        // must come after LookAt.
        ps.transform.LookAt(target.GetControl().transform.position);
        ps.transform.Rotate(Vector3.right, -90, Space.Self);

        float z = 0.1f;
        if (target.left)
        {
            z = -0.1f;
        }            
        Vector3 posDD2;
        // If posDDEnd reaches the default branch, the end point stays at the origin apart from the
        // ±0.1 depth.
        posDD2 = new Vector3();
        switch (posDDEnd)
        {
            case ElvesPos.bottom: posDD2 = target.GetControl().GetElvesBottomPos(); break;
            case ElvesPos.mid: posDD2 = target.GetControl().GetElvesPos(); break;
            case ElvesPos.top: posDD2 = target.GetControl().GetElvesTopPos(); break;
            default: break;
        }
        posDD2.z += z;
        ps.Play();
        StartCoroutine(BackTrailRenderTime());
        if (isDDMove)
        {
           var tween = ps.transform.DOMove(posDD2, time).SetEase(Ease.Linear);
            tween.OnComplete(()=> 
            {
                ps.Stop();
            });
        }
        else
        {
            // LookAt replaces the whole rotation, so here the aim and -90° turn above are
            // overwritten and the system stays at its start.
            ps.transform.LookAt(posDD2);
        }
        FindChildAndPlay(ps.transform);
    }
    protected void SetPsThree()
    {
        // Clones are copied before any positioning; SetPsSJ then moves each one, psSJ included,
        // onto its own target.
        var targetList = GetTarget() ?? new List<LeftPairTarget>();
        psSJList = new List<ParticleSystem>();
        psSJList.Add(psSJ);
        for (int i = 1; i < targetList.Count; i++)
        {
            ParticleSystem cloneSJ = Instantiate<ParticleSystem>(psSJ);
            psSJList.Add(cloneSJ);
        }
        for (int i = 0; i < targetList.Count; i++)
        {
            SetPsSJ(psSJList[i], targetList[i]);
        }
        ChooseSound("SJ");
    }

    void SetPsSJ(ParticleSystem ps, LeftPairTarget target)
    {
        switch (posSJ)
        {
            case ElvesPos.bottom: ps.transform.position = target.GetControl().GetElvesBottomPos(); break;
            case ElvesPos.mid: ps.transform.position = target.GetControl().GetElvesPos(); break;
            case ElvesPos.top: ps.transform.position = target.GetControl().GetElvesTopPos(); break;
            default: break;
        }

        float z = -0.1f;
        if (target.left)
        {
            z = 0.1f;
        }
        Vector3 newPos = ps.transform.position;
        newPos.z += z;
        ps.transform.position = newPos;

        ps.Play();

        StartCoroutine(BackTrailRenderTime());
        FindChildAndPlay(ps.transform);
    }
    /// <summary>
    /// Depth first, children before their parent. Each node gets ResetShader, an Animator restart
    /// at time 0 on layer 0, and a ParticleSystem Play. A TrailRenderer has its time recorded and
    /// set to 0, so it draws no trail back to where the object was before it moved.
    /// </summary>
    void FindChildAndPlay(Transform tree)
    {
        if (tree.childCount > 0)
        {
            for (int i = 0; i < tree.childCount; i++)
            {
                FindChildAndPlay(tree.GetChild(i));
            }
        }
        UnifiedChange.ResetShader(tree);
        var animator = tree.GetComponent<Animator>();
        var ps = tree.GetComponent<ParticleSystem>();
        var tRen = tree.GetComponent<TrailRenderer>();
        if (animator != null)
        {
            animator.Play(0, 0, 0);
        }
        if (ps != null)
        {
            ps.Play();
        }
        if (tRen != null)
        {
            tRenTimeList.Add(tRen.time);
            tRenList.Add(tRen);
            tRen.time = 0;
        }
    }
    /// <summary>
    /// Yielding a plain value waits one frame. Several of these can be pending at once, one per
    /// started system; the first to resume restores and reactivates every recorded trail and clears
    /// both lists, so the rest find nothing left.
    /// </summary>
    IEnumerator BackTrailRenderTime()
    {
        yield return 1;
        for (int i = 0; i < tRenList.Count; i++)
        {
            tRenList[i].time = tRenTimeList[i];
            tRenList[i].gameObject.SetActive(true);
        }
        tRenList.Clear();
        tRenTimeList.Clear();
    }

    /// <summary>
    /// Fixed priority: damage targets, then buff targets, then abnTargets. The first non-empty list
    /// is returned itself, not a copy, and null is returned when all three are empty.
    /// </summary>
    protected List<LeftPairTarget> GetTarget()
    {
        if (fxAnimInfo.dmgTargets.Count != 0)
            return fxAnimInfo.dmgTargets;
        if (fxAnimInfo.bufTargets.Count != 0)
            return fxAnimInfo.bufTargets;
        if (fxAnimInfo.abnTargets.Count != 0)
            return fxAnimInfo.abnTargets;
        return null;
    }

    /// <summary>
    /// Keyed on this object's name. Example: "skillfx1091" resolves to Fire, so XL plays FireXL and
    /// DD plays FireDD, but SJ finds it in zhuaList and plays ClawSJ. An element missing from a
    /// table plays nothing in that phase.
    /// </summary>
    void ChooseSound(string phase)
    {
        var propData = SkillTypeData.GetSkilTypeData(this.name);
        switch (phase)
        {
            case "XL":
                if(SkillTypeData.dicSoundXL.ContainsKey(propData))
                {
                    AudioManager.Instance.SkillXLPlay(SkillTypeData.dicSoundXL[propData]);
                }
                break;
            case "DD":
                if (SkillTypeData.dicSoundDD.ContainsKey(propData))
                {
                    AudioManager.Instance.SkillDDPlay(SkillTypeData.dicSoundDD[propData]);
                }
                break;
            case "SJ":
                if (SkillTypeData.zhuaList.IndexOf(this.name)!=-1)
                {
                    AudioManager.Instance.SkillSJPlay(BattleSound.ClawSJ);
                }
                else if(SkillTypeData.daoList.IndexOf(this.name)!=-1)
                {
                    AudioManager.Instance.SkillSJPlay(BattleSound.DaoSJ);
                }
                else if (SkillTypeData.HasSJ2XL(this.name)!=0)
                {
                    // A nonzero HasSJ2XL result goes through SkillXLPlay, not SkillSJPlay, and
                    // takes precedence over dicSoundSJ.
                    AudioManager.Instance.SkillXLPlay(SkillTypeData.HasSJ2XL(this.name));
                }
                else if(SkillTypeData.dicSoundSJ.ContainsKey(propData))
                {
                    AudioManager.Instance.SkillSJPlay(SkillTypeData.dicSoundSJ[propData]);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Needs SetPsTwo to have run first, since psDDList is used without a check. It walks down to
    /// index 1, so psDD itself is kept; with 3 targets, indices 2 and 1 are destroyed. All the work
    /// happens before the single yield.
    /// </summary>
    protected IEnumerator DestroyClonePsDD()
    {
        ParticleSystem ps;
        for (int i = psDDList.Count - 1; i > 0; i--)
        {
            ps = psDDList[i];
            psDDList.Remove(ps);
            Destroy(ps.gameObject);
        }
        psDDList = null;
        ps = null;
        yield return null;
    }

    /// <summary>
    /// Same as DestroyClonePsDD for psSJList: needs SetPsThree first and keeps psSJ.
    /// </summary>
    protected IEnumerator DestroyClonePsSJ()
    {
        ParticleSystem ps;
        for (int i = psSJList.Count - 1; i > 0; i--)
        {
            ps = psSJList[i];
            psSJList.Remove(ps);
            Destroy(ps.gameObject);
        }
        psSJList = null;
        ps = null;
        yield return null;
    }
}
