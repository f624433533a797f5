/*
 * Drives one battler's picture on the fight screen: grow in, shrink out, attack lunge, flicker,
 * fade and the stat up and down mask, each signalling its end through onEnd. Use shows the object
 * and takes an info box from Panel_Fighting.AddFEMsgNode. Nonuse releases the box before shrinking
 * away, and Refresh and RefreshIcons reach the box only while one is held. All animations are
 * coroutines on this object, so deactivating it stops any in progress and their callbacks never
 * run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 战斗场景中的一只精灵: 图片, 信息框(血条), 出场/退场/攻击/闪烁/能力升降动画
/// </summary>
public class FightElvesControl : MonoBehaviour
{
    public UITexture elvesTex;
    public Transform bottomPos;
    public Transform topPos;
    public GameObject maskUp;
    public GameObject maskDown;

    FightElvesMsg msg;

    public UIPkmNotInBag uipkmData { get; private set; }
    public bool left { get; private set; }

    public Vector3 GetElvesPos()
    {
        return elvesTex.transform.position;
    }

    public Vector3 GetElvesBottomPos()
    {
        return bottomPos.position;
    }

    public Vector3 GetElvesTopPos()
    {
        return topPos.position;
    }

    /// <summary> 出场 </summary>
    public void Use(Texture tex, UIPkmNotInBag data, bool left, Action onEnd)
    {
        // Alpha and both masks are reset because a fade leaves alpha at 0 and an interrupted mask
        // can stay shown; the picture then grows from zero scale over 0.3 s.
        this.left = left;
        uipkmData = data;
        gameObject.SetActive(true);
        elvesTex.mainTexture = tex;
        elvesTex.alpha = 1f;
        maskUp.SetActive(false);
        maskDown.SetActive(false);
        msg = Panel_Fighting.Instance.AddFEMsgNode(data);
        StartCoroutine(Scale(Vector3.zero, Vector3.one, onEnd));
    }

    /// <summary> 退场 </summary>
    public void Nonuse(Action onEnd)
    {
        // The info box goes at once while the picture still shrinks; the object is deactivated
        // only when the scale ends, and onEnd runs after that.
        if (msg != null) msg.Nonuse();
        msg = null;
        StartCoroutine(Scale(Vector3.one, Vector3.zero, () =>
        {
            gameObject.SetActive(false);
            if (onEnd != null) onEnd();
        }));
    }

    public void Refresh(UIPkmNotInBag data, Action onEnd = null)
    {
        uipkmData = data;
        // Without an info box, onEnd is still called, so a caller waiting on it goes on.
        if (msg != null) msg.Refresh(data, onEnd);
        else if (onEnd != null) onEnd();
    }

    public void RefreshIcons(string abnIcon, List<string> buffIcons)
    {
        if (msg != null) msg.RefreshIcons(abnIcon, buffIcons);
    }

    public void PlayMask(MaskUVDir dir, SkillMaskType type, Action onEnd)
    {
        GameObject mask = type == SkillMaskType.AbilityUp ? maskUp : maskDown;
        // Top keeps the mask upright and any other direction turns it 180 degrees; the chosen mask
        // shows for 0.6 s.
        mask.transform.localEulerAngles = new Vector3(0, 0, dir == MaskUVDir.Top ? 0 : 180);
        StartCoroutine(ShowFor(mask, 0.6f, onEnd));
    }

    public void Flicker(int times, float seconds, Action onEnd)
    {
        StartCoroutine(DoFlicker(times, seconds, onEnd));
    }

    /// <summary> 冲向目标再回来; target为空时原地跳一下 </summary>
    public void PlayAtkAnim(FightElvesControl target, Action onEnd)
    {
        Vector3 from = transform.position;
        // With a target, the lunge stops halfway between the two positions; without one, it rises
        // 0.1 units. The return starts only when the outward move ends, each taking 0.15 s, and
        // onEnd runs after the return.
        Vector3 to = target != null ? Vector3.Lerp(from, target.transform.position, 0.5f) : from + new Vector3(0, 0.1f, 0);
        StartCoroutine(Move(from, to, () => StartCoroutine(Move(to, from, onEnd))));
    }

    /// <summary> 逃跑: 成功则淡出, 失败则抖动 </summary>
    public void PlayRunAway(bool success, Action onEnd)
    {
        if (success)
        {
            StartCoroutine(Fade(onEnd));
        }
        else
        {
            // A failed escape is two flicker steps of 0.15 s each.
            Flicker(2, 0.3f, onEnd);
        }
    }

    IEnumerator Scale(Vector3 from, Vector3 to, Action onEnd)
    {
        // t grows by frame time, so the loop can stop short of the end value; the assignment after
        // the loop puts the scale exactly at to.
        for (float t = 0; t < 0.3f; t += Time.deltaTime)
        {
            elvesTex.transform.localScale = Vector3.Lerp(from, to, t / 0.3f);
            yield return null;
        }
        elvesTex.transform.localScale = to;
        if (onEnd != null) onEnd();
    }

    IEnumerator Move(Vector3 from, Vector3 to, Action onEnd)
    {
        for (float t = 0; t < 0.15f; t += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(from, to, t / 0.15f);
            yield return null;
        }
        transform.position = to;
        if (onEnd != null) onEnd();
    }

    IEnumerator DoFlicker(int times, float seconds, Action onEnd)
    {
        for (int i = 0; i < times; i++)
        {
            // Even steps dim to 0.2 and odd steps restore 1, each lasting seconds/times: 3 steps
            // over 0.6 s wait 0.2 s each and go 0.2, 1, 0.2 before the reset to 1. With times 0
            // the loop and its division are skipped.
            elvesTex.alpha = i % 2 == 0 ? 0.2f : 1f;
            yield return new WaitForSeconds(seconds / times);
        }
        elvesTex.alpha = 1f;
        if (onEnd != null) onEnd();
    }

    IEnumerator Fade(Action onEnd)
    {
        for (float t = 0; t < 0.5f; t += Time.deltaTime)
        {
            // Alpha falls linearly to 0 over 0.5 s and stays there until Use sets it back to 1.
            elvesTex.alpha = 1f - t / 0.5f;
            yield return null;
        }
        elvesTex.alpha = 0f;
        if (onEnd != null) onEnd();
    }

    IEnumerator ShowFor(GameObject go, float seconds, Action onEnd)
    {
        go.SetActive(true);
        // WaitForSeconds counts scaled time, so Time.timeScale stretches how long the mask stays
        // shown.
        yield return new WaitForSeconds(seconds);
        go.SetActive(false);
        if (onEnd != null) onEnd();
    }
}
