// Stand-in for NGUI's input controls (UIInput, UIProgressBar, UISlider) and UILocalize: they keep their values; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    string mValue = "";
    public string defaultText = "";
    /// <summary>The label that shows the text (the input's own label when not set).</summary>
    public UILabel label;
    /// <summary>Run when the text changes.</summary>
    public List<EventDelegate> onChange = new List<EventDelegate>();

    /// <summary>The typed text, also put on the label; the host's `input` command sets it.</summary>
    public string value
    {
        get { return mValue; }
        set
        {
            string v = value ?? "";
            bool changed = v != mValue;
            mValue = v;
            if (label == null) label = GetComponent<UILabel>();
            // An empty value leaves the label empty in this stub; NGUI's UIInput shows defaultText
            // instead, which is never used here.
            if (label != null) label.text = mValue;
            if (changed) EventDelegate.Execute(onChange);
        }
    }
}

public class UIProgressBar : MonoBehaviour
{
    float mValue = 1f;
    /// <summary>Run when the value changes (the host's `slide` command moves it).</summary>
    public List<EventDelegate> onChange = new List<EventDelegate>();

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == mValue) return;
            mValue = v;
            EventDelegate.Execute(onChange);
        }
    }
}

public class UISlider : UIProgressBar
{
}

/// <summary>Puts the text of its key, in the current language, on the label or sprite of its object.</summary>
public class UILocalize : MonoBehaviour
{
    public string key;
    bool mStarted;

    void OnEnable() { if (mStarted) OnLocalize(); }
    void Start()
    {
        mStarted = true;
        UILabel label = GetComponent<UILabel>();
        if (string.IsNullOrEmpty(key) && label != null) key = label.text;
        OnLocalize();
    }

    /// <summary>Run when the object starts or is enabled again, and when Localization.language changes.</summary>
    internal void OnLocalize()
    {
        if (string.IsNullOrEmpty(key)) return;
        string text = Localization.Get(key);
        UILabel label = GetComponent<UILabel>();
        if (label != null) { label.text = text; return; }
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null) sprite.spriteName = text;
    }
}
