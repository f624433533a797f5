/*
 * Plays a one-shot mission tip. It shows either the pickup or the finish object with its matching
 * sound, then destroys the whole tip object after two seconds.
 */
using UnityEngine;
using DG.Tweening;

public class UIMissionTipAnim : MonoBehaviour 
{
    [SerializeField]
    private GameObject pickup;
    [SerializeField]
    private GameObject finish;
    [SerializeField]
    private GameObject shade;

	public void Play (bool isPickUp)
    {
        if (isPickUp)
        {
            pickup.SetActive(true);
            ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.TaskStart);
        }
        else
        {
            finish.SetActive(true);
            ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.TaskEnd);
        }
        
        LogicHelper.WaitForSeconds(() =>
        {
            Destroy(this.gameObject);
        }, 2.0f);
    }
}
