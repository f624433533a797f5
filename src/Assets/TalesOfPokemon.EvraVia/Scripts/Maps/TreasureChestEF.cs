using System;
using System.Collections;
using UnityEngine;

// The chest-opening effect, made for one chest: plays at a place, calls back when done, then goes.
public class TreasureChestEF : MonoBehaviour
{
    public ParticleSystem openEffect;

    public void Play(Vector3 pos, Action onEnd)
    {
        UnifiedChange.ResetShader(transform);
        transform.position = pos;
        openEffect.Play();
        StartCoroutine(Finish(onEnd));
    }

    IEnumerator Finish(Action onEnd)
    {
        while (openEffect.isPlaying)
        {
            yield return null;
        }
        Destroy(gameObject);
        if (onEnd != null)
        {
            onEnd();
        }
    }
}
