// Stand-in for 2D Toolkit's sprite animation (tk2dSpriteAnimator, tk2dSpriteAnimationClip): the animator plays a
// clip on simulated time (Time.deltaTime), shows each frame's sprite on the tk2dBaseSprite beside it, and fires
// AnimationCompleted when a clip that does not loop has shown its last frame. In tk2d the clips live in a library
// asset; here the prefab text gives them in the animator's field clips: entries separated by ';', each
// "name wrapMode fps sprite1 sprite2 ..." (wrapMode Loop or Once), e.g.
//   tk2dSpriteAnimator.clips = idle_forward Loop 8 idle_f0 idle_f1; fishing_finish_forward Once 12 ff0 ff1 ff2
// The first clip is the default one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class tk2dSpriteAnimationClip
{
    /// <summary>
    /// tk2d's clips have more wrap modes (PingPong, LoopSection, Single and others); here
    /// Enum.Parse throws on any of them.
    /// </summary>
    public enum WrapMode { Loop, Once }

    public string name;
    /// <summary>The sprite name shown at each frame.</summary>
    public string[] frames;
    public float fps;
    public WrapMode wrapMode;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    [SerializeField] string clips = "";

    /// <summary>
    /// tk2d also fires AnimationEventTriggered for frames marked with events; this stub has no
    /// frame events.
    /// </summary>
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    string parsedText;
    List<tk2dSpriteAnimationClip> library;
    tk2dSpriteAnimationClip currentClip;
    float clipTime;
    int shownFrame;
    bool playing;

    List<tk2dSpriteAnimationClip> Library
    {
        get
        {
            if (ReferenceEquals(parsedText, clips)) return library;
            library = new List<tk2dSpriteAnimationClip>();
            foreach (string entry in clips.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] p = entry.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length == 0) continue;
                library.Add(new tk2dSpriteAnimationClip
                {
                    name = p[0],
                    wrapMode = (tk2dSpriteAnimationClip.WrapMode)Enum.Parse(typeof(tk2dSpriteAnimationClip.WrapMode), p[1]),
                    fps = float.Parse(p[2], CultureInfo.InvariantCulture),
                    frames = p.Skip(3).ToArray()
                });
            }
            parsedText = clips;
            return library;
        }
    }

    /// <summary>Plays the current clip again, or the default clip when none was played yet.</summary>
    public void Play()
    {
        Play(currentClip ?? Library.FirstOrDefault());
    }

    public void Play(string name)
    {
        tk2dSpriteAnimationClip clip = Library.FirstOrDefault(c => c.name == name);
        if (clip == null) { Debug.LogError("Unable to find clip named '" + name + "' in library"); return; }
        Play(clip);
    }

    /// <summary>Stops at the frame shown; no completion is fired.</summary>
    public void Stop() { playing = false; }

    void Play(tk2dSpriteAnimationClip clip)
    {
        if (clip == null) return;
        currentClip = clip;
        clipTime = 0f;
        shownFrame = -1;
        playing = true;
        ShowFrame(0);
    }

    void Update()
    {
        if (!playing) return;
        int count = currentClip.frames.Length;
        clipTime += Time.deltaTime * currentClip.fps;
        int frame = Mathf.FloorToInt(clipTime);
        if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop)
        {
            if (count > 0) ShowFrame(frame % count);
            return;
        }
        if (frame < count) { ShowFrame(frame); return; }
        playing = false;
        if (AnimationCompleted != null) AnimationCompleted(this, currentClip);
    }

    void ShowFrame(int frame)
    {
        if (frame == shownFrame || frame >= currentClip.frames.Length) return;
        shownFrame = frame;
        tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
        if (sprite != null) sprite.SetSprite(currentClip.frames[frame]);
    }
}
