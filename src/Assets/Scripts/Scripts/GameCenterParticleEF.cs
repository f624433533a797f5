/*
 * Plays a particle effect at a local position and calls back once the effect stops playing. A call
 * made while the effect is already playing, or with no particle system set, is dropped, and its
 * callback never runs.
 */
using System;
using UnityEngine;

public class GameCenterParticleEF : MonoBehaviour
{
    public ParticleSystem openEffect;

    public void Play(Vector3 pos, System.Action f1)
    {

         //播放特效前檢查ParticleSystem是否為空和ParticleSystem是否正在播放，如果為空或正在播放則跳過
        if (openEffect == null || openEffect.isPlaying)
        {
            return;
        }

        //播放特效前檢查ParticleSystem是否點錯shader，點錯則替換正確的
        UnifiedChange.ResetShader(openEffect.transform);

        transform.localPosition = pos;
        openEffect.Play();
        StartCoroutine(Finish(f1));
    }
    System.Collections.IEnumerator Finish(Action f1)
    {
        while(openEffect.isPlaying)
        {
            yield return null;
        }

        f1.Invoke();
    }
}
