/*
 * Plays the opening versus screen. Play fills both sides' portraits, names and ball rows from a
 * VSAnimInfo. A coroutine then waits duration seconds, runs the end callback, and only after that
 * deletes its own panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 开场VS动画: 双方头像, 名字, 精灵球 (1 存活, 2 死亡, 3 空)
/// </summary>
public class UIVsAnimation : MonoBehaviour
{
    public UISprite leftPlayer;
    public UISprite rightPlayer;
    public UILabel leftName;
    public UILabel rightName;
    public List<UISprite> leftBalls = new List<UISprite>();
    public List<UISprite> rightBalls = new List<UISprite>();
    public float duration = 2f;

    public void Play(VSAnimInfo info, Action end)
    {
        leftPlayer.spriteName = info.leftPlayer;
        rightPlayer.spriteName = info.rightPlayer;
        leftName.text = info.leftName;
        rightName.text = info.rightName;
        ShowBalls(leftBalls, info.leftPokemonBall);
        ShowBalls(rightBalls, info.rightPokemonBall);
        StartCoroutine(WaitEnd(end));
    }

    void ShowBalls(List<UISprite> balls, int[] states)
    {
        for (int i = 0; i < balls.Count; i++)
        {
            // A state list shorter than the row counts as 3, so those balls hide: with six balls
            // and states {1, 2}, ball 0 shows, ball 1 shows dimmed to 0.4, and balls 2 to 5 hide;
            // extra states are ignored.
            int state = i < states.Length ? states[i] : 3;
            balls[i].gameObject.SetActive(state != 3);
            balls[i].alpha = state == 2 ? 0.4f : 1f;
        }
    }

    IEnumerator WaitEnd(Action end)
    {
        yield return new WaitForSeconds(duration);
        if (end != null) end();
        GameUIControl.Instance.DeletePanel(gameObject);
    }
}
