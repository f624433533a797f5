using System;
using System.Collections;
using UnityEngine;

// The picture that covers the screen while the hero changes area (door) or flies.
public enum TranTexType
{
    Accsee, Fly
}

// Full-screen cover: Play(type, true) fades it in, Play(type, false) fades it out, then calls back.
public class AreaTransition : MonoBehaviour
{
    public static AreaTransition Instance { get; private set; }

    public UIPanel panel;
    public float duration = 0.3f;

    public TranTexType currType { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void ShowPanel(bool bShow)
    {
        panel.gameObject.SetActive(bShow);
    }

    public void Play(TranTexType type, bool fadeIn, Action fl)
    {
        currType = type;
        StartCoroutine(Fade(fadeIn ? 0f : 1f, fadeIn ? 1f : 0f, fl));
    }

    IEnumerator Fade(float from, float to, Action fl)
    {
        float t = 0f;
        while (t < duration)
        {
            panel.alpha = Mathf.Lerp(from, to, t / duration);
            t += Time.deltaTime;
            yield return null;
        }
        panel.alpha = to;
        if (fl != null)
        {
            fl();
        }
    }
}
