/*
 * Runs callbacks after a delay, after one frame, once a condition holds, or when a web request
 * ends, by starting coroutines on a single LogicHelper component created on first use.
 * StartCoroutine runs each coroutine up to its first yield at once, so a condition that is already
 * true fires its callback inside the call itself. The host is an ordinary GameObject: destroying
 * it stops pending coroutines, and the next call builds a new one because Unity's null check
 * treats the destroyed instance as null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 逻辑协程帮助类
/// </summary>
public sealed class LogicHelper : MonoBehaviour
{
    private static LogicHelper instance;

    private static LogicHelper GetInstance()
    {
        if (instance == null)
        {
            instance = new GameObject("LogicHelper").AddComponent<LogicHelper>();
        }

        return instance;
    }

    public static void WaitForTimeOut(Func<bool> logic, float timeout, Action<bool> callback)
    {
        GetInstance().StartCoroutine(DoWaitForTimeOut(logic, timeout, callback));
    }

    public static void WaitUntil(Func<bool> logic, Action callback)
    {
        GetInstance().StartCoroutine(DoWaitUntil(logic, callback));
    }

    public static void WaitOneFrame(Action callback)
    {
        GetInstance().StartCoroutine(DoWaitOneFrame(callback));
    }

    public static void WaitForSeconds(Action callback, float seconds)
    {
        GetInstance().StartCoroutine(DoWaitForSeconds(callback, seconds));
    }

    /// <summary>
    /// 请求
    /// </summary>
    /// <param name="url"></param>
    /// <param name="timeout">毫秒</param>
    /// <param name="wwwEnd"></param>
    public static void WWWForTimeOut(string url, int timeout, Action<string> wwwEnd)
    {
        // timeout arrives in milliseconds and is converted to seconds, so 5000 becomes 5.
        GetInstance().StartCoroutine(DoWWWForTimeOut(url, timeout * 0.001f, wwwEnd));
    }
    /// <summary>
    /// 执行回调函数
    /// </summary>
    /// <param name="callback"></param>
    public static void ExcuteCB(Action callback)
    {
        if (callback != null)
        {
            callback();
        }
    }
    /// <summary>
    /// 每帧执行判断函数，直到返回为真或超时，再执行回调，参数为是否超时
    /// </summary>
    /// <param name="logic"></param>
    /// <param name="timeout"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    static IEnumerator DoWaitForTimeOut(Func<bool> logic, float timeout, Action<bool> callback)
    {
        // The timeout is measured against Time.time from this point, so it follows scaled game
        // time; a null logic skips the loop and reports no timeout.
        float rct = Time.time;
        //bool 默认false
        bool btc = false;
        if (logic != null)
        {
            while (!logic())
            {
                yield return 1;
                // Elapsed time is tested before logic is checked again, so a condition that turns
                // true on the frame the limit passes is still reported as a timeout.
                if (Time.time - rct > timeout)
                {
                    //超时，结束循环
                    btc = true;
                    break;
                }
            }
        }

        //执行自定义回调函数
        ExcuteCB(() => { callback(btc); });
    }
    /// <summary>
    /// 每帧执行判断函数，直到返回为真
    /// </summary>
    /// <param name="logic"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    static IEnumerator DoWaitUntil(Func<bool> logic, Action callback)
    {
        if (logic != null)
        {
            while (!logic())
            {
                yield return 1;
            }
        }
        //执行自定义回调函数
       
        ExcuteCB(callback);
    }
    //等待一帧
    static IEnumerator DoWaitOneFrame(Action callback)
    {
        yield return 1;
        ExcuteCB(callback);
    }

    static IEnumerator DoWaitForSeconds(Action callback, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        ExcuteCB(callback);
    }
    
    static IEnumerator DoWWWForTimeOut(string url, float timeout ,Action<string> wwwEnd)
    {
        WWW www = new WWW(url);
        float counter = 0;
        while (true)
        {
            // deltaTime is added before yielding, so the first frame's delta counts toward the
            // limit, and the loop always waits at least one frame.
            counter += Time.deltaTime;
            yield return 1;
            if (www.isDone ||counter >= timeout)
            {
                break;
            }
        }

        // A finished request with no error passes its text; a timeout or an error passes null, so
        // wwwEnd must handle null.
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            if (wwwEnd != null)
            {
                wwwEnd(www.text);
            }
        }
        else if (wwwEnd != null)
        {
            wwwEnd(null);
        }

        www.Dispose();
    }
}
