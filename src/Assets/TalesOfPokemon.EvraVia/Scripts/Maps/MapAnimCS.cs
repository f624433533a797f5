using UnityEngine;

// An animated map tile; MapManager plays only those near the player.
public class MapAnimCS : MonoBehaviour
{
	public tk2dSpriteAnimator animator;

	public void Play()
	{
		animator.Play();
	}

	public void Stop()
	{
		animator.Stop();
	}
}
