/*
 * Plays a one-shot particle effect for an abnormal state, and maps each AbnormalState value to its
 * effect name, localized display name and icon name. After Awake, an AbnormalStateFx is hidden and
 * stopped. Play shows it at a position, and a coroutine then waits for the particles to finish,
 * runs the callback and destroys the whole GameObject, so each instance plays only once. The
 * lookup methods return an empty string for any state they do not list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class AbnormalStateFx : MonoBehaviour 
{
    [SerializeField]
    private ParticleSystem ps;
    void Awake()
    {
        UnifiedChange.ResetShader(this.transform);
        // Hidden and stopped at startup so nothing shows until Play activates it.
        ps.gameObject.SetActive(false);
        ps.Stop();
    }

    void OnDestroy()
    {
        ps = null;
    }

    public void Play(Vector3 pos, Action callback)
    {
        ps.gameObject.SetActive(true);
        ps.transform.position = pos;
        ps.Play();
        StartCoroutine(WaitForStop(callback));
    }

    /// <summary>
    /// Checks once per frame (yielding a plain value waits one frame) until the particle system
    /// stops playing. The callback runs first, then one more frame passes before the whole
    /// GameObject, not just the particle system, is destroyed.
    /// </summary>
    private IEnumerator WaitForStop(Action callback)
    {
        while (ps.isPlaying)
        {
            yield return 1;
        }

         if (callback != null)
            callback();
        yield return 1;
        GameObject.Destroy(gameObject);
    }

}


public static class AbnormalStateUtils
{
    /// <summary>
    /// These names are used to find the effect; None has no entry here and yields an empty string,
    /// as does any unlisted value.
    /// </summary>
    public static string GetFxName(AbnormalState abn)
    {
        switch(abn)
        {
            case AbnormalState.Poisoning:
                return "abfxpoisoning";
            case AbnormalState.Burn:
                return "abfxburn";
            case AbnormalState.Palsy:
                return "abfxpalsy";
            case AbnormalState.Sleep:
                return "abfxsleep";
            case AbnormalState.Frozen:
                return "abfxfrozen";
            case AbnormalState.Chaos:
                return "abfxchaos";
            case AbnormalState.Afraid:
                return "abfxafraid";
        }
        return string.Empty;
    }

    /// <summary>
    /// This is an extension method, so callers can write state.GetName(); unlike the other two
    /// lookups, it also covers None.
    /// </summary>
    public static string GetName(this AbnormalState abn)
    {
        switch(abn)
        {
            case AbnormalState.None:
                return Localization.Get("k5130");
            case AbnormalState.Poisoning:
                return Localization.Get("k130010");
            case AbnormalState.Burn:
                return Localization.Get("k130011");
            case AbnormalState.Palsy:
                return Localization.Get("k130012");
            case AbnormalState.Sleep:
                return Localization.Get("k130013");
            case AbnormalState.Frozen:
                return Localization.Get("k130014");
            case AbnormalState.Chaos:
                return Localization.Get("k130015");
            case AbnormalState.Afraid:
                return Localization.Get("k130016");
        }
        return string.Empty;
    }

    /// <summary>
    /// Only five states have icons here; Chaos, Afraid and None fall through to an empty string.
    /// </summary>
    public static string GetIconName(AbnormalState abn)
    {
        switch(abn)
        {
            case AbnormalState.Palsy:
                return "1 mabi";
            case AbnormalState.Poisoning:
                return "1 zhongdu";
            case AbnormalState.Sleep:
                return "1 shuimian";
            case AbnormalState.Frozen:
                return "1 bingdong";
            case AbnormalState.Burn:
                return "1 shaoshang";
        }
        return string.Empty;
    }
}
